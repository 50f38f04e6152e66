// Stand-in for the Revit 2022 host API: Document, an in-memory model (elements by id, categories, bindings,
// units, an undo log for transactions and the added/modified sets that updaters see). Written for this
// project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB;

public partial class Document : IDisposable
{
    readonly Dictionary<int, Element> elements = new Dictionary<int, Element>();
    int nextId = 300000;
    internal Transaction openTransaction;
    internal readonly List<Action> undoLog = new List<Action>();
    internal readonly HashSet<ElementId> added = new HashSet<ElementId>(), modified = new HashSet<ElementId>(), removed = new HashSet<ElementId>();

    internal Document(Application application, string title)
    {
        Application = application;
        Title = title;
        Settings = new Settings(this);
        ParameterBindings = new BindingMap(this);
        Create = new Creation.Document(this);
        ProjectInformation = AddElement(new ProjectInfo(), BuiltInCategory.OST_ProjectInformation);
        ProjectInformation.AddParameter(BuiltInParameter.PROJECT_NAME, StorageType.String, title);
        AddViewDefaults();
        MepTemplate.Add(this);
    }

    public Application Application { get; }
    public string Title { get; internal set; }
    public string PathName { get; internal set; } = "";
    public bool IsFamilyDocument => false;
    public bool IsLinked { get; internal set; }
    public bool IsWorkshared => false;
    public bool IsModifiable => openTransaction != null;
    public bool IsReadOnly => false;
    public Settings Settings { get; }
    public BindingMap ParameterBindings { get; }
    public Creation.Document Create { get; }
    public ProjectInfo ProjectInformation { get; }
    public View ActiveView { get; set; }
    public ProjectLocation ActiveProjectLocation { get; } = new ProjectLocation();
    public DisplayUnit DisplayUnitSystem { get; internal set; } = DisplayUnit.METRIC;
    internal Units Units { get; set; } = new Units(UnitSystem.Metric);

    public Units GetUnits() => Units;
    public void SetUnits(Units units) { var old = Units; Units = units; Undo(() => Units = old); }
    public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.IntegerValue, out var e) ? e : null;
    public Element GetElement(string uniqueId) => elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);
    public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);
    public void Regenerate() { }
    public bool Close(bool save) { Application.CloseDocument(this); return true; }
    public bool Close() => Close(true);
    public void Dispose() { }
    public override string ToString() => Title;

    public ICollection<ElementId> Delete(ElementId id)
    {
        var e = GetElement(id);
        if (e == null) throw new ArgumentException("The element does not exist in the document.");
        var gone = new List<Element> { e };
        gone.AddRange(AllElements.Where(x => x != e && x.DependsOn(e)));
        foreach (var x in gone) Remove(x);
        return gone.Select(x => x.Id).ToList();
    }
    public ICollection<ElementId> Delete(ICollection<ElementId> ids) => ids.ToList().Where(i => GetElement(i) != null).SelectMany(Delete).ToList();

    internal IEnumerable<Element> AllElements => elements.Values.ToList();

    // Registers a new element: gives it an id, unique id and category, and records the undo step.
    internal T AddElement<T>(T e, BuiltInCategory category = BuiltInCategory.INVALID) where T : Element
    {
        e.Id = new ElementId(nextId++);
        e.UniqueId = Guid.NewGuid().ToString() + "-" + e.Id.IntegerValue.ToString("x8");
        e.Document = this;
        if (category != BuiltInCategory.INVALID) e.Category = Settings.Categories[category];
        if (e.Category?.CategoryType == CategoryType.Model)
            foreach (var bip in e is ElementType ? new[] { BuiltInParameter.ALL_MODEL_TYPE_MARK, BuiltInParameter.ALL_MODEL_TYPE_COMMENTS, BuiltInParameter.ALL_MODEL_DESCRIPTION, BuiltInParameter.ALL_MODEL_MODEL }
                                                 : new[] { BuiltInParameter.ALL_MODEL_MARK, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS })
                if (!e.parameters.Any(p => p.Definition is InternalDefinition d && d.BuiltInParameter == bip)) e.AddParameter(bip, StorageType.String);
        elements[e.Id.IntegerValue] = e;
        added.Add(e.Id);
        Undo(() => { elements.Remove(e.Id.IntegerValue); e.deleted = true; added.Remove(e.Id); });
        return e;
    }
    void Remove(Element e)
    {
        if (!elements.Remove(e.Id.IntegerValue)) return;
        e.deleted = true;
        removed.Add(e.Id);
        Undo(() => { elements[e.Id.IntegerValue] = e; e.deleted = false; removed.Remove(e.Id); });
    }
    internal void Undo(Action step) { if (openTransaction != null) undoLog.Add(step); }
    internal void MarkModified(Element e) { if (!added.Contains(e.Id)) modified.Add(e.Id); }
}

public partial class ProjectLocation
{
    public Transform GetTotalTransform() => Transform.Identity;
}

public partial class Settings
{
    internal Settings(Document doc) { Categories = new Categories(doc); }
    public Categories Categories { get; }
}

public partial class ProjectInfo : Element
{
    public string Name { get => get_Parameter(BuiltInParameter.PROJECT_NAME)?.AsString() ?? ""; set => get_Parameter(BuiltInParameter.PROJECT_NAME).Set(value); }
}

public enum DisplayUnit { IMPERIAL = 0, METRIC = 1 }
