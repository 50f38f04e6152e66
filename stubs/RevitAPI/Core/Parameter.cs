// Stand-in for the Revit 2022 host API: Parameter (a typed value on an element), definitions, ParameterSet,
// LabelUtils. Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB;

public partial class Parameter
{
    internal object value;

    internal Parameter(Element element, Definition definition, StorageType storageType, bool readOnly, Guid? guid)
    {
        Element = element;
        Definition = definition;
        StorageType = storageType;
        IsReadOnly = readOnly;
        if (guid.HasValue) { IsShared = true; GUID = guid.Value; }
    }

    public Element Element { get; }
    public Definition Definition { get; }
    public StorageType StorageType { get; }
    public bool IsReadOnly { get; internal set; }
    public bool IsShared { get; }
    public Guid GUID { get; }
    public bool UserModifiable => !IsReadOnly;
    public bool HasValue => value != null && !(value is string s && s.Length == 0) && !(value is ElementId id && id == ElementId.InvalidElementId && StorageType != StorageType.ElementId);
    /// <summary>
    /// Any definition that is not an InternalDefinition gives id -1 here. In Revit, a shared or
    /// project parameter has the id of its parameter element.
    /// </summary>
    public ElementId Id => Definition is InternalDefinition d ? d.Id : new ElementId(-1);

    public string AsString() => StorageType == StorageType.String ? value as string : null;
    public int AsInteger() => value is int i ? i : 0;
    public double AsDouble() => value is double d ? d : 0;
    public ElementId AsElementId() => value as ElementId ?? ElementId.InvalidElementId;
    public ForgeTypeId GetUnitTypeId() => Element.Document?.GetUnits().GetFormatOptions(Definition.GetDataType()).GetUnitTypeId();

    public string AsValueString()
    {
        switch (StorageType)
        {
            case StorageType.String: return AsString();
            case StorageType.Integer:
                if (Definition.GetDataType() == SpecTypeId.Boolean.YesNo) return AsInteger() != 0 ? "Yes" : "No";
                return AsInteger().ToString(CultureInfo.InvariantCulture);
            case StorageType.ElementId:
                var id = AsElementId();
                if (id == ElementId.InvalidElementId) return value == null ? null : "<None>";
                return Element.Document?.GetElement(id)?.Name ?? id.ToString();
            case StorageType.Double:
                if (value == null) return null;
                var units = Element.Document?.GetUnits() ?? new Units(UnitSystem.Metric);
                var format = units.GetFormatOptions(Definition.GetDataType());
                double shown = UnitUtils.ConvertFromInternalUnits(AsDouble(), format.GetUnitTypeId());
                // The number of decimals comes only from the accuracy. For example, an accuracy of
                // 0.01 gives 2 decimals, so 1.234 is shown as "1.23". The text never carries a
                // unit symbol or a feet-and-inches form, unlike Revit, which formats by the full
                // format options.
                int decimals = format.Accuracy >= 1 ? 0 : (int)Math.Round(-Math.Log10(format.Accuracy));
                var text = Math.Round(shown, decimals).ToString("F" + decimals, CultureInfo.InvariantCulture);
                return units.DecimalSymbol == DecimalSymbol.Comma ? text.Replace('.', ',') : text;
        }
        return null;
    }

    public bool Set(string v) => StorageType == StorageType.String && Assign(v);
    public bool Set(int v) => StorageType == StorageType.Integer && Assign(v);
    public bool Set(double v) => StorageType == StorageType.Double && Assign(v);
    public bool Set(ElementId v) => StorageType == StorageType.ElementId && Assign(v);
    public bool SetValueString(string text)
    {
        if (StorageType != StorageType.Double) return false;
        // Only a plain number is parsed, with a comma or a point as the decimal mark. Text
        // carrying unit symbols fails here, although Revit parses it by the parameter's units.
        if (!double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var shown)) return false;
        return Set(UnitUtils.ConvertToInternalUnits(shown, GetUnitTypeId()));
    }
    public bool ClearValue() => Assign(null);

    bool Assign(object v)
    {
        if (IsReadOnly) throw new InvalidOperationException("The parameter is read-only.");
        Element.Change(() => value, x => value = x, v);
        return true;
    }
}

public abstract partial class Definition
{
    protected Definition(string name, ForgeTypeId spec) { Name = name; Spec = spec; }
    internal ForgeTypeId Spec { get; }
    public string Name { get; internal set; }
    public ForgeTypeId GetDataType() => Spec;
    public ParameterType ParameterType => Specs.ToParameterType(Spec);
    public BuiltInParameterGroup ParameterGroup { get; internal set; } = BuiltInParameterGroup.INVALID;
}

public partial class InternalDefinition : Definition
{
    internal InternalDefinition(BuiltInParameter bip) : this(LabelUtils.GetLabelFor(bip), SpecOf(bip), bip) { }
    internal InternalDefinition(string name, ForgeTypeId spec, BuiltInParameter bip = BuiltInParameter.INVALID) : base(name, spec)
    {
        BuiltInParameter = bip;
        Id = new ElementId(bip);
    }
    public BuiltInParameter BuiltInParameter { get; }
    public ElementId Id { get; internal set; }
    public bool VariesAcrossGroups { get; internal set; }
    public ElementId SetAllowVaryBetweenGroups(Document doc, bool allow) { VariesAcrossGroups = allow; return Id; }

    /// <summary>
    /// This guesses a built-in parameter's data type from words in its enum name, checked in order.
    /// A name containing both AREA and LENGTH therefore gives Area, and every unmatched name,
    /// including integer and id parameters, gives Text. Revit holds a fixed data type for each
    /// parameter.
    /// </summary>
    static ForgeTypeId SpecOf(BuiltInParameter bip)
    {
        var n = bip.ToString();
        if (n.Contains("AREA")) return SpecTypeId.Area;
        if (n.Contains("VOLUME")) return SpecTypeId.Volume;
        if (n.Contains("LENGTH") || n.Contains("HEIGHT") || n.Contains("WIDTH") || n.Contains("THICKNESS") || n.Contains("OFFSET") || n.Contains("ELEV") || n.Contains("DIAMETER") || n.Contains("SPACING") || n.Contains("PERIMETER") || n.Contains("DEPTH")) return SpecTypeId.Length;
        return SpecTypeId.String.Text;
    }
}

public partial class ExternalDefinition : Definition
{
    internal ExternalDefinition(string name, ForgeTypeId spec, Guid guid, DefinitionGroup group) : base(name, spec) { GUID = guid; OwnerGroup = group; }
    public Guid GUID { get; }
    public DefinitionGroup OwnerGroup { get; }
    public bool Visible { get; internal set; } = true;
    public string Description { get; internal set; } = "";
    public bool UserModifiable { get; internal set; } = true;
    public bool HideWhenNoValue { get; internal set; }
}

public partial class ParameterSet : IEnumerable<Parameter>
{
    readonly List<Parameter> items;
    public ParameterSet() { items = new List<Parameter>(); }
    internal ParameterSet(IEnumerable<Parameter> p) { items = p.ToList(); }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    /// <summary>
    /// Insert always adds the parameter and returns true, even when it is already in the set. Revit
    /// returns false for a parameter the set already holds.
    /// </summary>
    public bool Insert(Parameter p) { items.Add(p); return true; }
    public IEnumerator<Parameter> GetEnumerator() => items.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

public static partial class LabelUtils
{
    static readonly Dictionary<BuiltInParameter, string> labels = new Dictionary<BuiltInParameter, string>
    {
        [BuiltInParameter.ALL_MODEL_MARK] = "Mark", [BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS] = "Comments", [BuiltInParameter.ALL_MODEL_TYPE_MARK] = "Type Mark",
        [BuiltInParameter.ALL_MODEL_TYPE_COMMENTS] = "Type Comments", [BuiltInParameter.ALL_MODEL_DESCRIPTION] = "Description", [BuiltInParameter.ALL_MODEL_MODEL] = "Model",
        [BuiltInParameter.ALL_MODEL_TYPE_NAME] = "Type Name", [BuiltInParameter.ALL_MODEL_FAMILY_NAME] = "Family Name", [BuiltInParameter.LEVEL_ELEV] = "Elevation",
        [BuiltInParameter.ROOM_NAME] = "Name", [BuiltInParameter.ROOM_NUMBER] = "Number", [BuiltInParameter.HOST_AREA_COMPUTED] = "Area",
        [BuiltInParameter.HOST_VOLUME_COMPUTED] = "Volume", [BuiltInParameter.CURVE_ELEM_LENGTH] = "Length", [BuiltInParameter.ELEM_TYPE_PARAM] = "Type",
        [BuiltInParameter.ELEM_FAMILY_PARAM] = "Family", [BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM] = "Family and Type", [BuiltInParameter.PROJECT_NAME] = "Project Name",
        [BuiltInParameter.SCHEDULE_LEVEL_PARAM] = "Level", [BuiltInParameter.LEVEL_PARAM] = "Level", [BuiltInParameter.FAMILY_LEVEL_PARAM] = "Level",
        [BuiltInParameter.WALL_BASE_CONSTRAINT] = "Base Constraint", [BuiltInParameter.WALL_USER_HEIGHT_PARAM] = "Unconnected Height",
        [BuiltInParameter.WALL_ATTR_WIDTH_PARAM] = "Width", [BuiltInParameter.PHASE_CREATED] = "Phase Created", [BuiltInParameter.PHASE_DEMOLISHED] = "Phase Demolished",
        [BuiltInParameter.KEYNOTE_PARAM] = "Keynote", [BuiltInParameter.EDITED_BY] = "Edited by", [BuiltInParameter.DATUM_TEXT] = "Name",
    };
    /// <summary>
    /// A parameter missing from the table gets a label built from its enum name, so
    /// WALL_BASE_OFFSET gives "Wall Base Offset". Revit returns its own user-interface label.
    /// </summary>
    public static string GetLabelFor(BuiltInParameter bip) =>
        labels.TryGetValue(bip, out var l) ? l : CultureInfo.InvariantCulture.TextInfo.ToTitleCase(bip.ToString().ToLowerInvariant().Replace('_', ' '));
    public static string GetLabelFor(BuiltInCategory bic) => bic.ToString().Substring(4);
    /// <summary>
    /// These return the part of the type id after the last colon and before the first hyphen, so an
    /// id ending in ":meters-…" gives "meters". This is not Revit's display label.
    /// </summary>
    public static string GetLabelForUnit(ForgeTypeId unit) => unit.TypeId.Split(':').Last().Split('-')[0];
    public static string GetLabelForSymbol(ForgeTypeId symbol) => symbol.TypeId.Split(':').Last().Split('-')[0];
    public static string GetLabelForSpec(ForgeTypeId spec) => spec.TypeId.Split(':').Last().Split('-')[0];
    public static string GetLabelFor(BuiltInParameterGroup group) => group.ToString().Replace("PG_", "").Replace('_', ' ');
}
