// Stand-in for the Revit 2022 host API: GeometryCreationUtilities, SolidUtils, SolidCurveIntersection(+Options, Mode), solid tessellation types. Written for this project; not the host's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum SolidCurveIntersectionMode { CurveSegmentsInside = 0, CurveSegmentsOutside = 1 }

public partial class SolidCurveIntersectionOptions
{
    public SolidCurveIntersectionMode ResultType { get; set; } = SolidCurveIntersectionMode.CurveSegmentsInside;
}

public partial class SolidCurveIntersection : IEnumerable<Curve>
{
    readonly List<Curve> segments = new List<Curve>();
    internal void Add(Curve curve, double t0, double t1)
    {
        if (curve.Evaluate(t0, false).DistanceTo(curve.Evaluate(t1, false)) < Curve.ShortTol) return;
        var c = curve.Clone();
        c.MakeBound(t0, t1);
        segments.Add(c is Line ? Line.CreateBound(c.GetEndPoint(0), c.GetEndPoint(1)) : c);
    }
    public int SegmentCount => segments.Count;
    public Curve GetCurveSegment(int index) => segments[index].Clone();
    public IEnumerator<Curve> GetEnumerator() => segments.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => segments.GetEnumerator();
}

public static partial class GeometryCreationUtilities
{
    public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
    {
        if (profileLoops == null || profileLoops.Count == 0) throw new ArgumentException("No profile loops.");
        if (profileLoops.Any(l => l.IsOpen() || !l.HasPlane())) throw new ArgumentException("The profile loops must be closed and planar.");
        var v = extrusionDir.Normalize() * extrusionDist;
        var n = profileLoops[0].GetPlane().Normal;
        if (Math.Abs(n.DotProduct(v)) < 1e-9 || v.GetLength() < Curve.ShortTol) throw new ArgumentException("The extrusion direction lies in the profile plane or the distance is too small.");
        if (n.DotProduct(v) < 0) n = -n;
        var loops = OrientLoops(profileLoops, n);
        var faces = new List<Face>
        {
            PlanarFace.Create(-n, loops.Select(l => l.AsEnumerable().Reverse().Select(c => c.CreateReversed()).ToList()).ToList()),
            PlanarFace.Create(n, loops.Select(l => l.Select(c => c.CreateTransformed(Transform.CreateTranslation(v))).ToList()).ToList())
        };
        foreach (var c in loops.SelectMany(l => l))
        {
            if (c is Line)
            {
                XYZ a = c.GetEndPoint(0), b = c.GetEndPoint(1);
                var loop = new List<Curve> { c, Line.CreateBound(b, b + v), Line.CreateBound(b + v, a + v), Line.CreateBound(a + v, a) };
                faces.Add(PlanarFace.Create((b - a).CrossProduct(v), new List<List<Curve>> { loop }));
            }
            else if (c is Arc arc && arc.Normal.CrossProduct(v).GetLength() < 1e-9) faces.Add(new CylindricalFace().Init(arc, v));
            else faces.Add(new RuledFace().Init(c, v));
        }
        return Solid.FromFaces(faces);
    }
    // outer loop (largest) counterclockwise about n, the others clockwise
    static List<List<Curve>> OrientLoops(IList<CurveLoop> profileLoops, XYZ n)
    {
        var ordered = profileLoops.OrderByDescending(l => Math.Abs(CurveLoop.Newell(l.Points()).DotProduct(n))).ToList();
        return ordered.Select((l, i) =>
        {
            var ccw = l.IsCounterclockwise(n);
            var list = l.ToList();
            return ccw == (i == 0) ? list : list.AsEnumerable().Reverse().Select(c => c.CreateReversed()).ToList();
        }).ToList();
    }
    public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle)
    {
        XYZ o = coordinateFrame.Origin, axis = coordinateFrame.BasisZ.Normalize();
        if (endAngle - startAngle <= 1e-9 || endAngle - startAngle > 2 * Math.PI + 1e-9) throw new ArgumentException("The angles must satisfy startAngle < endAngle <= startAngle + 2*PI.");
        var faces = new List<Face>();
        foreach (var loop in profileLoops)
        {
            // orientation of the profile in the (radius, height) half plane decides the outward side
            var rz = loop.Points().Select(p => { var w = p - o; var z = w.DotProduct(axis); return new UV((w - axis * z).GetLength(), z); }).ToList();
            bool flip = Geo.SignedArea(rz) > 0;
            foreach (var c in loop)
            {
                bool onAxis = c.Tessellate().All(p => (p - o).CrossProduct(axis).GetLength() < 1e-9);
                if (!onAxis) faces.Add(new RevolvedFace().Init(c, o, axis, startAngle, endAngle, flip));
            }
            if (endAngle - startAngle < 2 * Math.PI - 1e-9)
            {
                var r0 = Transform.CreateRotationAtPoint(axis, startAngle, o);
                var r1 = Transform.CreateRotationAtPoint(axis, endAngle, o);
                foreach (var (t, sign) in new[] { (r0, -1.0), (r1, 1.0) })
                {
                    var cap = loop.Select(c => c.CreateTransformed(t)).ToList();
                    var p0 = cap[0].GetEndPoint(0);
                    var tangent = axis.CrossProduct((p0 - o) - axis * (p0 - o).DotProduct(axis)).Normalize() * sign;
                    var nrm = CurveLoop.Newell(cap.SelectMany(c => { var ts = c.Tessellate(); return ts.Take(ts.Count - 1); }).ToList()).Normalize();
                    if (nrm.DotProduct(tangent) < 0) { cap = cap.AsEnumerable().Reverse().Select(c => c.CreateReversed()).ToList(); nrm = -nrm; }
                    faces.Add(PlanarFace.Create(nrm, new List<List<Curve>> { cap }));
                }
            }
        }
        return Solid.FromFaces(faces);
    }
}

public static partial class SolidUtils
{
    public static Solid CreateTransformed(Solid solid, Transform transform) => solid.Transformed(transform);
    public static Solid Clone(Solid solid) => solid.Transformed(Transform.Identity);
    /// <summary>
    /// The tessellation controls are ignored here, so the triangles are always those of each face's
    /// own Triangles(). In Revit, settings on SolidOrShellTessellationControls such as level of
    /// detail and accuracy change the triangulation.
    /// </summary>
    public static TriangulatedSolidOrShell TessellateSolidOrShell(Solid solid, SolidOrShellTessellationControls tessellationControls) => new TriangulatedSolidOrShell(solid);
}

public partial class SolidOrShellTessellationControls
{
}

public partial class TriangulatedSolidOrShell
{
    readonly TriangulatedShellComponent shell;
    internal TriangulatedSolidOrShell(Solid solid) { shell = new TriangulatedShellComponent(Mesh.FromTriangles(solid.faces.SelectMany(f => f.Triangles()))); }
    /// <summary>
    /// Always one component in this stub, holding the triangles of every face. Revit reports a
    /// separate shell component for each connected piece of the solid or shell.
    /// </summary>
    public int ShellComponentCount => 1;
    public TriangulatedShellComponent GetShellComponent(int component) => component == 0 ? shell : throw new ArgumentOutOfRangeException(nameof(component));
}

public partial class TriangulatedShellComponent
{
    readonly Mesh mesh;
    internal TriangulatedShellComponent(Mesh mesh) { this.mesh = mesh; }
    public int TriangleCount => mesh.NumTriangles;
    public XYZ GetVertex(int vertexIndex) => mesh.Vertex(vertexIndex);
    public TriangleInShellComponent GetTriangle(int triangleIndex)
    {
        var t = mesh.get_Triangle(triangleIndex);
        return new TriangleInShellComponent { VertexIndex0 = t.get_Index(0), VertexIndex1 = t.get_Index(1), VertexIndex2 = t.get_Index(2) };
    }
}

public partial struct TriangleInShellComponent
{
    public int VertexIndex0 { get; internal set; }
    public int VertexIndex1 { get; internal set; }
    public int VertexIndex2 { get; internal set; }
}
