// Stand-in for the Revit 2022 host API: CurveLoop (+iterator), CurveArray, CurveArrArray. Written for this project; not the host's code.
// Plain stand-in: CreateViaOffset trims/extends offset lines and arcs at their carrier intersections; no self-intersection repair.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public partial class CurveLoop : IEnumerable<Curve>
{
    internal const double VertexTol = 0.0005233832795;
    readonly List<Curve> curves = new List<Curve>();
    public CurveLoop() { }
    /// <summary>
    /// IsValidObject is fixed at true in this stub, even after Dispose; in Revit it turns false
    /// once the object has been disposed or has become invalid.
    /// </summary>
    public bool IsValidObject => true;
    public int NumberOfCurves() => curves.Count;
    public void Append(Curve curve)
    {
        if (!curve.IsBound) throw new ArgumentException("The curve is unbound.");
        if (curves.Count > 0)
        {
            if (!IsOpen()) throw new ArgumentException("The curve loop is already closed.");
            if (!curves[curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0), VertexTol))
                throw new ArgumentException("The curves are not contiguous.");
        }
        curves.Add(curve);
    }
    public static CurveLoop Create(IList<Curve> curves)
    {
        var loop = new CurveLoop();
        foreach (var c in curves) loop.Append(c);
        return loop;
    }
    public bool IsOpen() => curves.Count == 0 || !curves[curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curves[0].GetEndPoint(0), VertexTol);
    public double GetExactLength() => curves.Sum(c => c.Length);
    internal List<XYZ> Points()
    {
        var pts = new List<XYZ>();
        foreach (var c in curves) { var t = c.Tessellate(); pts.AddRange(t.Take(t.Count - 1)); }
        if (IsOpen() && curves.Count > 0) pts.Add(curves[curves.Count - 1].GetEndPoint(1));
        return pts;
    }
    internal static XYZ Newell(IList<XYZ> pts)
    {
        double x = 0, y = 0, z = 0;
        for (int i = 0; i < pts.Count; i++)
        {
            XYZ a = pts[i], b = pts[(i + 1) % pts.Count];
            x += (a.Y - b.Y) * (a.Z + b.Z); y += (a.Z - b.Z) * (a.X + b.X); z += (a.X - b.X) * (a.Y + b.Y);
        }
        return new XYZ(x, y, z);
    }
    XYZ PlaneNormal()
    {
        var pts = Points();
        if (pts.Count < 2) return null;
        var n = Newell(pts);
        if (n.GetLength() < 1e-12)
        {
            // no area (e.g. one line): planar only if the single curve carries its own plane
            if (curves.Count == 1 && curves[0] is Arc a) n = a.Normal;
            else if (curves.Count == 1 && curves[0] is Ellipse e) n = e.Normal;
            else return null;
        }
        n = n.Normalize();
        var o = pts[0];
        return pts.All(p => Math.Abs((p - o).DotProduct(n)) < 1e-6) ? n : null;
    }
    public bool HasPlane() => PlaneNormal() != null;
    public Plane GetPlane()
    {
        var n = PlaneNormal() ?? throw new InvalidOperationException("The curve loop is not planar.");
        return Plane.CreateByNormalAndOrigin(n, curves[0].GetEndPoint(0));
    }
    public bool IsCounterclockwise(XYZ normal) => Newell(Points()).DotProduct(normal) > 0;
    public void Transform(Transform transform)
    {
        for (int i = 0; i < curves.Count; i++) curves[i] = curves[i].CreateTransformed(transform);
    }
    public static CurveLoop CreateViaTransform(CurveLoop loop, Transform transform)
    {
        var r = new CurveLoop();
        r.curves.AddRange(loop.curves.Select(c => c.CreateTransformed(transform)));
        return r;
    }
    public static CurveLoop CreateViaThicken(Curve pathCurve, double thickness, XYZ normal)
    {
        if (thickness <= 0) throw new ArgumentException("The thickness must be positive.");
        var a = pathCurve.CreateOffset(thickness / 2, normal);
        var b = pathCurve.CreateOffset(-thickness / 2, normal).CreateReversed();
        return Create(new List<Curve> { a, Line.CreateBound(a.GetEndPoint(1), b.GetEndPoint(0)), b, Line.CreateBound(b.GetEndPoint(1), a.GetEndPoint(0)) });
    }
    public static CurveLoop CreateViaOffset(CurveLoop original, double offsetDist, XYZ normal)
    {
        bool closed = !original.IsOpen();
        var src = original.curves;
        var off = src.Select(c => c.CreateOffset(offsetDist, normal)).ToList();
        int n = off.Count;
        var starts = off.Select(c => c.GetEndPoint(0)).ToList();
        var ends = off.Select(c => c.GetEndPoint(1)).ToList();
        for (int i = 0; i < n; i++)
        {
            if (!closed && i == n - 1) break;
            int j = (i + 1) % n;
            var corner = Corner(off[i], off[j], (ends[i] + starts[j]) / 2);
            ends[i] = corner; starts[j] = corner;
        }
        var result = new CurveLoop();
        for (int i = 0; i < n; i++)
        {
            Curve c;
            if (off[i] is Line l)
            {
                c = Line.CreateBound(starts[i], ends[i]);
                if (((Line)c).Direction.DotProduct(l.Direction) < 0) throw new InvalidOperationException("The offset collapses a curve of the loop.");
            }
            else if (off[i] is Arc a)
            {
                double t0 = a.Angle(starts[i]), t1 = a.Angle(ends[i]);
                if (t1 <= t0) t1 += 2 * Math.PI;
                c = Arc.Create(starts[i], ends[i], a.Evaluate((t0 + t1) / 2, false));
            }
            else c = off[i];
            result.curves.Add(c);
        }
        return result;
    }
    // meeting point of two consecutive offset curves (carriers extended), nearest to the hint
    static XYZ Corner(Curve a, Curve b, XYZ hint)
    {
        Curve ua = a.Clone(), ub = b.Clone();
        ua.MakeUnbound(); ub.MakeUnbound();
        var pts = ua.Candidates(ub).Where(p => ua.Contains(p) && ub.Contains(p)).ToList();
        return pts.Count == 0 ? hint : pts.OrderBy(p => p.DistanceTo(hint)).First();
    }
    public CurveLoopIterator GetCurveLoopIterator() => new CurveLoopIterator(curves);
    public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => curves.GetEnumerator();
    /// <summary>
    /// Dispose does nothing in this stub, whereas in Revit it releases the object's unmanaged
    /// resources and leaves it invalid.
    /// </summary>
    public void Dispose() { }
}

public partial class CurveLoopIterator : IEnumerator<Curve>
{
    readonly List<Curve> curves;
    int index = -1;
    internal CurveLoopIterator(List<Curve> curves) { this.curves = curves; }
    public Curve Current => curves[index];
    object IEnumerator.Current => Current;
    public bool MoveNext() => ++index < curves.Count;
    public void Reset() => index = -1;
    public void Dispose() { }
}

public partial class CurveArray : IEnumerable
{
    readonly List<Curve> items = new List<Curve>();
    public CurveArray() { }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public Curve get_Item(int index) => items[index];
    public void Append(Curve curve) => items.Add(curve);
    public IEnumerator GetEnumerator() => items.GetEnumerator();
}

public partial class CurveArrArray : IEnumerable
{
    readonly List<CurveArray> items = new List<CurveArray>();
    public CurveArrArray() { }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public CurveArray get_Item(int index) => items[index];
    public void Append(CurveArray array) => items.Add(array);
    public IEnumerator GetEnumerator() => items.GetEnumerator();
}
