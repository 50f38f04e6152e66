// Stand-in for the Revit 2022 host API: CustomExporter, the export context interfaces and the nodes they receive.
// Written for this project; not the host's code.
// Plain stand-in for the host's view export: Export(view) calls Start, OnViewBegin, then for each element the view
// shows (View.ElementsInView: not hidden, owned by no other view) that has geometry: OnElementBegin(id) ...
// OnElementEnd(id) for a 3D context, or OnElementBegin2D(node) ... OnElementEnd2D(node) for a 2D context (any view but
// a 3D one). Inside a 2D element that proceeds (and IncludeGeometricObjects), its geometry goes out in model
// coordinates: curves as OnCurve then OnLineSegment (lines) or OnPolylineSegments (tessellated curves), solids' edges
// as OnFaceEdge2D then segments, geometry instances between OnInstanceBegin/OnInstanceEnd. A 3D context gets no faces
// or meshes. Links shown in the view go between OnLinkBegin/OnLinkEnd, with the link's transform and the linked
// document's model elements. Segments are cut at the view's active crop box (X and Y). Then OnViewEnd and Finish.
// No hidden-line removal, pattern lines or text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum RenderNodeAction { Proceed = 0, Skip = 1 }

public partial interface IExportContextBase
{
    bool Start();
    void Finish();
    bool IsCanceled();
    RenderNodeAction OnViewBegin(ViewNode node);
    void OnViewEnd(ElementId elementId);
    RenderNodeAction OnElementBegin(ElementId elementId);
    void OnElementEnd(ElementId elementId);
    RenderNodeAction OnInstanceBegin(InstanceNode node);
    void OnInstanceEnd(InstanceNode node);
    RenderNodeAction OnLinkBegin(LinkNode node);
    void OnLinkEnd(LinkNode node);
}

public partial interface IExportContext : IExportContextBase
{
    RenderNodeAction OnFaceBegin(FaceNode node);
    void OnFaceEnd(FaceNode node);
    void OnRPC(RPCNode node);
    void OnLight(LightNode node);
    void OnMaterial(MaterialNode node);
    void OnPolymesh(PolymeshTopology node);
}

public partial interface IExportContext2D : IExportContextBase
{
    RenderNodeAction OnElementBegin2D(ElementNode node);
    void OnElementEnd2D(ElementNode node);
    RenderNodeAction OnFaceEdge2D(FaceEdgeNode node);
    RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node);
    RenderNodeAction OnCurve(CurveNode node);
    RenderNodeAction OnPolyline(PolylineNode node);
    void OnLineSegment(LineSegment segment);
    void OnPolylineSegments(PolylineSegments segments);
    void OnText(TextNode node);
}

public partial class RenderNode { }
public partial class ViewNode : RenderNode { }
public partial class FaceNode : RenderNode { }
public partial class RPCNode : RenderNode { }
public partial class LightNode : RenderNode { }
public partial class MaterialNode : RenderNode { }
public partial class PolymeshTopology { }
public partial class FaceSilhouetteNode : RenderNode { }
public partial class PolylineNode : RenderNode { }
public partial class TextNode : RenderNode { }

public partial class ElementNode : RenderNode
{
    internal ElementNode(ElementId id, ElementId linkInstanceId, Document doc) { ElementId = id; LinkInstanceId = linkInstanceId; Document = doc; }
    public ElementId ElementId { get; }
    public ElementId LinkInstanceId { get; }
    public Document Document { get; }
}

public partial class InstanceNode : RenderNode
{
    readonly Transform transform;
    internal InstanceNode(Transform t) { transform = t; }
    public Transform GetTransform() => transform;
}

public partial class LinkNode : RenderNode
{
    readonly RevitLinkInstance link;
    internal LinkNode(RevitLinkInstance instance) { link = instance; }
    public Document GetDocument() => link.GetLinkDocument();
    public Transform GetTransform() => link.GetTotalTransform();
}

public partial class CurveNode : RenderNode { internal CurveNode(Curve c) { Curve = c; } internal Curve Curve { get; } }
public partial class FaceEdgeNode : RenderNode { internal FaceEdgeNode(Edge e) { Edge = e; } internal Edge Edge { get; } }

public partial class LineSegment
{
    internal LineSegment(XYZ start, XYZ end) { StartPoint = start; EndPoint = end; }
    public XYZ StartPoint { get; }
    public XYZ EndPoint { get; }
}

public partial class PolylineSegments
{
    readonly IList<XYZ> vertices;
    internal PolylineSegments(IList<XYZ> points) { vertices = points; }
    public IList<XYZ> GetVertices() => vertices.ToList();
}

public partial class CustomExporter : IDisposable
{
    readonly Document doc;
    readonly IExportContextBase context;
    View view;

    public CustomExporter(Document document, IExportContextBase context) { doc = document; this.context = context; }
    public bool IncludeGeometricObjects { get; set; } = true;
    public bool Export2DIncludingAnnotationObjects { get; set; }
    public bool Export2DGeometricObjectsIncludingPatternLines { get; set; }
    public bool ShouldStopOnError { get; set; } = true;
    public void Dispose() { }

    public void Export(View view)
    {
        if (view == null || view.Document != doc) throw new ArgumentException("The view does not belong to the exporter's document.");
        this.view = view;
        if (!context.Start()) return;
        if (context.OnViewBegin(new ViewNode()) == RenderNodeAction.Proceed)
        {
            foreach (var e in view.ElementsInView())
            {
                if (context.IsCanceled()) break;
                Guarded(() => { if (e is RevitLinkInstance link) ExportLink(link); else ExportElement(e, doc, ElementId.InvalidElementId, Transform.Identity); });
            }
        }
        context.OnViewEnd(view.Id);
        context.Finish();
    }

    bool TwoD => context is IExportContext2D && !(view is View3D) || !(context is IExportContext);

    void ExportLink(RevitLinkInstance link)
    {
        var linked = link.GetLinkDocument();
        if (linked == null) return;
        var node = new LinkNode(link);
        if (context.OnLinkBegin(node) == RenderNodeAction.Proceed)
            foreach (var e in linked.AllElements.Where(x => !(x is ElementType) && !(x is View) && x.OwnerViewId == ElementId.InvalidElementId
                         && x.Category?.CategoryType == CategoryType.Model && !view.GetCategoryHidden(x.Category.Id)))
                if (!context.IsCanceled()) Guarded(() => ExportElement(e, linked, link.Id, link.GetTotalTransform()));
        context.OnLinkEnd(node);
    }

    // An error while exporting one element stops the export only when ShouldStopOnError.
    void Guarded(Action export)
    {
        try { export(); }
        catch (Exception) when (!ShouldStopOnError) { }
    }

    void ExportElement(Element e, Document owner, ElementId linkId, Transform transform)
    {
        var geometry = e.get_Geometry(new Options { View = owner == doc ? view : null });
        if (geometry == null || !geometry.Any()) return;
        if (!TwoD)
        {
            context.OnElementBegin(e.Id);
            context.OnElementEnd(e.Id);
            return;
        }
        if (e.Category?.CategoryType == CategoryType.Annotation && !Export2DIncludingAnnotationObjects) return;
        var c2d = (IExportContext2D)context;
        var node = new ElementNode(e.Id, linkId, owner);
        if (c2d.OnElementBegin2D(node) == RenderNodeAction.Proceed && IncludeGeometricObjects) ExportGeometry(c2d, geometry, transform);
        c2d.OnElementEnd2D(node);
    }

    void ExportGeometry(IExportContext2D c2d, IEnumerable<GeometryObject> items, Transform transform)
    {
        foreach (var g in items)
        {
            switch (g)
            {
                case Curve curve:
                    if (c2d.OnCurve(new CurveNode(curve)) == RenderNodeAction.Proceed) Segments(c2d, curve, transform);
                    break;
                case Solid solid:
                    foreach (Edge edge in solid.Edges)
                        if (c2d.OnFaceEdge2D(new FaceEdgeNode(edge)) == RenderNodeAction.Proceed) Segments(c2d, edge.AsCurve(), transform);
                    break;
                case GeometryInstance instance:
                    var node = new InstanceNode(instance.Transform);
                    if (c2d.OnInstanceBegin(node) == RenderNodeAction.Proceed) ExportGeometry(c2d, instance.GetInstanceGeometry(), transform);
                    c2d.OnInstanceEnd(node);
                    break;
            }
        }
    }

    void Segments(IExportContext2D c2d, Curve curve, Transform transform)
    {
        var points = curve.Tessellate().Select(transform.OfPoint).ToList();
        if (curve is Line) points = new List<XYZ> { points[0], points[points.Count - 1] };
        // The drawing is cut at an active crop box: each run of the curve inside it goes out on its own.
        var runs = new List<List<XYZ>> { points };
        if (view.CropBoxActive && view.CropBox != null)
        {
            runs.Clear();
            for (int i = 0; i + 1 < points.Count; i++)
            {
                var piece = Clip(points[i], points[i + 1], view.CropBox);
                if (piece == null) continue;
                if (runs.Count > 0 && runs[runs.Count - 1].Last().IsAlmostEqualTo(piece.Item1)) runs[runs.Count - 1].Add(piece.Item2);
                else runs.Add(new List<XYZ> { piece.Item1, piece.Item2 });
            }
        }
        foreach (var run in runs)
            if (curve is Line) c2d.OnLineSegment(new LineSegment(run[0], run[run.Count - 1]));
            else c2d.OnPolylineSegments(new PolylineSegments(run));
    }

    // The part of segment a-b inside the crop box's X and Y range (in the box's own coordinates), or null.
    static Tuple<XYZ, XYZ> Clip(XYZ a, XYZ b, BoundingBoxXYZ box)
    {
        var inv = box.Transform.Inverse;
        XYZ p = inv.OfPoint(a), d = inv.OfPoint(b) - p;
        double t0 = 0, t1 = 1;
        foreach (var (o, v, lo, hi) in new[] { (p.X, d.X, box.Min.X, box.Max.X), (p.Y, d.Y, box.Min.Y, box.Max.Y) })
        {
            if (Math.Abs(v) < 1e-12) { if (o < lo || o > hi) return null; continue; }
            double s0 = (lo - o) / v, s1 = (hi - o) / v;
            t0 = Math.Max(t0, Math.Min(s0, s1));
            t1 = Math.Min(t1, Math.Max(s0, s1));
        }
        return t0 >= t1 ? null : Tuple.Create(a + (b - a) * t0, a + (b - a) * t1);
    }
}
