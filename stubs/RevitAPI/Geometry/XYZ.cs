// Stand-in for the Revit 2022 host API: XYZ and UV value types. Written for this project; not the host's code.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB;

public partial class XYZ
{
    internal const double Eps = 1e-9;
    public XYZ() { }
    public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
    public double X { get; }
    public double Y { get; }
    public double Z { get; }
    public double this[int idx] => idx switch { 0 => X, 1 => Y, 2 => Z, _ => throw new ArgumentOutOfRangeException(nameof(idx)) };
    public static XYZ Zero => new XYZ(0, 0, 0);
    public static XYZ BasisX => new XYZ(1, 0, 0);
    public static XYZ BasisY => new XYZ(0, 1, 0);
    public static XYZ BasisZ => new XYZ(0, 0, 1);
    public bool IsValidObject => true;
    public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
    public bool IsZeroLength() => GetLength() < Eps;
    public XYZ Normalize() { var l = GetLength(); return l < 1e-15 ? new XYZ(X, Y, Z) : new XYZ(X / l, Y / l, Z / l); }
    public double DotProduct(XYZ v) => X * v.X + Y * v.Y + Z * v.Z;
    public XYZ CrossProduct(XYZ v) => new XYZ(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
    public double TripleProduct(XYZ b, XYZ c) => DotProduct(b.CrossProduct(c));
    public double DistanceTo(XYZ p) => (this - p).GetLength();
    public bool IsAlmostEqualTo(XYZ p) => IsAlmostEqualTo(p, Eps);
    public bool IsAlmostEqualTo(XYZ p, double tolerance) => Math.Abs(X - p.X) <= tolerance && Math.Abs(Y - p.Y) <= tolerance && Math.Abs(Z - p.Z) <= tolerance;
    public XYZ Add(XYZ v) => this + v;
    public XYZ Negate() => -this;
    public XYZ Multiply(double d) => this * d;
    public double AngleTo(XYZ v)
    {
        var d = GetLength() * v.GetLength();
        return d < 1e-15 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(v) / d)));
    }
    public double AngleOnPlaneTo(XYZ right, XYZ normal)
    {
        var n = normal.Normalize();
        var a = this - n * DotProduct(n);
        var b = right - n * right.DotProduct(n);
        var ang = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
        return ang < 0 ? ang + 2 * Math.PI : ang;
    }
    public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
    public static XYZ operator *(XYZ a, double d) => new XYZ(a.X * d, a.Y * d, a.Z * d);
    public static XYZ operator *(double d, XYZ a) => a * d;
    public static XYZ operator /(XYZ a, double d) => new XYZ(a.X / d, a.Y / d, a.Z / d);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", X, Y, Z);
}

public partial class UV
{
    public UV() { }
    public UV(double u, double v) { U = u; V = v; }
    public double U { get; }
    public double V { get; }
    public double GetLength() => Math.Sqrt(U * U + V * V);
    public double DistanceTo(UV p) => (this - p).GetLength();
    public bool IsAlmostEqualTo(UV p) => IsAlmostEqualTo(p, XYZ.Eps);
    public bool IsAlmostEqualTo(UV p, double tolerance) => Math.Abs(U - p.U) <= tolerance && Math.Abs(V - p.V) <= tolerance;
    public double CrossProduct(UV p) => U * p.V - V * p.U;
    public static UV operator +(UV a, UV b) => new UV(a.U + b.U, a.V + b.V);
    public static UV operator -(UV a, UV b) => new UV(a.U - b.U, a.V - b.V);
    public static UV operator -(UV a) => new UV(-a.U, -a.V);
    public static UV operator *(UV a, double d) => new UV(a.U * d, a.V * d);
    public static UV operator *(double d, UV a) => a * d;
    public static UV operator /(UV a, double d) => new UV(a.U / d, a.V / d);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9})", U, V);
}
