// Stand-in for the Revit 2022 host API: BooleanOperationsUtils, BooleanOperationsType. Written for this project; not the host's code.
// Plain stand-in: the host's general boolean engine is not rebuilt. Solids are taken as planar polygons (curved faces
// tessellated) and clipped by the face planes of a convex operand: Intersect is exact when one operand is convex,
// Difference A-B is exact in volume when B is convex (result made of convex-cut pieces, so inner faces may repeat),
// Union joins A with (B-A) or (A-B) with B when one is convex. Two non-convex operands: Union holds the faces of both,
// Intersect clips A by B's bounding box, Difference returns A. Results always come from the inputs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum BooleanOperationsType { Union = 0, Difference = 1, Intersect = 2 }

public static partial class BooleanOperationsUtils
{
    public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
    {
        var a = Polys(solid0); var b = Polys(solid1);
        List<Poly> r;
        bool disjoint = !Overlap(solid0, solid1);
        bool ca = Convex(a), cb = Convex(b);
        switch (booleanType)
        {
            case BooleanOperationsType.Intersect:
                r = disjoint ? new List<Poly>() : cb ? ClipAll(a, b) : ca ? ClipAll(b, a) : ClipAll(a, BoxPolys(solid1));
                break;
            case BooleanOperationsType.Difference:
                r = disjoint ? a : cb ? Subtract(a, b) : a;
                break;
            default:
                r = disjoint ? a.Concat(b).ToList() : ca ? Subtract(b, a).Concat(a).ToList() : cb ? Subtract(a, b).Concat(b).ToList() : a.Concat(b).ToList();
                break;
        }
        return ToSolid(r);
    }

    internal class Poly { internal List<List<XYZ>> Loops; internal XYZ Normal; internal ElementId Material; }

    static bool Overlap(Solid s0, Solid s1)
    {
        var (a0, a1) = s0.Extent(); var (b0, b1) = s1.Extent();
        for (int i = 0; i < 3; i++) if (a1[i] < b0[i] - 1e-9 || b1[i] < a0[i] - 1e-9) return false;
        return true;
    }
    internal static List<Poly> Polys(Solid s) => s.faces.SelectMany(f => f is PlanarFace pf
        ? new[] { new Poly { Normal = pf.FaceNormal, Material = f.MaterialElementId, Loops = pf.Loops.Select(l => l.SelectMany(c => { var t = c.Tessellate(); return t.Take(t.Count - 1); }).ToList()).ToList() } }
        : f.Triangles().Select(t => new Poly { Normal = (t[1] - t[0]).CrossProduct(t[2] - t[0]).Normalize(), Material = f.MaterialElementId, Loops = new List<List<XYZ>> { t.ToList() } })).ToList();
    static bool Convex(List<Poly> polys)
    {
        var pts = polys.SelectMany(p => p.Loops.SelectMany(l => l)).ToList();
        return polys.All(p => p.Loops.Count == 1 && pts.All(q => (q - p.Loops[0][0]).DotProduct(p.Normal) <= 1e-7));
    }
    static List<Poly> BoxPolys(Solid s)
    {
        var (lo, hi) = s.Extent();
        var loop = new List<Curve> { Line.CreateBound(lo, new XYZ(hi.X, lo.Y, lo.Z)), Line.CreateBound(new XYZ(hi.X, lo.Y, lo.Z), new XYZ(hi.X, hi.Y, lo.Z)),
            Line.CreateBound(new XYZ(hi.X, hi.Y, lo.Z), new XYZ(lo.X, hi.Y, lo.Z)), Line.CreateBound(new XYZ(lo.X, hi.Y, lo.Z), lo) };
        return Polys(GeometryCreationUtilities.CreateExtrusionGeometry(new[] { CurveLoop.Create(loop) }, XYZ.BasisZ, Math.Max(hi.Z - lo.Z, 0.01)));
    }
    // planes of a convex operand: (point, outward normal)
    static List<(XYZ o, XYZ n)> Planes(List<Poly> convex) => convex.Select(p => (p.Loops[0][0], p.Normal)).ToList();
    static List<Poly> ClipAll(List<Poly> a, List<Poly> convex)
    {
        foreach (var (o, n) in Planes(convex)) a = Clip(a, o, n);
        return a;
    }
    // a minus a convex solid: pieces outside one plane and inside the planes before it
    static List<Poly> Subtract(List<Poly> a, List<Poly> convex)
    {
        var result = new List<Poly>();
        var rest = a;
        foreach (var (o, n) in Planes(convex))
        {
            var piece = Clip(rest, o, -n);
            if (Math.Abs(Volume(piece)) > 1e-9) result.AddRange(piece);
            rest = Clip(rest, o, n);
            if (rest.Count == 0) break;
        }
        return result;
    }
    static double Volume(List<Poly> polys) => polys.Sum(p => TriangulatePoly(p).Sum(t => t[0].DotProduct(t[1].CrossProduct(t[2]))) / 6);
    static List<XYZ[]> TriangulatePoly(Poly p)
    {
        var x = Plane.ArbitraryXVec(p.Normal); var y = p.Normal.CrossProduct(x); var o = p.Loops[0][0];
        var uv = p.Loops.Select(l => l.Select(q => new UV((q - o).DotProduct(x), (q - o).DotProduct(y))).ToList()).ToList();
        return Geo.EarClip(uv).Select(t => t.Select(w => o + x * w.U + y * w.V).ToArray()).ToList();
    }
    // keeps the part of a closed polygon set on the side n.(x-o) <= 0 and closes the cut with cap polygons
    static List<Poly> Clip(List<Poly> polys, XYZ o, XYZ n)
    {
        const double tol = 1e-7;
        var result = new List<Poly>();
        var cuts = new List<(XYZ a, XYZ b)>();
        ElementId mat = null;
        foreach (var p in polys)
        {
            var dists = p.Loops.SelectMany(l => l).Select(q => (q - o).DotProduct(n)).ToList();
            if (dists.All(d => Math.Abs(d) <= tol)) { if (p.Normal.DotProduct(n) > 0) result.Add(p); continue; }
            if (dists.All(d => d <= tol)) { result.Add(p); continue; }
            if (dists.All(d => d >= -tol)) continue;
            var loops = new List<List<XYZ>>();
            foreach (var loop in p.Loops)
            {
                var outp = new List<XYZ>(); var created = new List<bool>();
                for (int i = 0; i < loop.Count; i++)
                {
                    XYZ s = loop[i], e = loop[(i + 1) % loop.Count];
                    double ds = (s - o).DotProduct(n), de = (e - o).DotProduct(n);
                    bool sin = ds <= tol, ein = de <= tol;
                    if (sin) { outp.Add(s); created.Add(false); }
                    if (sin != ein && Math.Abs(ds - de) > 1e-15)
                    {
                        var q = s + (e - s) * (ds / (ds - de));
                        outp.Add(q); created.Add(sin);
                    }
                }
                // an exit point followed by an entry point is an edge along the cut
                for (int i = 0; i < outp.Count; i++) if (created[i] && outp[i].DistanceTo(outp[(i + 1) % outp.Count]) > 1e-9) cuts.Add((outp[i], outp[(i + 1) % outp.Count]));
                if (outp.Count >= 3) loops.Add(outp);
            }
            if (loops.Count > 0 && p.Loops[0].Any(q => (q - o).DotProduct(n) < -tol)) { result.Add(new Poly { Normal = p.Normal, Loops = loops, Material = p.Material }); mat ??= p.Material; }
        }
        // cap: chain the cut edges backwards into loops
        var segs = cuts.Select(c => (a: c.b, b: c.a)).ToList();
        var capLoops = new List<List<XYZ>>();
        while (segs.Count > 0)
        {
            var loop = new List<XYZ> { segs[0].a };
            var cur = segs[0].b; segs.RemoveAt(0);
            int guard = 0;
            while (!cur.IsAlmostEqualTo(loop[0], 1e-7) && guard++ < 100000)
            {
                loop.Add(cur);
                int k = segs.FindIndex(s => s.a.IsAlmostEqualTo(cur, 1e-7));
                if (k < 0) break;
                cur = segs[k].b; segs.RemoveAt(k);
            }
            if (loop.Count >= 3) capLoops.Add(loop);
        }
        var x = Plane.ArbitraryXVec(n); var y = n.CrossProduct(x);
        List<UV> Flat(List<XYZ> l) => l.Select(q => new UV((q - o).DotProduct(x), (q - o).DotProduct(y))).ToList();
        var outers = capLoops.Where(l => Geo.SignedArea(Flat(l)) > 0).ToList();
        var holes = capLoops.Where(l => Geo.SignedArea(Flat(l)) <= 0).ToList();
        foreach (var outer in outers)
        {
            var fo = Flat(outer);
            var mine = holes.Where(h => Inside(Flat(h)[0], fo)).ToList();
            result.Add(new Poly { Normal = n, Loops = new[] { outer }.Concat(mine).ToList(), Material = mat ?? ElementId.InvalidElementId });
        }
        return result;
    }
    static bool Inside(UV p, List<UV> poly)
    {
        bool c = false;
        for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            if ((poly[i].V > p.V) != (poly[j].V > p.V) && p.U < (poly[j].U - poly[i].U) * (p.V - poly[i].V) / (poly[j].V - poly[i].V) + poly[i].U) c = !c;
        return c;
    }
    internal static Solid ToSolid(List<Poly> polys)
    {
        var faces = new List<Face>();
        foreach (var p in polys)
        {
            var loops = p.Loops.Select(Lines).Where(l => l.Count >= 3).ToList();
            if (loops.Count == 0 || p.Loops[0].Count < 3) continue;
            var f = PlanarFace.Create(p.Normal, loops);
            f.MaterialElementId = p.Material ?? ElementId.InvalidElementId;
            faces.Add(f);
        }
        return Solid.FromFaces(faces);
    }
    // polygon points to a closed chain of lines, dropping points closer than the short curve tolerance
    internal static List<Curve> Lines(List<XYZ> pts)
    {
        var q = new List<XYZ>();
        foreach (var p in pts) if (q.Count == 0 || q[q.Count - 1].DistanceTo(p) >= Curve.ShortTol) q.Add(p);
        while (q.Count > 1 && q[q.Count - 1].DistanceTo(q[0]) < Curve.ShortTol) q.RemoveAt(q.Count - 1);
        if (q.Count < 3) return new List<Curve>();
        return q.Select((p, i) => (Curve)Line.CreateBound(p, q[(i + 1) % q.Count])).ToList();
    }
}
