// Stand-in for the Revit 2022 host API: Transform, Surface, Plane, Frame, CylindricalSurface. Written for this project; not the host's code.
using System;

namespace Autodesk.Revit.DB;

public partial class Transform
{
    public Transform(Transform source) { Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ; }
    internal Transform(XYZ o, XYZ x, XYZ y, XYZ z) { Origin = o; BasisX = x; BasisY = y; BasisZ = z; }
    public XYZ Origin { get; set; }
    public XYZ BasisX { get; set; }
    public XYZ BasisY { get; set; }
    public XYZ BasisZ { get; set; }
    public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
    public bool IsIdentity => Origin.IsZeroLength() && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
    /// <summary>
    /// Determinant and HasReflection are internal in this stub, while in Revit they are public
    /// read-only properties of Transform.
    /// </summary>
    internal double Determinant => BasisX.TripleProduct(BasisY, BasisZ);
    internal bool HasReflection => Determinant < 0;
    public static Transform CreateTranslation(XYZ v) => new Transform(v, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
    public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);
    public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
    {
        var k = axis.Normalize();
        double c = Math.Cos(angle), s = Math.Sin(angle);
        XYZ Rot(XYZ v) => v * c + k.CrossProduct(v) * s + k * (k.DotProduct(v) * (1 - c));
        var t = new Transform(XYZ.Zero, Rot(XYZ.BasisX), Rot(XYZ.BasisY), Rot(XYZ.BasisZ));
        t.Origin = origin - t.OfVector(origin);
        return t;
    }
    public static Transform CreateReflection(Plane plane)
    {
        var n = plane.Normal.Normalize();
        XYZ Ref(XYZ v) => v - n * (2 * v.DotProduct(n));
        var t = new Transform(XYZ.Zero, Ref(XYZ.BasisX), Ref(XYZ.BasisY), Ref(XYZ.BasisZ));
        t.Origin = n * (2 * plane.Origin.DotProduct(n));
        return t;
    }
    public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
    public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
    public Transform Multiply(Transform right) => new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));
    public Transform ScaleBasis(double scale) => new Transform(Origin, BasisX * scale, BasisY * scale, BasisZ * scale);
    public Transform Inverse
    {
        get
        {
            double det = Determinant;
            if (Math.Abs(det) < 1e-15) throw new InvalidOperationException("The transformation is not invertible.");
            // rows of the inverse are the cross products of the columns divided by the determinant
            var r0 = BasisY.CrossProduct(BasisZ) / det;
            var r1 = BasisZ.CrossProduct(BasisX) / det;
            var r2 = BasisX.CrossProduct(BasisY) / det;
            var t = new Transform(XYZ.Zero, new XYZ(r0.X, r1.X, r2.X), new XYZ(r0.Y, r1.Y, r2.Y), new XYZ(r0.Z, r1.Z, r2.Z));
            t.Origin = -t.OfVector(Origin);
            return t;
        }
    }
}

public partial class Surface : IDisposable
{
    /// <summary>
    /// Dispose does nothing in this stub, whereas in Revit it releases the native object behind the
    /// surface.
    /// </summary>
    public void Dispose() { }
    internal virtual Surface Transformed(Transform t) => this;
}

public partial class Plane : Surface
{
    internal Plane(XYZ origin, XYZ xVec, XYZ yVec) { Origin = origin; XVec = xVec.Normalize(); YVec = yVec.Normalize(); Normal = XVec.CrossProduct(YVec).Normalize(); }
    public XYZ Origin { get; }
    public XYZ Normal { get; }
    public XYZ XVec { get; }
    public XYZ YVec { get; }
    internal static XYZ ArbitraryXVec(XYZ n)
    {
        n = n.Normalize();
        var a = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? XYZ.BasisY.CrossProduct(n) : XYZ.BasisZ.CrossProduct(n);
        return a.Normalize();
    }
    public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
    {
        if (normal.IsZeroLength()) throw new ArgumentException("normal has zero length.");
        var n = normal.Normalize();
        var x = ArbitraryXVec(n);
        return new Plane(origin, x, n.CrossProduct(x));
    }
    public void Project(XYZ point, out UV uv, out double distance)
    {
        var d = point - Origin;
        uv = new UV(d.DotProduct(XVec), d.DotProduct(YVec));
        distance = Math.Abs(d.DotProduct(Normal));
    }
    internal XYZ ProjectPoint(XYZ p) => p - Normal * (p - Origin).DotProduct(Normal);
    internal override Surface Transformed(Transform t) => new Plane(t.OfPoint(Origin), t.OfVector(XVec), t.OfVector(YVec));
}

public partial class Frame
{
    public Frame() : this(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ) { }
    public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ) { Origin = origin; BasisX = basisX; BasisY = basisY; BasisZ = basisZ; }
    public XYZ Origin { get; set; }
    public XYZ BasisX { get; set; }
    public XYZ BasisY { get; set; }
    public XYZ BasisZ { get; set; }
}

public partial class CylindricalSurface : Surface
{
    public XYZ Origin { get; private set; }
    public XYZ Axis { get; private set; }
    public double Radius { get; private set; }
    internal Frame Frame { get; private set; }
    public static CylindricalSurface Create(Frame frameOfReference, double radius) =>
        new CylindricalSurface { Frame = frameOfReference, Origin = frameOfReference.Origin, Axis = frameOfReference.BasisZ.Normalize(), Radius = radius };
    internal override Surface Transformed(Transform t) => Create(new Frame(t.OfPoint(Frame.Origin), t.OfVector(Frame.BasisX), t.OfVector(Frame.BasisY), t.OfVector(Frame.BasisZ)), Radius);
}
