// Stand-in for the Revit 2022 host API: Solid, Face kinds, Edge, Face/Edge arrays, Mesh, MeshTriangle. Written for this project; not the host's code.
// Plain stand-in: curved faces (cylindrical, ruled, revolved) are handled through a fine triangle grid; planar faces are exact.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public partial class Solid : GeometryObject
{
    internal readonly List<Face> faces = new List<Face>();
    internal readonly List<Edge> edges = new List<Edge>();
    internal Solid() { }
    // joins the boundary curves of the faces into shared edges
    internal static Solid FromFaces(IEnumerable<Face> faceList)
    {
        var s = new Solid();
        foreach (var f in faceList) { f.Solid = s; s.faces.Add(f); }
        foreach (var f in s.faces)
            foreach (var loop in f.Loops)
                foreach (var c in loop)
                {
                    var e = s.edges.FirstOrDefault(x => x.Face1 == null && x.SameAsReversed(c));
                    if (e != null) e.Face1 = f;
                    else s.edges.Add(new Edge(c, f));
                }
        return s;
    }
    public FaceArray Faces => new FaceArray(faces);
    public EdgeArray Edges => new EdgeArray(edges);
    public int Id => RefIndex;
    public double Volume => faces.SelectMany(f => f.Triangles()).Sum(t => t[0].DotProduct(t[1].CrossProduct(t[2]))) / 6;
    public double SurfaceArea => faces.Sum(f => f.Area);
    public XYZ ComputeCentroid()
    {
        double v = 0; XYZ c = XYZ.Zero;
        foreach (var t in faces.SelectMany(f => f.Triangles()))
        {
            var dv = t[0].DotProduct(t[1].CrossProduct(t[2])) / 6;
            v += dv; c += (t[0] + t[1] + t[2]) * (dv / 4);
        }
        if (Math.Abs(v) < 1e-15) throw new InvalidOperationException("The solid has no volume.");
        return c / v;
    }
    public BoundingBoxXYZ GetBoundingBox()
    {
        var pts = faces.SelectMany(f => f.Triangles()).SelectMany(t => t).ToList();
        if (pts.Count == 0) return null;
        var min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z));
        var max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z));
        var mid = (min + max) / 2;
        return new BoundingBoxXYZ { Min = min - mid, Max = max - mid, Transform = Transform.CreateTranslation(mid) };
    }
    internal (XYZ min, XYZ max) Extent()
    {
        var b = GetBoundingBox();
        return b == null ? (XYZ.Zero, XYZ.Zero) : (b.Transform.OfPoint(b.Min), b.Transform.OfPoint(b.Max));
    }
    // parity of ray crossings through the face triangles
    internal bool Contains(XYZ p)
    {
        var dir = new XYZ(0.5773, 0.3134, 0.7541).Normalize();
        int n = 0;
        foreach (var t in faces.SelectMany(f => f.Triangles()))
            if (Geo.RayTriangle(p, dir, t, out var d) && d > 1e-9) n++;
        return n % 2 == 1;
    }
    public SolidCurveIntersection IntersectWithCurve(Curve curve, SolidCurveIntersectionOptions options)
    {
        var ps = new List<double> { curve.GetEndParameter(0), curve.GetEndParameter(1) };
        var pts = curve.Tessellate();
        var tris = faces.SelectMany(f => f.Triangles()).ToList();
        for (int i = 0; i + 1 < pts.Count; i++)
        {
            var d = pts[i + 1] - pts[i];
            foreach (var t in tris)
                if (Geo.RayTriangle(pts[i], d, t, out var s) && s >= 0 && s <= 1) ps.Add(curve.Project(pts[i] + d * s).Parameter);
        }
        ps = ps.OrderBy(x => x).ToList();
        bool inside = options == null || options.ResultType == SolidCurveIntersectionMode.CurveSegmentsInside;
        var result = new SolidCurveIntersection();
        double? start = null;
        for (int i = 0; i + 1 < ps.Count; i++)
        {
            if (ps[i + 1] - ps[i] < 1e-9) continue;
            bool keep = Contains(curve.Evaluate((ps[i] + ps[i + 1]) / 2, false)) == inside;
            if (keep && start == null) start = ps[i];
            if (!keep && start != null) { result.Add(curve, start.Value, ps[i]); start = null; }
        }
        if (start != null) result.Add(curve, start.Value, ps[ps.Count - 1]);
        return result;
    }
    internal Solid Transformed(Transform t)
    {
        var s = FromFaces(faces.Select(f => f.Transformed(t)));
        s.OwnerId = OwnerId; s.RefIndex = RefIndex; s.Visibility = Visibility;
        return s;
    }
    internal override GeometryObject TransformedObject(Transform t) => Transformed(t);
    internal override IEnumerable<GeometryObject> Parts() => faces.Cast<GeometryObject>().Concat(edges);
}

public abstract partial class Face : GeometryObject
{
    internal Solid Solid;
    // boundary loops, each counterclockwise about the outward normal for the outer loop, clockwise for holes
    internal List<List<Curve>> Loops = new List<List<Curve>>();
    List<XYZ[]> tris;
    internal List<XYZ[]> Triangles() => tris ??= BuildTriangles();
    internal abstract Face Transformed(Transform t);
    internal abstract XYZ Surface(double u, double v);
    public ElementId MaterialElementId { get; internal set; } = ElementId.InvalidElementId;
    public Reference Reference => OwnerId == null ? null : new Reference(this, ReferenceKind.Surface);
    public virtual double Area => Triangles().Sum(t => (t[1] - t[0]).CrossProduct(t[2] - t[0]).GetLength() / 2);
    public EdgeArrayArray EdgeLoops
    {
        get
        {
            var arr = new EdgeArrayArray();
            foreach (var loop in Loops)
                arr.Append(new EdgeArray(loop.Select(c => Solid?.edges.FirstOrDefault(e => e.Curve == c || e.SameAsReversed(c)) ?? new Edge(c, this)).ToList()));
            return arr;
        }
    }
    public IList<CurveLoop> GetEdgesAsCurveLoops() => Loops.Select(l => { var cl = new CurveLoop(); foreach (var c in l) cl.Append(c.Clone()); return cl; }).ToList();
    public XYZ Evaluate(UV params_) => Surface(params_.U, params_.V);
    /// <summary>
    /// Takes the normal of the triangle nearest the evaluated point. Planar faces override this,
    /// but on curved faces the result is the facet's normal, which is constant across each grid
    /// cell. Revit returns the exact surface normal at the given UV.
    /// </summary>
    public virtual XYZ ComputeNormal(UV point)
    {
        var p = Evaluate(point);
        var t = Triangles().OrderBy(x => Geo.ClosestOnTriangle(p, x).DistanceTo(p)).First();
        return (t[1] - t[0]).CrossProduct(t[2] - t[0]).Normalize();
    }
    /// <summary>
    /// Revit tests the UV against the face's exact boundary. This stub evaluates the surface point
    /// and requires it to lie within 1e-6 of a triangle. On curved faces, points between grid lines
    /// sit off the chord triangles. For example, a 36-segment arc of radius 1 sags about 0.004
    /// between nodes, so such interior points come back as outside.
    /// </summary>
    public bool IsInside(UV point) => Geo.OnTriangles(Evaluate(point), Triangles());
    public IntersectionResult Project(XYZ point)
    {
        XYZ best = null;
        foreach (var t in Triangles())
        {
            var q = Geo.ClosestOnTriangle(point, t);
            if (best == null || q.DistanceTo(point) < best.DistanceTo(point)) best = q;
        }
        if (best == null) return null;
        // outside the face when the nearest point sits on the boundary and the point is not right above it
        var onSurface = SurfaceFoot(point);
        if (onSurface == null || onSurface.DistanceTo(best) > 1e-6) return null;
        return new IntersectionResult { XYZPoint = best, UVPoint = ParamOf(best), Distance = best.DistanceTo(point) };
    }
    internal virtual XYZ SurfaceFoot(XYZ p) => Surface(ParamOf(p).U, ParamOf(p).V);
    public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);
    public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
    {
        results = new IntersectionResultArray();
        var pts = curve.Tessellate();
        var found = new List<XYZ>();
        bool inPlane = pts.All(p => Geo.OnTriangles(p, Triangles()));
        if (inPlane) return SetComparisonResult.Subset;
        for (int i = 0; i + 1 < pts.Count; i++)
        {
            var d = pts[i + 1] - pts[i];
            foreach (var t in Triangles())
                if (Geo.RayTriangle(pts[i], d, t, out var s) && s >= -1e-9 && s <= 1 + 1e-9)
                {
                    var p = pts[i] + d * s;
                    if (!found.Any(q => q.IsAlmostEqualTo(p, 1e-6))) found.Add(p);
                }
        }
        foreach (var p in found)
            results.Append(new IntersectionResult { XYZPoint = p, UVPoint = ParamOf(p), Parameter = curve.Project(p).Parameter });
        return found.Count == 0 ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
    }
    public Mesh Triangulate() => Mesh.FromTriangles(Triangles());
    /// <summary>
    /// The levelOfDetail argument is ignored, so this gives the same mesh as Triangulate(). In
    /// Revit, a value from 0 to 1 controls how finely the face is triangulated.
    /// </summary>
    public Mesh Triangulate(double levelOfDetail) => Triangulate();
    internal List<List<Curve>> LoopsTransformed(Transform t) => Loops.Select(l => l.Select(c => c.CreateTransformed(t)).ToList()).ToList();
    internal override IEnumerable<GeometryObject> Parts() { yield break; }
    // curved faces: a surface given by a parameter grid (u along the generating curve, v along the sweep)
    internal double U0, U1, V0, V1;
    internal int Nu = 24, Nv = 1;
    internal bool Flip;
    internal virtual List<XYZ[]> BuildTriangles()
    {
        var r = new List<XYZ[]>();
        for (int i = 0; i < Nu; i++)
            for (int j = 0; j < Nv; j++)
            {
                double ua = U0 + (U1 - U0) * i / Nu, ub = U0 + (U1 - U0) * (i + 1) / Nu, va = V0 + (V1 - V0) * j / Nv, vb = V0 + (V1 - V0) * (j + 1) / Nv;
                XYZ a = Surface(ua, va), b = Surface(ub, va), c = Surface(ub, vb), d = Surface(ua, vb);
                foreach (var t in new[] { new[] { a, b, c }, new[] { a, c, d } })
                    if ((t[1] - t[0]).CrossProduct(t[2] - t[0]).GetLength() > 1e-14) r.Add(Flip ? new[] { t[0], t[2], t[1] } : t);
            }
        return r;
    }
    internal virtual UV ParamOf(XYZ p)
    {
        // nearest grid point, then a few refinement steps
        double bu = U0, bv = V0, bd = double.MaxValue;
        for (int i = 0; i <= 4 * Nu; i++)
            for (int j = 0; j <= 4 * Nv; j++)
            {
                double u = U0 + (U1 - U0) * i / (4 * Nu), v = V0 + (V1 - V0) * j / (4 * Nv), d = Surface(u, v).DistanceTo(p);
                if (d < bd) { bd = d; bu = u; bv = v; }
            }
        double hu = (U1 - U0) / (4 * Nu), hv = (V1 - V0) / (4 * Nv);
        for (int k = 0; k < 30; k++, hu /= 2, hv /= 2)
            foreach (var (u, v) in new[] { (bu - hu, bv), (bu + hu, bv), (bu, bv - hv), (bu, bv + hv) })
                if (u >= Math.Min(U0, U1) && u <= Math.Max(U0, U1) && v >= Math.Min(V0, V1) && v <= Math.Max(V0, V1) && Surface(u, v).DistanceTo(p) < bd) { bd = Surface(u, v).DistanceTo(p); bu = u; bv = v; }
        return new UV(bu, bv);
    }
}

public partial class PlanarFace : Face
{
    internal PlanarFace(XYZ origin, XYZ xVec, XYZ normal, List<List<Curve>> loops)
    {
        Origin = origin; FaceNormal = normal.Normalize(); XVector = xVec.Normalize(); YVector = FaceNormal.CrossProduct(XVector); Loops = loops;
    }
    // a planar face from loops (first the outer one, counterclockwise about the normal)
    internal static PlanarFace Create(XYZ normal, List<List<Curve>> loops)
    {
        var o = loops[0][0].GetEndPoint(0);
        var x = (loops[0][0].GetEndPoint(1) - o);
        x = (x - normal.Normalize() * x.DotProduct(normal.Normalize())).Normalize();
        if (x.IsZeroLength()) x = Plane.ArbitraryXVec(normal);
        return new PlanarFace(o, x, normal, loops);
    }
    public XYZ Origin { get; }
    public XYZ FaceNormal { get; }
    public XYZ XVector { get; }
    public XYZ YVector { get; }
    public override XYZ ComputeNormal(UV point) => FaceNormal;
    internal override XYZ Surface(double u, double v) => Origin + XVector * u + YVector * v;
    internal override UV ParamOf(XYZ p) => new UV((p - Origin).DotProduct(XVector), (p - Origin).DotProduct(YVector));
    internal override List<XYZ[]> BuildTriangles()
    {
        var polys = Loops.Select(l => l.SelectMany(c => { var t = c.Tessellate(); return t.Take(t.Count - 1); }).Select(ParamOf).ToList()).ToList();
        return Geo.EarClip(polys).Select(t => t.Select(uv => Surface(uv.U, uv.V)).ToArray()).ToList();
    }
    public override double Area
    {
        get
        {
            double a = 0;
            foreach (var l in Loops)
            {
                var pts = l.SelectMany(c => { var t = c.Tessellate(); return t.Take(t.Count - 1); }).ToList();
                a += CurveLoop.Newell(pts).DotProduct(FaceNormal) / 2;
            }
            return a;
        }
    }
    internal override Face Transformed(Transform t) => new PlanarFace(t.OfPoint(Origin), t.OfVector(XVector), t.OfVector(XVector).CrossProduct(t.OfVector(YVector)), LoopsTransformed(t)) { MaterialElementId = MaterialElementId, OwnerId = OwnerId, RefIndex = RefIndex };
}

// side face swept by a curve along a vector
public partial class RuledFace : Face
{
    internal Curve Profile; internal XYZ Sweep;
    internal RuledFace() { }
    internal RuledFace Init(Curve profile, XYZ sweep)
    {
        Profile = profile; Sweep = sweep; U0 = profile.GetEndParameter(0); U1 = profile.GetEndParameter(1); V0 = 0; V1 = 1;
        Nu = profile is Line ? 1 : 36;
        XYZ a = profile.GetEndPoint(0), b = profile.GetEndPoint(1);
        Loops.Add(new List<Curve> { profile, Line.CreateBound(b, b + sweep), profile.CreateTransformed(Transform.CreateTranslation(sweep)).CreateReversed(), Line.CreateBound(a + sweep, a) });
        return this;
    }
    internal override XYZ Surface(double u, double v) => Profile.Evaluate(u, false) + Sweep * v;
    internal override Face Transformed(Transform t) =>
        new RuledFace { MaterialElementId = MaterialElementId, OwnerId = OwnerId, RefIndex = RefIndex }.Init(Profile.CreateTransformed(t), t.OfVector(Sweep));
}

public partial class CylindricalFace : Face
{
    internal Arc Profile; internal XYZ Sweep;
    internal CylindricalFace() { }
    internal CylindricalFace Init(Arc profile, XYZ sweep)
    {
        Profile = profile; Sweep = sweep; U0 = profile.GetEndParameter(0); U1 = profile.GetEndParameter(1); V0 = 0; V1 = sweep.GetLength(); Nu = 36;
        XYZ a = profile.GetEndPoint(0), b = profile.GetEndPoint(1);
        Loops.Add(new List<Curve> { profile, Line.CreateBound(b, b + sweep), profile.CreateTransformed(Transform.CreateTranslation(sweep)).CreateReversed(), Line.CreateBound(a + sweep, a) });
        return this;
    }
    public XYZ Axis => Sweep.Normalize();
    public XYZ Origin => Profile.Center;
    public override double Area => Profile.Length * Sweep.GetLength();
    internal override XYZ Surface(double u, double v) => Profile.Evaluate(u, false) + Axis * v;
    internal override Face Transformed(Transform t) =>
        new CylindricalFace { MaterialElementId = MaterialElementId, OwnerId = OwnerId, RefIndex = RefIndex }.Init((Arc)Profile.CreateTransformed(t), t.OfVector(Sweep));
}

public partial class RevolvedFace : Face
{
    internal Curve Profile; internal XYZ AxisOrigin, AxisDir;
    internal RevolvedFace() { }
    internal RevolvedFace Init(Curve profile, XYZ origin, XYZ axis, double a0, double a1, bool flip)
    {
        Profile = profile; AxisOrigin = origin; AxisDir = axis.Normalize(); U0 = profile.GetEndParameter(0); U1 = profile.GetEndParameter(1); V0 = a0; V1 = a1;
        Nu = profile is Line ? 1 : 24; Nv = Math.Max(4, (int)Math.Ceiling((a1 - a0) / (Math.PI / 18))); Flip = flip;
        var loop = new List<Curve>();
        XYZ s = profile.GetEndPoint(0), e = profile.GetEndPoint(1);
        Curve Circle(XYZ p, bool reverse)
        {
            var c = AxisOrigin + AxisDir * (p - AxisOrigin).DotProduct(AxisDir);
            var r = p.DistanceTo(c);
            if (r < 1e-9) return null;
            var x = (p - c) / r;
            var arc = new Arc(c, r, x, AxisDir.CrossProduct(x), 0, a1 - a0, true);
            return reverse ? arc.CreateReversed() : arc;
        }
        var rot0 = Transform.CreateRotationAtPoint(AxisDir, a0, AxisOrigin);
        var rot1 = Transform.CreateRotationAtPoint(AxisDir, a1, AxisOrigin);
        loop.Add(profile.CreateTransformed(rot0));
        var ce = Circle(rot0.OfPoint(e), false); if (ce != null) loop.Add(ce);
        loop.Add(profile.CreateTransformed(rot1).CreateReversed());
        var cs = Circle(rot0.OfPoint(s), true); if (cs != null) loop.Add(cs);
        Loops.Add(loop);
        return this;
    }
    public XYZ Axis => AxisDir;
    public XYZ Origin => AxisOrigin;
    public Curve Curve => Profile.Clone();
    internal override XYZ Surface(double u, double v) => Transform.CreateRotationAtPoint(AxisDir, v, AxisOrigin).OfPoint(Profile.Evaluate(u, false));
    internal override Face Transformed(Transform t) =>
        new RevolvedFace { MaterialElementId = MaterialElementId, OwnerId = OwnerId, RefIndex = RefIndex }.Init(Profile.CreateTransformed(t), t.OfPoint(AxisOrigin), t.OfVector(AxisDir), V0, V1, Flip ^ t.HasReflection);
}

public partial class Edge : GeometryObject
{
    internal Curve Curve;
    internal Face Face0, Face1;
    internal Edge(Curve curve, Face face0) { Curve = curve; Face0 = face0; }
    internal bool SameAsReversed(Curve c) =>
        c.GetEndPoint(0).IsAlmostEqualTo(Curve.GetEndPoint(1), 1e-6) && c.GetEndPoint(1).IsAlmostEqualTo(Curve.GetEndPoint(0), 1e-6) &&
        c.Evaluate(0.5, true).IsAlmostEqualTo(Curve.Evaluate(0.5, true), 1e-6);
    public Curve AsCurve() => Curve.Clone();
    public Curve AsCurveFollowingFace(Face faceForDir) => faceForDir == Face1 ? Curve.CreateReversed() : Curve.Clone();
    public double ApproximateLength => Curve.Length;
    public XYZ Evaluate(double param) => Curve.Evaluate(param, true);
    public IList<XYZ> Tessellate() => Curve.Tessellate();
    public Face GetFace(int index) => index == 0 ? Face0 : index == 1 ? Face1 : throw new ArgumentOutOfRangeException(nameof(index));
    public Reference Reference => OwnerId == null ? null : new Reference(this, ReferenceKind.Linear);
}

public partial class FaceArray : IEnumerable
{
    readonly List<Face> items;
    internal FaceArray(List<Face> items) { this.items = items.ToList(); }
    public FaceArray() { items = new List<Face>(); }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public Face get_Item(int index) => items[index];
    public void Append(Face face) => items.Add(face);
    public IEnumerator GetEnumerator() => items.GetEnumerator();
}

public partial class EdgeArray : IEnumerable
{
    readonly List<Edge> items;
    internal EdgeArray(List<Edge> items) { this.items = items.ToList(); }
    public EdgeArray() { items = new List<Edge>(); }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public Edge get_Item(int index) => items[index];
    public void Append(Edge edge) => items.Add(edge);
    public IEnumerator GetEnumerator() => items.GetEnumerator();
}

public partial class EdgeArrayArray : IEnumerable
{
    readonly List<EdgeArray> items = new List<EdgeArray>();
    public EdgeArrayArray() { }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public EdgeArray this[int index] => items[index];
    public void Append(EdgeArray array) => items.Add(array);
    public IEnumerator GetEnumerator() => items.GetEnumerator();
}

public partial class Mesh : GeometryObject
{
    readonly List<XYZ> vertices = new List<XYZ>();
    readonly List<int[]> triangles = new List<int[]>();
    internal Mesh() { }
    internal static Mesh FromTriangles(IEnumerable<XYZ[]> tris)
    {
        var m = new Mesh();
        foreach (var t in tris)
            m.triangles.Add(t.Select(p =>
            {
                int i = m.vertices.FindIndex(q => q.IsAlmostEqualTo(p));
                if (i < 0) { m.vertices.Add(p); i = m.vertices.Count - 1; }
                return i;
            }).ToArray());
        return m;
    }
    public IList<XYZ> Vertices => vertices.ToList();
    public int NumTriangles => triangles.Count;
    public MeshTriangle get_Triangle(int triangle) => new MeshTriangle(this, triangles[triangle]);
    public ElementId MaterialElementId { get; internal set; } = ElementId.InvalidElementId;
    internal XYZ Vertex(int i) => vertices[i];
    internal IEnumerable<XYZ[]> Triangles() => triangles.Select(t => t.Select(i => vertices[i]).ToArray());
    internal override GeometryObject TransformedObject(Transform t) => FromTriangles(Triangles().Select(x => x.Select(t.OfPoint).ToArray()));
}

public partial class MeshTriangle
{
    readonly Mesh mesh; readonly int[] idx;
    internal MeshTriangle(Mesh mesh, int[] idx) { this.mesh = mesh; this.idx = idx; }
    public XYZ get_Vertex(int idx_) => mesh.Vertex(idx[idx_]);
    public int get_Index(int idx_) => idx[idx_];
}
