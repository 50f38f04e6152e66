// Stand-in for the Revit 2022 host API: Curve, Line, Arc, Ellipse, IntersectionResult(Array), SetComparisonResult. Written for this project; not the host's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum SetComparisonResult { Disjoint = 2, Overlap = 4, Subset = 8, Superset = 16, Equal = 64, LeftEmpty = 1, RightEmpty = 32, BothEmpty = 128 }

public abstract partial class Curve : GeometryObject
{
    internal const double ShortTol = 0.00256026455729167;
    internal const double Tol = 1e-6;
    internal double P0, P1;
    internal bool Bound = true;
    internal abstract XYZ At(double t);
    internal abstract XYZ D1(double t);
    internal abstract XYZ D2(double t);
    internal abstract Curve Copy();
    internal abstract Curve Transformed(Transform t);
    internal abstract double Closest(XYZ p);
    internal virtual double Span(double a, double b) => Simpson(a, b);
    internal double Simpson(double a, double b)
    {
        const int n = 200; double h = (b - a) / n, s = 0;
        for (int i = 0; i <= n; i++) s += (i == 0 || i == n ? 1 : i % 2 == 1 ? 4 : 2) * D1(a + i * h).GetLength();
        return s * h / 3;
    }
    public bool IsBound => Bound;
    public double Length => Bound ? Span(P0, P1) : double.PositiveInfinity;
    public Reference Reference => OwnerId == null ? null : new Reference(this, ReferenceKind.Linear);
    public Reference GetEndPointReference(int index) => OwnerId == null ? null : new Reference(this, ReferenceKind.Linear) { EndIndex = index, GlobalPoint = GetEndPoint(index) };
    public double GetEndParameter(int index) { CheckBound(); return index == 0 ? P0 : P1; }
    public XYZ GetEndPoint(int index)
    {
        CheckBound();
        if (index != 0 && index != 1) throw new ArgumentOutOfRangeException(nameof(index));
        return At(index == 0 ? P0 : P1);
    }
    void CheckBound() { if (!Bound) throw new InvalidOperationException("The curve is unbound."); }
    double Raw(double p, bool normalized) => normalized ? P0 + p * (P1 - P0) : p;
    public XYZ Evaluate(double parameter, bool normalized) => At(Raw(parameter, normalized));
    public Transform ComputeDerivatives(double parameter, bool normalized)
    {
        var t = Raw(parameter, normalized);
        XYZ d1 = D1(t), d2 = D2(t);
        return new Transform(At(t), d1, d2, d1.CrossProduct(d2));
    }
    public virtual IList<XYZ> Tessellate()
    {
        int n = 48;
        // The base stub always tessellates into a fixed 48 segments, whatever the curvature; Revit
        // picks its own number of points so that the polyline stays within its tolerance of the
        // curve.
        return Enumerable.Range(0, n + 1).Select(i => At(P0 + (P1 - P0) * i / n)).ToList();
    }
    public IntersectionResult Project(XYZ point)
    {
        var t = Closest(point);
        var p = At(t);
        return new IntersectionResult { XYZPoint = p, Parameter = t, Distance = p.DistanceTo(point) };
    }
    public double Distance(XYZ point) => Project(point).Distance;
    public Curve Clone() => Copy();
    public Curve CreateTransformed(Transform transform) => Transformed(transform);
    public Curve CreateReversed()
    {
        CheckBound();
        return Reversed();
    }
    internal abstract Curve Reversed();
    public Curve CreateOffset(double offsetDist, XYZ referenceVector) => Offset(offsetDist, referenceVector);
    internal abstract Curve Offset(double d, XYZ normal);
    public void MakeBound(double startParameter, double endParameter)
    {
        if (endParameter - startParameter < 1e-12) throw new ArgumentException("The end parameter must be greater than the start parameter.");
        P0 = startParameter; P1 = endParameter; Bound = true;
    }
    public void MakeUnbound() { Bound = false; SetUnboundRange(); }
    internal abstract void SetUnboundRange();
    internal bool Contains(XYZ p) => Project(p).Distance <= Tol;

    public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);
    public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
    {
        resultArray = new IntersectionResultArray();
        if (SameCarrier(curve))
        {
            bool aIn = !Bound || (Ends().All(curve.Contains) && curve.Contains(At((P0 + P1) / 2)));
            bool bIn = !curve.Bound || (curve.Ends().All(Contains) && Contains(curve.At((curve.P0 + curve.P1) / 2)));
            if (!Bound && !curve.Bound) return SetComparisonResult.Equal;
            if (aIn && bIn) return SetComparisonResult.Equal;
            if (aIn && Bound) return SetComparisonResult.Subset;
            if (bIn && curve.Bound) return SetComparisonResult.Superset;
            var shared = Ends().Where(curve.Contains).Concat(curve.Ends().Where(Contains)).ToList();
            if (shared.Count == 0) return SetComparisonResult.Disjoint;
            foreach (var p in Distinct(shared)) resultArray.Append(Result(curve, p));
            return SetComparisonResult.Overlap;
        }
        var pts = Distinct(Candidates(curve).Where(p => Contains(p) && curve.Contains(p)).ToList());
        foreach (var p in pts) resultArray.Append(Result(curve, p));
        return pts.Count == 0 ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
    }
    IntersectionResult Result(Curve other, XYZ p)
    {
        double t = Closest(p), s = other.Closest(p);
        return new IntersectionResult { XYZPoint = p, Parameter = t, UVPoint = new UV(t, s) };
    }
    IEnumerable<XYZ> Ends() => Bound ? new[] { At(P0), At(P1) } : new XYZ[0];
    static List<XYZ> Distinct(List<XYZ> pts)
    {
        var r = new List<XYZ>();
        foreach (var p in pts) if (!r.Any(q => q.IsAlmostEqualTo(p, Tol))) r.Add(p);
        return r;
    }
    internal virtual bool SameCarrier(Curve other) => false;
    // candidate intersection points; each is later checked to lie on both curves
    internal virtual IEnumerable<XYZ> Candidates(Curve other)
    {
        if (other is Line || other is Arc) return other.Candidates(this);
        return CurveMath.PolylineCrossings(Tessellate(), other.Tessellate());
    }
}

public partial class Line : Curve
{
    internal Line(XYZ origin, XYZ dir, double p0, double p1, bool bound) { Origin = origin; Direction = dir; P0 = p0; P1 = p1; Bound = bound; }
    public XYZ Origin { get; private set; }
    public XYZ Direction { get; private set; }
    public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
    {
        var len = endpoint1.DistanceTo(endpoint2);
        if (len < ShortTol) throw new ArgumentException("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
        return new Line(endpoint1, (endpoint2 - endpoint1) / len, 0, len, true);
    }
    /// <summary>
    /// This is internal in the stub, whereas Revit exposes Line.CreateUnbound publicly.
    /// </summary>
    internal static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, direction.Normalize(), double.NegativeInfinity, double.PositiveInfinity, false);
    internal override XYZ At(double t) => Origin + Direction * t;
    internal override XYZ D1(double t) => Direction;
    internal override XYZ D2(double t) => XYZ.Zero;
    internal override double Span(double a, double b) => b - a;
    internal override Curve Copy() => new Line(Origin, Direction, P0, P1, Bound) { OwnerId = OwnerId, RefIndex = RefIndex };
    internal override Curve Transformed(Transform t)
    {
        if (!Bound) return new Line(t.OfPoint(Origin), t.OfVector(Direction).Normalize(), P0, P1, false);
        return CreateBound(t.OfPoint(GetEndPoint(0)), t.OfPoint(GetEndPoint(1)));
    }
    internal override Curve Reversed() => new Line(GetEndPoint(1), -Direction, 0, P1 - P0, true);
    internal override Curve Offset(double d, XYZ normal)
    {
        var shift = Direction.CrossProduct(normal).Normalize() * d;
        return new Line(Origin + shift, Direction, P0, P1, Bound);
    }
    internal override double Closest(XYZ p)
    {
        var t = (p - Origin).DotProduct(Direction);
        return Bound ? Math.Max(P0, Math.Min(P1, t)) : t;
    }
    public override IList<XYZ> Tessellate() => new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };
    internal override void SetUnboundRange() { P0 = double.NegativeInfinity; P1 = double.PositiveInfinity; }
    internal override bool SameCarrier(Curve other) =>
        other is Line l && Direction.CrossProduct(l.Direction).GetLength() < 1e-9 && (l.Origin - Origin).CrossProduct(Direction).GetLength() < Tol;
    internal override IEnumerable<XYZ> Candidates(Curve other)
    {
        if (other is Line l)
        {
            var c = Direction.CrossProduct(l.Direction);
            var cc = c.DotProduct(c);
            if (cc < 1e-18) yield break;
            var w = l.Origin - Origin;
            yield return At(w.CrossProduct(l.Direction).DotProduct(c) / cc);
        }
        else if (other is Arc a)
        {
            foreach (var p in a.LineCandidates(this)) yield return p;
        }
        else foreach (var p in CurveMath.PolylineCrossings(Tessellate(), other.Tessellate())) yield return p;
    }
}

public partial class Arc : Curve
{
    internal Arc(XYZ center, double radius, XYZ xAxis, XYZ yAxis, double a0, double a1, bool bound)
    { Center = center; Radius = radius; XDirection = xAxis; YDirection = yAxis; P0 = a0; P1 = a1; Bound = bound; }
    public XYZ Center { get; private set; }
    public double Radius { get; private set; }
    public XYZ XDirection { get; private set; }
    public XYZ YDirection { get; private set; }
    public XYZ Normal => XDirection.CrossProduct(YDirection).Normalize();
    public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
    {
        var n = (pointOnArc - end0).CrossProduct(end1 - pointOnArc);
        if (n.GetLength() < 1e-12 || end0.DistanceTo(end1) < ShortTol) throw new ArgumentException("The points are collinear or coincident: the arc cannot be created.");
        n = n.Normalize();
        // circumcentre of the three points
        XYZ a = end0 - pointOnArc, b = end1 - pointOnArc;
        var axb = a.CrossProduct(b);
        var c = pointOnArc + (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(axb) / (2 * axb.DotProduct(axb));
        var r = c.DistanceTo(end0);
        var x = (end0 - c).Normalize();
        var y = n.CrossProduct(x);
        var e = end1 - c;
        var ang = Math.Atan2(e.DotProduct(y), e.DotProduct(x));
        if (ang <= 0) ang += 2 * Math.PI;
        return new Arc(c, r, x, y, 0, ang, true);
    }
    internal override XYZ At(double t) => Center + (XDirection * Math.Cos(t) + YDirection * Math.Sin(t)) * Radius;
    internal override XYZ D1(double t) => (XDirection * -Math.Sin(t) + YDirection * Math.Cos(t)) * Radius;
    internal override XYZ D2(double t) => (XDirection * -Math.Cos(t) - YDirection * Math.Sin(t)) * Radius;
    internal override double Span(double a, double b) => (b - a) * Radius;
    internal override Curve Copy() => new Arc(Center, Radius, XDirection, YDirection, P0, P1, Bound) { OwnerId = OwnerId, RefIndex = RefIndex };
    internal override Curve Transformed(Transform t)
    {
        var x = t.OfVector(XDirection);
        return new Arc(t.OfPoint(Center), Radius * x.GetLength(), x.Normalize(), t.OfVector(YDirection).Normalize(), P0, P1, Bound);
    }
    internal override Curve Reversed() => new Arc(Center, Radius, XDirection, -YDirection, -P1, -P0, true);
    internal override Curve Offset(double d, XYZ normal)
    {
        // positive offsets go along tangent x normal, i.e. outward for a counterclockwise arc about the normal
        var r = Radius + (Normal.DotProduct(normal) >= 0 ? d : -d);
        if (r <= 0) throw new InvalidOperationException("The offset curve would have a non-positive radius.");
        return new Arc(Center, r, XDirection, YDirection, P0, P1, Bound);
    }
    internal double Angle(XYZ p)
    {
        var v = p - Center;
        var a = Math.Atan2(v.DotProduct(YDirection), v.DotProduct(XDirection));
        if (!Bound) return a;
        var t = P0 + ((a - P0) % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
        return t;
    }
    internal override double Closest(XYZ p)
    {
        var t = Angle(p);
        if (!Bound || t <= P1 + 1e-12) return t;
        return At(P0).DistanceTo(p) <= At(P1).DistanceTo(p) ? P0 : P1;
    }
    public override IList<XYZ> Tessellate()
    {
        double a0 = Bound ? P0 : 0, a1 = Bound ? P1 : 2 * Math.PI;
        // Arc tessellation here uses a fixed angular step of pi/36 and at least two segments;
        // Revit chooses its points by tolerance rather than by a fixed step.
        int n = Math.Max(2, (int)Math.Ceiling((a1 - a0) / (Math.PI / 36)));
        return Enumerable.Range(0, n + 1).Select(i => At(a0 + (a1 - a0) * i / n)).ToList();
    }
    internal override void SetUnboundRange() { P0 = 0; P1 = 2 * Math.PI; }
    internal override bool SameCarrier(Curve other) =>
        other is Arc a && a.Center.IsAlmostEqualTo(Center, Tol) && Math.Abs(a.Radius - Radius) < Tol && Normal.CrossProduct(a.Normal).GetLength() < 1e-9;
    internal IEnumerable<XYZ> LineCandidates(Line l)
    {
        var n = Normal;
        var dn = l.Direction.DotProduct(n);
        var h = (l.Origin - Center).DotProduct(n);
        if (Math.Abs(dn) > 1e-9) { yield return l.Origin - l.Direction * (h / dn); yield break; }
        if (Math.Abs(h) > Tol) yield break;
        // line in the arc's plane: |o + t d - c|^2 = r^2
        var w = l.Origin - Center;
        double b = w.DotProduct(l.Direction), c = w.DotProduct(w) - Radius * Radius, disc = b * b - c;
        if (disc < -Tol) yield break;
        var s = Math.Sqrt(Math.Max(0, disc));
        yield return l.Origin + l.Direction * (-b - s);
        yield return l.Origin + l.Direction * (-b + s);
    }
    internal override IEnumerable<XYZ> Candidates(Curve other)
    {
        if (other is Line l) return LineCandidates(l);
        if (other is Arc a) return ArcCandidates(a);
        return CurveMath.PolylineCrossings(Tessellate(), other.Tessellate());
    }
    IEnumerable<XYZ> ArcCandidates(Arc a)
    {
        XYZ n1 = Normal, n2 = a.Normal;
        var dir = n1.CrossProduct(n2);
        if (dir.GetLength() < 1e-9)
        {
            if (Math.Abs((a.Center - Center).DotProduct(n1)) > Tol) yield break;
            // coplanar circles
            var d = Center.DistanceTo(a.Center);
            if (d < 1e-12 || d > Radius + a.Radius + Tol || d < Math.Abs(Radius - a.Radius) - Tol) yield break;
            var ex = (a.Center - Center) / d;
            var ey = n1.CrossProduct(ex);
            var x = (d * d + Radius * Radius - a.Radius * a.Radius) / (2 * d);
            var y = Math.Sqrt(Math.Max(0, Radius * Radius - x * x));
            yield return Center + ex * x + ey * y;
            yield return Center + ex * x - ey * y;
            yield break;
        }
        // line where the two planes meet, then the points of this circle on that line
        dir = dir.Normalize();
        double d1 = n1.DotProduct(Center), d2 = n2.DotProduct(a.Center);
        var p = (n2.CrossProduct(dir) * d1 + dir.CrossProduct(n1) * d2) / n1.CrossProduct(n2).DotProduct(dir);
        foreach (var q in LineCandidates(Line.CreateUnbound(p, dir))) yield return q;
    }
}

public partial class Ellipse : Curve
{
    internal Ellipse(XYZ center, double rx, double ry, XYZ x, XYZ y, double a0, double a1, bool bound)
    { Center = center; RadiusX = rx; RadiusY = ry; XDirection = x; YDirection = y; P0 = a0; P1 = a1; Bound = bound; }
    public XYZ Center { get; private set; }
    public double RadiusX { get; private set; }
    public double RadiusY { get; private set; }
    public XYZ XDirection { get; private set; }
    public XYZ YDirection { get; private set; }
    public XYZ Normal => XDirection.CrossProduct(YDirection).Normalize();
    internal override XYZ At(double t) => Center + XDirection * (RadiusX * Math.Cos(t)) + YDirection * (RadiusY * Math.Sin(t));
    internal override XYZ D1(double t) => XDirection * (-RadiusX * Math.Sin(t)) + YDirection * (RadiusY * Math.Cos(t));
    internal override XYZ D2(double t) => XDirection * (-RadiusX * Math.Cos(t)) - YDirection * (RadiusY * Math.Sin(t));
    internal override Curve Copy() => new Ellipse(Center, RadiusX, RadiusY, XDirection, YDirection, P0, P1, Bound) { OwnerId = OwnerId, RefIndex = RefIndex };
    internal override Curve Transformed(Transform t)
    {
        XYZ x = t.OfVector(XDirection), y = t.OfVector(YDirection);
        return new Ellipse(t.OfPoint(Center), RadiusX * x.GetLength(), RadiusY * y.GetLength(), x.Normalize(), y.Normalize(), P0, P1, Bound);
    }
    internal override Curve Reversed() => new Ellipse(Center, RadiusX, RadiusY, XDirection, -YDirection, -P1, -P0, true);
    internal override Curve Offset(double d, XYZ normal) => throw new InvalidOperationException("Offset of an ellipse is not supported by this stand-in.");
    internal override double Closest(XYZ p)
    {
        // sampled search refined by bisection on the parameter
        double best = P0, bd = double.MaxValue, a0 = Bound ? P0 : 0, a1 = Bound ? P1 : 2 * Math.PI;
        for (int i = 0; i <= 360; i++) { var t = a0 + (a1 - a0) * i / 360; var d = At(t).DistanceTo(p); if (d < bd) { bd = d; best = t; } }
        double h = (a1 - a0) / 360;
        for (int k = 0; k < 40; k++, h /= 2)
            foreach (var t in new[] { best - h, best + h })
                if (t >= a0 && t <= a1 && At(t).DistanceTo(p) < bd) { bd = At(t).DistanceTo(p); best = t; }
        return best;
    }
    internal override void SetUnboundRange() { P0 = 0; P1 = 2 * Math.PI; }
}

public partial class IntersectionResult
{
    public XYZ XYZPoint { get; internal set; }
    public UV UVPoint { get; internal set; }
    public double Parameter { get; internal set; }
    public double Distance { get; internal set; }
}

public partial class IntersectionResultArray : IEnumerable
{
    readonly List<IntersectionResult> items = new List<IntersectionResult>();
    public IntersectionResultArray() { }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public IntersectionResult get_Item(int index) => items[index];
    public void Append(IntersectionResult item) => items.Add(item);
    public IEnumerator GetEnumerator() => items.GetEnumerator();
}

static class CurveMath
{
    // crossing points of two polylines (segments closer than the tolerance)
    internal static IEnumerable<XYZ> PolylineCrossings(IList<XYZ> a, IList<XYZ> b)
    {
        for (int i = 0; i + 1 < a.Count; i++)
            for (int j = 0; j + 1 < b.Count; j++)
            {
                var p = SegmentClosest(a[i], a[i + 1], b[j], b[j + 1], out var q);
                if (p != null && p.DistanceTo(q) < 1e-4) yield return (p + q) / 2;
            }
    }
    internal static XYZ SegmentClosest(XYZ p1, XYZ p2, XYZ q1, XYZ q2, out XYZ onQ)
    {
        XYZ d1 = p2 - p1, d2 = q2 - q1, r = p1 - q1;
        double a = d1.DotProduct(d1), e = d2.DotProduct(d2), f = d2.DotProduct(r), c = d1.DotProduct(r), b = d1.DotProduct(d2);
        double den = a * e - b * b, s = 0, t;
        if (a < 1e-18 || e < 1e-18) { onQ = q1; return null; }
        if (den > 1e-18) s = Math.Max(0, Math.Min(1, (b * f - c * e) / den));
        t = (b * s + f) / e;
        if (t < 0) { t = 0; s = Math.Max(0, Math.Min(1, -c / a)); }
        else if (t > 1) { t = 1; s = Math.Max(0, Math.Min(1, (b - c) / a)); }
        onQ = q1 + d2 * t;
        return p1 + d1 * s;
    }
}
