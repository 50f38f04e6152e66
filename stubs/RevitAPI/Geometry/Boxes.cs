// Stand-in for the Revit 2022 host API: Outline, BoundingBoxXYZ, BoundingBoxUV. Written for this project; not the host's code.
using System;

namespace Autodesk.Revit.DB;

public partial class Outline
{
    public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
    public XYZ MinimumPoint { get; set; }
    public XYZ MaximumPoint { get; set; }
    public bool Contains(XYZ point, double tolerance)
    {
        for (int i = 0; i < 3; i++)
            if (point[i] < MinimumPoint[i] - tolerance || point[i] > MaximumPoint[i] + tolerance) return false;
        return true;
    }
    public bool ContainsOtherOutline(Outline other, double tolerance) => Contains(other.MinimumPoint, tolerance) && Contains(other.MaximumPoint, tolerance);
    public bool Intersects(Outline other, double tolerance)
    {
        for (int i = 0; i < 3; i++)
            if (other.MaximumPoint[i] < MinimumPoint[i] - tolerance || other.MinimumPoint[i] > MaximumPoint[i] + tolerance) return false;
        return true;
    }
}

public partial class BoundingBoxXYZ
{
    public XYZ Min { get; set; } = XYZ.Zero;
    public XYZ Max { get; set; } = XYZ.Zero;
    public Transform Transform { get; set; } = Transform.Identity;
    public bool Enabled { get; set; } = true;
}

public partial class BoundingBoxUV
{
    public BoundingBoxUV() : this(0, 0, 0, 0) { }
    public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }
    public UV Min { get; set; }
    public UV Max { get; set; }
}
