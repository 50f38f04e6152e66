// Stand-in for the Revit 2022 host API: the shared-parameter file (DefinitionFile, groups, external definitions),
// read from and written to the host's tab-separated text format at Application.SharedParametersFilename.
// Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB;

public partial class DefinitionFile
{
    DefinitionFile(string path) { Filename = path; Groups = new DefinitionGroups(this); }
    public string Filename { get; }
    public DefinitionGroups Groups { get; }

    internal static DefinitionFile Read(string path)
    {
        var file = new DefinitionFile(path);
        var ids = new Dictionary<string, DefinitionGroup>();
        string[] paramCols = null, groupCols = null;
        foreach (var line in File.ReadAllLines(path))
        {
            if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
            var f = line.Split('\t');
            string Col(string[] cols, string name) { int i = Array.IndexOf(cols, name); return i >= 0 && i < f.Length ? f[i] : ""; }
            switch (f[0])
            {
                case "*META": case "META": break;
                case "*GROUP": groupCols = f; break;
                case "*PARAM": paramCols = f; break;
                case "GROUP" when groupCols != null:
                    var g = new DefinitionGroup(file, Col(groupCols, "NAME"));
                    ids[Col(groupCols, "ID")] = g;
                    file.Groups.items.Add(g);
                    break;
                case "PARAM" when paramCols != null:
                    if (!Guid.TryParse(Col(paramCols, "GUID"), out var guid) || !ids.TryGetValue(Col(paramCols, "GROUP"), out var owner)) return null;
                    owner.Definitions.items.Add(new ExternalDefinition(Col(paramCols, "NAME"), SpecOf(Col(paramCols, "DATATYPE")), guid, owner)
                    {
                        Visible = Col(paramCols, "VISIBLE") != "0", Description = Col(paramCols, "DESCRIPTION"),
                        UserModifiable = Col(paramCols, "USERMODIFIABLE") != "0", HideWhenNoValue = Col(paramCols, "HIDEWHENNOVALUE") == "1",
                    });
                    break;
                default: return null;
            }
        }
        return file;
    }

    // The host rewrites the whole file whenever a group or a definition is added.
    internal void Write()
    {
        var sb = new StringBuilder();
        sb.Append("# This is a Revit shared parameter file.\r\n# Do not edit manually.\r\n");
        sb.Append("*META\tVERSION\tMINVERSION\r\nMETA\t2\t1\r\n*GROUP\tID\tNAME\r\n");
        var groups = Groups.items;
        for (int i = 0; i < groups.Count; i++) sb.Append($"GROUP\t{i + 1}\t{groups[i].Name}\r\n");
        sb.Append("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE\r\n");
        for (int i = 0; i < groups.Count; i++)
            foreach (ExternalDefinition d in groups[i].Definitions.items)
                sb.Append($"PARAM\t{d.GUID:D}\t{d.Name}\t{DataTypeOf(d.GetDataType())}\t\t{i + 1}\t{B(d.Visible)}\t{d.Description}\t{B(d.UserModifiable)}\t{B(d.HideWhenNoValue)}\r\n");
        File.WriteAllText(Filename, sb.ToString(), Encoding.Unicode);
    }
    static string B(bool b) => b ? "1" : "0";

    // The file keeps the pre-2022 type names (TEXT, LENGTH, ...); other specs are written as their type id.
    static string DataTypeOf(ForgeTypeId spec)
    {
        var t = Specs.ToParameterType(spec);
        if (t == ParameterType.Invalid) return spec.TypeId;
        return t == ParameterType.ReinforcementLength ? "REINFORCEMENT_LENGTH" : t.ToString().ToUpperInvariant();
    }
    static ForgeTypeId SpecOf(string dataType)
    {
        foreach (ParameterType t in Enum.GetValues(typeof(ParameterType)))
            if (t != ParameterType.Invalid && DataTypeOf(Specs.ToSpec(t)) == dataType) return Specs.ToSpec(t);
        return new ForgeTypeId(dataType);
    }
}

public partial class DefinitionGroups : IEnumerable<DefinitionGroup>
{
    readonly DefinitionFile file;
    internal readonly List<DefinitionGroup> items = new List<DefinitionGroup>();
    internal DefinitionGroups(DefinitionFile f) { file = f; }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public DefinitionGroup this[string name] => items.FirstOrDefault(g => g.Name == name);
    public DefinitionGroup Create(string name)
    {
        if (string.IsNullOrEmpty(name) || this[name] != null) throw new ArgumentException("The group name is empty or already exists in the shared parameter file.");
        var g = new DefinitionGroup(file, name);
        items.Add(g);
        file.Write();
        return g;
    }
    public IEnumerator<DefinitionGroup> GetEnumerator() => items.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

public partial class DefinitionGroup
{
    internal DefinitionGroup(DefinitionFile file, string name) { File = file; Name = name; Definitions = new Definitions(this); }
    internal DefinitionFile File { get; }
    public string Name { get; }
    public Definitions Definitions { get; }
}

public partial class Definitions : IEnumerable<Definition>
{
    readonly DefinitionGroup group;
    internal readonly List<Definition> items = new List<Definition>();
    internal Definitions(DefinitionGroup g) { group = g; }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public Definition this[string name] => items.FirstOrDefault(d => d.Name == name);

    public Definition Create(ExternalDefinitionCreationOptions options)
    {
        if (string.IsNullOrEmpty(options.Name) || this[options.Name] != null) throw new ArgumentException("The parameter name is empty or already exists in the group.");
        if (options.Spec.Empty()) throw new ArgumentException("The parameter type is not valid for a shared parameter.");
        var guid = options.GUID == Guid.Empty ? Guid.NewGuid() : options.GUID;
        if (group.File.Groups.SelectMany(g => g.Definitions).OfType<ExternalDefinition>().Any(d => d.GUID == guid))
            throw new ArgumentException("A parameter with this GUID already exists in the shared parameter file.");
        var def = new ExternalDefinition(options.Name, options.Spec, guid, group)
        {
            Visible = options.Visible, Description = options.Description ?? "", UserModifiable = options.UserModifiable, HideWhenNoValue = options.HideWhenNoValue,
        };
        items.Add(def);
        group.File.Write();
        return def;
    }
    public IEnumerator<Definition> GetEnumerator() => items.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

public partial class ExternalDefinitionCreationOptions
{
    public ExternalDefinitionCreationOptions(string name, ForgeTypeId spec) { Name = name; Spec = spec ?? new ForgeTypeId(); }
    public ExternalDefinitionCreationOptions(string name, ParameterType type) : this(name, Specs.ToSpec(type)) { }
    public string Name { get; set; }
    internal ForgeTypeId Spec { get; set; }
    public Guid GUID { get; set; }
    public bool Visible { get; set; } = true;
    public string Description { get; set; } = "";
    public bool UserModifiable { get; set; } = true;
    public bool HideWhenNoValue { get; set; }
}
