// Stand-in for the Revit 2022 host API: internal geometry helpers (triangles, ear clipping, polygon clipping). Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

static class Geo
{
    internal static bool RayTriangle(XYZ o, XYZ d, XYZ[] t, out double s)
    {
        s = 0;
        XYZ e1 = t[1] - t[0], e2 = t[2] - t[0], p = d.CrossProduct(e2);
        double det = e1.DotProduct(p);
        if (Math.Abs(det) < 1e-14) return false;
        XYZ tv = o - t[0];
        double u = tv.DotProduct(p) / det;
        if (u < -1e-9 || u > 1 + 1e-9) return false;
        XYZ q = tv.CrossProduct(e1);
        double v = d.DotProduct(q) / det;
        if (v < -1e-9 || u + v > 1 + 1e-9) return false;
        s = e2.DotProduct(q) / det;
        return true;
    }
    internal static XYZ ClosestOnTriangle(XYZ p, XYZ[] t)
    {
        XYZ a = t[0], b = t[1], c = t[2], ab = b - a, ac = c - a, ap = p - a;
        double d1 = ab.DotProduct(ap), d2 = ac.DotProduct(ap);
        if (d1 <= 0 && d2 <= 0) return a;
        XYZ bp = p - b; double d3 = ab.DotProduct(bp), d4 = ac.DotProduct(bp);
        if (d3 >= 0 && d4 <= d3) return b;
        double vc = d1 * d4 - d3 * d2;
        if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
        XYZ cp = p - c; double d5 = ab.DotProduct(cp), d6 = ac.DotProduct(cp);
        if (d6 >= 0 && d5 <= d6) return c;
        double vb = d5 * d2 - d1 * d6;
        if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
        double va = d3 * d6 - d5 * d4;
        if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
        double den = 1 / (va + vb + vc);
        return a + ab * (vb * den) + ac * (vc * den);
    }
    internal static bool OnTriangles(XYZ p, IEnumerable<XYZ[]> tris) => tris.Any(t => ClosestOnTriangle(p, t).DistanceTo(p) < 1e-6);

    internal static double SignedArea(IList<UV> p)
    {
        double a = 0;
        for (int i = 0; i < p.Count; i++) a += p[i].CrossProduct(p[(i + 1) % p.Count]);
        return a / 2;
    }
    static bool SegmentsCross(UV a, UV b, UV c, UV d)
    {
        double d1 = (b - a).CrossProduct(c - a), d2 = (b - a).CrossProduct(d - a), d3 = (d - c).CrossProduct(a - c), d4 = (d - c).CrossProduct(b - c);
        return d1 * d2 < -1e-18 && d3 * d4 < -1e-18;
    }
    // triangles of a polygon with holes (first list is the outer boundary)
    internal static List<UV[]> EarClip(List<List<UV>> polys)
    {
        var outer = polys[0].ToList();
        if (outer.Count < 3) return new List<UV[]>();
        if (SignedArea(outer) < 0) outer.Reverse();
        var holes = polys.Skip(1).Where(h => h.Count >= 3).Select(h => { var l = h.ToList(); if (SignedArea(l) > 0) l.Reverse(); return l; })
            .OrderByDescending(h => h.Max(p => p.U)).ToList();
        for (int hi = 0; hi < holes.Count; hi++)
        {
            var h = holes[hi];
            int m = h.IndexOf(h.OrderByDescending(p => p.U).First());
            var M = h[m];
            int best = -1;
            foreach (int i in Enumerable.Range(0, outer.Count).OrderBy(i => outer[i].DistanceTo(M)))
            {
                var P = outer[i];
                bool blocked = false;
                for (int k = 0; k < outer.Count && !blocked; k++) blocked = SegmentsCross(M, P, outer[k], outer[(k + 1) % outer.Count]);
                foreach (var other in holes.Skip(hi))
                    for (int k = 0; k < other.Count && !blocked; k++) blocked = SegmentsCross(M, P, other[k], other[(k + 1) % other.Count]);
                if (!blocked) { best = i; break; }
            }
            if (best < 0) best = 0;
            var splice = new List<UV>();
            for (int k = 0; k <= h.Count; k++) splice.Add(h[(m + k) % h.Count]);
            splice.Add(outer[best]);
            outer.InsertRange(best + 1, splice);
        }
        var tris = new List<UV[]>();
        var v = outer;
        int guard = 0;
        while (v.Count > 3 && guard++ < 100000)
        {
            bool clipped = false;
            for (int i = 0; i < v.Count; i++)
            {
                UV a = v[(i + v.Count - 1) % v.Count], b = v[i], c = v[(i + 1) % v.Count];
                if ((b - a).CrossProduct(c - b) <= 1e-14) continue;
                bool ear = true;
                foreach (var p in v)
                {
                    if (p.IsAlmostEqualTo(a, 1e-12) || p.IsAlmostEqualTo(b, 1e-12) || p.IsAlmostEqualTo(c, 1e-12)) continue;
                    if ((b - a).CrossProduct(p - a) >= -1e-14 && (c - b).CrossProduct(p - b) >= -1e-14 && (a - c).CrossProduct(p - c) >= -1e-14) { ear = false; break; }
                }
                if (!ear) continue;
                tris.Add(new[] { a, b, c });
                v.RemoveAt(i);
                clipped = true;
                break;
            }
            if (!clipped)
            {
                // degenerate remainder: drop a collinear vertex, or fan what is left
                int i = Enumerable.Range(0, v.Count).FirstOrDefault(k => Math.Abs((v[k] - v[(k + v.Count - 1) % v.Count]).CrossProduct(v[(k + 1) % v.Count] - v[k])) <= 1e-14);
                if (Math.Abs((v[i] - v[(i + v.Count - 1) % v.Count]).CrossProduct(v[(i + 1) % v.Count] - v[i])) <= 1e-14) { v.RemoveAt(i); continue; }
                for (int k = 1; k + 1 < v.Count; k++) tris.Add(new[] { v[0], v[k], v[k + 1] });
                return tris;
            }
        }
        if (v.Count == 3 && Math.Abs((v[1] - v[0]).CrossProduct(v[2] - v[0])) > 1e-14) tris.Add(v.ToArray());
        return tris;
    }
}
