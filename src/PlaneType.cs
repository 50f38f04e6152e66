/*
 * Names the three coordinate planes, and whether scaling centres on the centroid or the bounding
 * box.
 */
namespace Quavevia.Revit.DB
{
    public enum PlaneType
    {
        XY,
        XZ,
        YZ,
    }
    public enum ScaleType
    {
        Centroid,
        BoundingBox
    }
}
