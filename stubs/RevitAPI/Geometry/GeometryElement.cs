// Stand-in for the Revit 2022 host API: GeometryObject, GeometryElement, GeometryInstance, Options, Reference(Array). Written for this project; not the host's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum ViewDetailLevel { Undefined = 0, Coarse = 1, Medium = 2, Fine = 3 }
public enum Visibility { Visible = 0, Invisible = 1, NotDisplayedByCategory = 2 }

public abstract partial class GeometryObject
{
    // the element that handed this geometry out (null for free geometry) and its index inside that element's geometry
    internal ElementId OwnerId;
    internal int RefIndex;
    public Visibility Visibility { get; internal set; } = Visibility.Visible;
    internal virtual GeometryObject TransformedObject(Transform t) => this;
    internal virtual IEnumerable<GeometryObject> Parts() { yield break; }
}

public partial class Options
{
    public bool ComputeReferences { get; set; }
    public bool IncludeNonVisibleObjects { get; set; }
    // as in the host, a view and a detail level exclude each other: the one set second is refused
    ViewDetailLevel detailLevel = ViewDetailLevel.Undefined;
    View view;
    public ViewDetailLevel DetailLevel { get => detailLevel; set => detailLevel = view == null ? value : throw new InvalidOperationException("The view is already set."); }
    public View View { get => view; set => view = detailLevel == ViewDetailLevel.Undefined ? value : throw new InvalidOperationException("The detail level is already set."); }
}

public partial class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
{
    readonly List<GeometryObject> objects;
    internal GeometryElement(IEnumerable<GeometryObject> items) { objects = items.ToList(); }
    // used by elements to hand out their geometry; stamps owner id and reference indices on all parts
    internal static GeometryElement Create(IEnumerable<GeometryObject> items, Element owner = null)
    {
        var g = new GeometryElement(items);
        if (owner != null)
        {
            int i = 0;
            g.OwnerId = owner.Id;
            foreach (var o in g.AllObjects()) { o.OwnerId = owner.Id; o.RefIndex = i++; }
        }
        return g;
    }
    internal IEnumerable<GeometryObject> AllObjects()
    {
        foreach (var o in objects)
        {
            yield return o;
            foreach (var p in Walk(o)) yield return p;
        }
        static IEnumerable<GeometryObject> Walk(GeometryObject o)
        {
            foreach (var p in o.Parts()) { yield return p; foreach (var q in Walk(p)) yield return q; }
        }
    }
    // the geometry object a reference points at (for Element.GetGeometryObjectFromReference)
    internal GeometryObject Find(Reference reference) =>
        reference.Kind == ReferenceKind.Element ? null : AllObjects().FirstOrDefault(o => o.RefIndex == reference.Index && reference.Matches(o));
    public GeometryElement GetTransformed(Transform inputTransform)
    {
        var g = new GeometryElement(objects.Select(o => o.TransformedObject(inputTransform)));
        g.OwnerId = OwnerId;
        return g;
    }
    internal override GeometryObject TransformedObject(Transform t) => GetTransformed(t);
    internal override IEnumerable<GeometryObject> Parts() => objects;
    public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();
}

public partial class GeometryInstance : GeometryObject
{
    readonly GeometryElement symbolGeometry;
    internal GeometryInstance(GeometryElement symbolGeometry, Transform transform, Element symbol)
    { this.symbolGeometry = symbolGeometry; Transform = transform; Symbol = symbol; }
    public Transform Transform { get; }
    public Element Symbol { get; }
    public GeometryElement SymbolGeometry => symbolGeometry;
    public GeometryElement GetSymbolGeometry() => symbolGeometry;
    public GeometryElement GetInstanceGeometry() => symbolGeometry.GetTransformed(Transform);
    internal override GeometryObject TransformedObject(Transform t) => new GeometryInstance(symbolGeometry, t.Multiply(Transform), Symbol) { OwnerId = OwnerId, RefIndex = RefIndex };
    internal override IEnumerable<GeometryObject> Parts() { yield return symbolGeometry; }
}

internal enum ReferenceKind { Element, Surface, Linear }

public partial class Reference
{
    internal ReferenceKind Kind;
    internal int Index;
    internal int EndIndex = -1;
    public Reference(Element element) { ElementId = element.Id; Kind = ReferenceKind.Element; }
    internal Reference(GeometryObject g, ReferenceKind kind) { ElementId = g.OwnerId; Index = g.RefIndex; Kind = kind; geometry = g; }
    GeometryObject geometry;
    Document document;
    // the face, edge or curve referred to (a parsed reference looks it up in its element's geometry)
    internal GeometryObject GeometryObject => geometry ??= Kind == ReferenceKind.Element ? null
        : (document?.GetElement(ElementId)?.get_Geometry(new Options { ComputeReferences = true }))?.Find(this);
    internal Reference(ElementId id, ReferenceKind kind, int index) { ElementId = id; Kind = kind; Index = index; }
    public ElementId ElementId { get; }
    public ElementId LinkedElementId { get; private set; } = ElementId.InvalidElementId;
    public XYZ GlobalPoint { get; internal set; }
    internal bool Matches(GeometryObject o) =>
        Kind == ReferenceKind.Surface ? o is Face : Kind == ReferenceKind.Linear ? (o is Edge || o is Curve) : false;
    string Tail => Kind == ReferenceKind.Element ? "" : $":{Index}:{(Kind == ReferenceKind.Surface ? "SURFACE" : "LINEAR")}" + (EndIndex >= 0 ? $"/{EndIndex}" : "");
    public string ConvertToStableRepresentation(Document document)
    {
        var uid = document.GetElement(ElementId)?.UniqueId ?? ElementId.IntegerValue.ToString();
        if (LinkedElementId != ElementId.InvalidElementId) return $"{uid}:0:RVTLINK:{LinkedElementId.IntegerValue}{Tail}";
        return uid + Tail;
    }
    public static Reference ParseFromStableRepresentation(Document document, string representation)
    {
        var parts = representation.Split(':');
        var element = document.GetElement(parts[0]);
        if (element == null) throw new ArgumentException("The representation does not name an element of this document.");
        int k = 1;
        ElementId linked = ElementId.InvalidElementId;
        if (parts.Length >= 4 && parts[2] == "RVTLINK") { linked = new ElementId(int.Parse(parts[3])); k = 4; }
        var r = new Reference(element.Id, ReferenceKind.Element, 0) { LinkedElementId = linked, document = document };
        if (parts.Length >= k + 2)
        {
            r.Index = int.Parse(parts[k]);
            var kind = parts[k + 1].Split('/');
            r.Kind = kind[0] == "SURFACE" ? ReferenceKind.Surface : ReferenceKind.Linear;
            if (kind.Length > 1) r.EndIndex = int.Parse(kind[1]);
        }
        return r;
    }
}

public partial class ReferenceArray : IEnumerable
{
    readonly List<Reference> items = new List<Reference>();
    public ReferenceArray() { }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public Reference get_Item(int index) => items[index];
    public void Append(Reference reference) => items.Add(reference);
    public IEnumerator GetEnumerator() => items.GetEnumerator();
}

public partial class Point : GeometryObject
{
    Point(XYZ coord) { Coord = coord; }
    public XYZ Coord { get; }
    public static Point Create(XYZ coord) => new Point(coord);
    internal override GeometryObject TransformedObject(Transform t) => new Point(t.OfPoint(Coord)) { OwnerId = OwnerId, RefIndex = RefIndex };
}
