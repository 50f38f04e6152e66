// Stand-in for the Revit 2022 host API: TessellatedShapeBuilder*, TessellatedFace, BRepBuilder*, BRepType. Written for this project; not the host's code.
// Plain stand-in: BRepBuilder makes planar faces from planes and cylindrical faces from a cylinder and its boundary arcs only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum TessellatedShapeBuilderTarget { AnyGeometry = 0, Solid = 1, Mesh = 2 }
public enum TessellatedShapeBuilderFallback { Mesh = 0, Abort = 1, Salvage = 2 }
public enum BRepType { OpenShell = 0, Solid = 1, Void = 2 }

public partial class TessellatedFace
{
    public TessellatedFace(IList<XYZ> outerLoopVertices, ElementId materialId) { Vertices = outerLoopVertices.ToList(); MaterialId = materialId; }
    internal List<XYZ> Vertices;
    public ElementId MaterialId { get; set; }
}

public partial class TessellatedShapeBuilderResult
{
    readonly List<GeometryObject> objects;
    internal TessellatedShapeBuilderResult(List<GeometryObject> objects) { this.objects = objects; }
    public IList<GeometryObject> GetGeometricalObjects() => objects.ToList();
}

public partial class TessellatedShapeBuilder : IDisposable
{
    readonly List<(bool solid, List<TessellatedFace> faces)> sets = new List<(bool, List<TessellatedFace>)>();
    List<TessellatedFace> open;
    TessellatedShapeBuilderResult result;
    public TessellatedShapeBuilder() { }
    public TessellatedShapeBuilderTarget Target { get; set; } = TessellatedShapeBuilderTarget.Solid;
    public TessellatedShapeBuilderFallback Fallback { get; set; } = TessellatedShapeBuilderFallback.Mesh;
    public void OpenConnectedFaceSet(bool isSolid)
    {
        if (open != null) throw new InvalidOperationException("A face set is already open.");
        open = new List<TessellatedFace>();
        sets.Add((isSolid, open));
    }
    public void AddFace(TessellatedFace face)
    {
        if (open == null) throw new InvalidOperationException("No face set is open.");
        open.Add(new TessellatedFace(face.Vertices, face.MaterialId));
    }
    public void CloseConnectedFaceSet() => open = null;
    public void Build()
    {
        var objects = new List<GeometryObject>();
        foreach (var (solid, faces) in sets)
        {
            var polys = faces.Select(f => f.Vertices).Where(v => v.Count >= 3).ToList();
            bool closed = Closed(polys);
            if (Target != TessellatedShapeBuilderTarget.Mesh && solid && closed)
            {
                Orient(polys);
                var list = polys.Zip(faces.Where(f => f.Vertices.Count >= 3), (p, f) => new BooleanOperationsUtils.Poly { Loops = new List<List<XYZ>> { p }, Normal = CurveLoop.Newell(p).Normalize(), Material = f.MaterialId }).ToList();
                var s = BooleanOperationsUtils.ToSolid(list);
                if (s.Volume < 0) s = BooleanOperationsUtils.ToSolid(list.Select(p => new BooleanOperationsUtils.Poly { Loops = new List<List<XYZ>> { p.Loops[0].AsEnumerable().Reverse().ToList() }, Normal = -p.Normal, Material = p.Material }).ToList());
                objects.Add(s);
            }
            else if (Target == TessellatedShapeBuilderTarget.Mesh || Fallback != TessellatedShapeBuilderFallback.Abort)
                objects.Add(Mesh.FromTriangles(polys.SelectMany(p => Enumerable.Range(1, p.Count - 2).Select(i => new[] { p[0], p[i], p[i + 1] }))));
            else throw new InvalidOperationException("The face set does not make a closed solid.");
        }
        result = new TessellatedShapeBuilderResult(objects);
    }
    public TessellatedShapeBuilderResult GetBuildResult() => result ?? throw new InvalidOperationException("Build has not been called.");
    public void Dispose() { }

    static IEnumerable<(XYZ, XYZ)> EdgesOf(List<XYZ> p) => p.Select((q, i) => (q, p[(i + 1) % p.Count]));
    static bool Same(XYZ a, XYZ b) => a.IsAlmostEqualTo(b, 1e-6);
    // every edge used by exactly two faces
    static bool Closed(List<List<XYZ>> polys)
    {
        var all = polys.SelectMany(EdgesOf).ToList();
        return all.All(e => all.Count(f => (Same(f.Item1, e.Item1) && Same(f.Item2, e.Item2)) || (Same(f.Item1, e.Item2) && Same(f.Item2, e.Item1))) == 2);
    }
    // flips faces so that neighbours run their shared edges in opposite directions
    static void Orient(List<List<XYZ>> polys)
    {
        var done = new bool[polys.Count];
        for (int start = 0; start < polys.Count; start++)
        {
            if (done[start]) continue;
            done[start] = true;
            var queue = new Queue<int>(new[] { start });
            while (queue.Count > 0)
            {
                int i = queue.Dequeue();
                for (int j = 0; j < polys.Count; j++)
                {
                    if (done[j]) continue;
                    foreach (var (a, b) in EdgesOf(polys[i]))
                    {
                        bool same = EdgesOf(polys[j]).Any(e => Same(e.Item1, a) && Same(e.Item2, b));
                        bool opp = EdgesOf(polys[j]).Any(e => Same(e.Item1, b) && Same(e.Item2, a));
                        if (!same && !opp) continue;
                        if (same) polys[j].Reverse();
                        done[j] = true; queue.Enqueue(j);
                        break;
                    }
                }
            }
        }
    }
}

public partial class BRepBuilderGeometryId
{
    internal BRepBuilderGeometryId(int id) { Id = id; }
    internal int Id;
}

public partial class BRepBuilderEdgeGeometry
{
    internal Curve Curve;
    public static BRepBuilderEdgeGeometry Create(Curve edgeCurve) => new BRepBuilderEdgeGeometry { Curve = edgeCurve.Clone() };
    public static BRepBuilderEdgeGeometry Create(XYZ startPoint, XYZ endPoint) => new BRepBuilderEdgeGeometry { Curve = Line.CreateBound(startPoint, endPoint) };
}

public partial class BRepBuilderSurfaceGeometry
{
    internal Surface Surface;
    /// <summary>
    /// The surface envelope is ignored in this stub; Revit uses it to bound the surface's parameter
    /// range.
    /// </summary>
    public static BRepBuilderSurfaceGeometry Create(Surface surface, BoundingBoxUV surfaceEnvelope) => new BRepBuilderSurfaceGeometry { Surface = surface };
}

public partial class BRepBuilder : IDisposable
{
    readonly BRepType type;
    int next;
    readonly Dictionary<int, (Surface surface, bool reversed, List<int> loops)> faces = new Dictionary<int, (Surface, bool, List<int>)>();
    readonly Dictionary<int, Curve> edges = new Dictionary<int, Curve>();
    readonly Dictionary<int, List<Curve>> loops = new Dictionary<int, List<Curve>>();
    Solid result;
    public BRepBuilder(BRepType bRepType) { type = bRepType; }
    BRepBuilderGeometryId NewId() => new BRepBuilderGeometryId(next++);
    public BRepBuilderGeometryId AddFace(BRepBuilderSurfaceGeometry surfaceGeometry, bool bFaceIsReversed)
    {
        var id = NewId();
        faces[id.Id] = (surfaceGeometry.Surface, bFaceIsReversed, new List<int>());
        return id;
    }
    public BRepBuilderGeometryId AddEdge(BRepBuilderEdgeGeometry edgeGeometry) { var id = NewId(); edges[id.Id] = edgeGeometry.Curve; return id; }
    public BRepBuilderGeometryId AddLoop(BRepBuilderGeometryId faceId) { var id = NewId(); loops[id.Id] = new List<Curve>(); faces[faceId.Id].loops.Add(id.Id); return id; }
    public BRepBuilderGeometryId AddCoEdge(BRepBuilderGeometryId loopId, BRepBuilderGeometryId edgeId, bool bCoEdgeIsReversed)
    {
        var c = edges[edgeId.Id];
        loops[loopId.Id].Add(bCoEdgeIsReversed ? c.CreateReversed() : c.Clone());
        return NewId();
    }
    public void FinishLoop(BRepBuilderGeometryId loopId) { }
    public void FinishFace(BRepBuilderGeometryId faceId) { }
    public BRepBuilderOutcome Finish()
    {
        var list = new List<Face>();
        foreach (var (surface, reversed, loopIds) in faces.Values)
        {
            var ls = loopIds.Select(i => loops[i]).Where(l => l.Count > 0).ToList();
            if (ls.Count == 0) continue;
            if (surface is Plane p)
            {
                var n = reversed ? -p.Normal : p.Normal;
                // loops run counterclockwise about the face normal for the outer boundary
                var oriented = ls.Select((l, i) =>
                {
                    var pts = l.SelectMany(c => { var t = c.Tessellate(); return t.Take(t.Count - 1); }).ToList();
                    return (CurveLoop.Newell(pts).DotProduct(n) > 0) == (i == 0) ? l : l.AsEnumerable().Reverse().Select(c => c.CreateReversed()).ToList();
                }).ToList();
                list.Add(PlanarFace.Create(n, oriented));
            }
            else if (surface is CylindricalSurface cs)
            {
                var arcs = ls[0].OfType<Arc>().ToList();
                if (arcs.Count == 0) continue;
                var arc = arcs.OrderBy(a => (a.Center - cs.Origin).DotProduct(cs.Axis)).First();
                var h = ls[0].SelectMany(c => c.Tessellate()).Max(q => (q - cs.Origin).DotProduct(cs.Axis)) - (arc.Center - cs.Origin).DotProduct(cs.Axis);
                if (arc.Normal.DotProduct(cs.Axis) < 0 != reversed) arc = (Arc)arc.CreateReversed();
                list.Add(new CylindricalFace().Init(arc, cs.Axis * h));
            }
        }
        result = Solid.FromFaces(list);
        // This stub reports Success in every case and never reads the BRepType given to the
        // constructor, whereas Revit's Finish can report Failure for geometry it cannot build.
        return BRepBuilderOutcome.Success;
    }
    public Solid GetResult() => result ?? throw new InvalidOperationException("Finish has not been called.");
    public void Dispose() { }
}

public enum BRepBuilderOutcome { Success = 0, Failure = 1 }
