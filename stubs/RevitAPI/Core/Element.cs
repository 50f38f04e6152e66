// Stand-in for the Revit 2022 host API: Element and ElementType, an in-memory element with its parameters.
// Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public partial class Element : IDisposable
{
    internal readonly List<Parameter> parameters = new List<Parameter>();
    internal readonly List<GeometryObject> geometry = new List<GeometryObject>();
    internal bool deleted;
    string name = "";
    ElementId typeId = ElementId.InvalidElementId;

    public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
    public string UniqueId { get; internal set; } = "";
    public Document Document { get; internal set; }
    public Category Category { get; internal set; }
    public virtual string Name { get => name; set => Change(() => name, v => name = v, value); }
    public bool IsValidObject => !deleted;
    public virtual Location Location { get; internal set; }
    public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
    public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
    public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;
    public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;
    public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;
    public WorksetId WorksetId { get; internal set; } = WorksetId.InvalidWorksetId;
    public DesignOption DesignOption { get; internal set; }
    public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;
    public bool Pinned { get; set; }

    public ParameterSet Parameters => new ParameterSet(AllParameters);
    public IList<Parameter> GetOrderedParameters() => AllParameters.ToList();
    public Parameter get_Parameter(BuiltInParameter id) => AllParameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == id && id != BuiltInParameter.INVALID);
    public Parameter get_Parameter(Guid guid) => AllParameters.FirstOrDefault(p => p.IsShared && p.GUID == guid);
    public Parameter get_Parameter(Definition definition) => AllParameters.FirstOrDefault(p => p.Definition == definition || p.Definition.Name == definition.Name);
    public Parameter LookupParameter(string name) => AllParameters.FirstOrDefault(p => p.Definition.Name == name);
    public IList<Parameter> GetParameters(string name) => AllParameters.Where(p => p.Definition.Name == name).ToList();

    public virtual ElementId GetTypeId() => typeId;
    public virtual ElementId ChangeTypeId(ElementId id) { Change(() => typeId, v => typeId = v, id); return id; }
    internal void SetTypeId(ElementId id) => typeId = id;

    /// <summary>
    /// The view argument is ignored here, and the box is the same in every view. In Revit, passing
    /// a view gives the box as the element is seen in that view.
    /// </summary>
    public virtual BoundingBoxXYZ get_BoundingBox(View view) => BoxOf(GetGeometryObjects(new Options()).SelectMany(PointsOf).ToList());
    internal static BoundingBoxXYZ BoxOf(IList<XYZ> pts)
    {
        if (pts.Count == 0) return null;
        return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)) };
    }
    internal static IEnumerable<XYZ> PointsOf(GeometryObject g) => g switch
    {
        Solid s => s.Edges.Cast<Edge>().SelectMany(e => e.Tessellate()),
        Curve c => c.Tessellate(),
        Mesh m => m.Vertices,
        Point p => new[] { p.Coord },
        GeometryInstance gi => gi.GetInstanceGeometry().SelectMany(PointsOf),
        _ => Enumerable.Empty<XYZ>(),
    };
    public virtual GeometryElement get_Geometry(Options options) => geometry.Count == 0 && !(this is FamilyInstance) ? null : GeometryElement.Create(GetGeometryObjects(options), this);
    internal virtual IEnumerable<GeometryObject> GetGeometryObjects(Options options) => geometry;
    public GeometryObject GetGeometryObjectFromReference(Reference reference) => reference?.GeometryObject;
    public virtual ICollection<ElementId> GetDependentElements(ElementFilter filter) =>
        Document.AllElements.Where(e => e != this && e.DependsOn(this) && (filter == null || filter.PassesFilter(e))).Select(e => e.Id).ToList();
    internal virtual bool DependsOn(Element host) => false;
    public void Dispose() { }

    // Adds a parameter to this element (creating it inside the stand-in, outside the undo log).
    internal Parameter AddParameter(Definition definition, StorageType storage, object value = null, bool readOnly = false, Guid? guid = null)
    {
        var p = new Parameter(this, definition, storage, readOnly, guid);
        p.value = value;
        parameters.Add(p);
        return p;
    }
    internal Parameter AddParameter(BuiltInParameter id, StorageType storage, object value = null, bool readOnly = false) =>
        AddParameter(new InternalDefinition(id), storage, value, readOnly);

    // Changes a piece of state, recording the undo step and marking the element modified.
    internal void Change<T>(Func<T> get, Action<T> set, T value)
    {
        var old = get();
        set(value);
        if (Document != null) { Document.Undo(() => set(old)); Document.MarkModified(this); }
    }
}

public partial class ElementType : Element
{
    public string FamilyName { get; internal set; } = "";
    /// <summary>
    /// This is true for every type in this stub. Revit reports false for a type it will not let you
    /// delete.
    /// </summary>
    public bool CanBeDeleted => true;
}

public partial class WorksetId
{
    public static WorksetId InvalidWorksetId { get; } = new WorksetId(-1);
    public int IntegerValue { get; }
    public WorksetId(int id) { IntegerValue = id; }
    public override bool Equals(object obj) => obj is WorksetId w && w.IntegerValue == IntegerValue;
    public override int GetHashCode() => IntegerValue;
    public override string ToString() => IntegerValue.ToString();
}

public partial class DesignOption : Element
{
    public bool IsPrimary { get; internal set; }
}
