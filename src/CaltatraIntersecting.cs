/*
 * Intersection tests between solids, faces and lines.
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB;

/// <summary>
/// All three tests answer false instead of throwing in the cases they guard.
/// </summary>
public static class CaltatraIntersecting
{
    public static bool IsIntersecting(this Solid solid1, Solid solid2)
    {
        try
        {
            // Touching solids give a zero-volume result and so count as not intersecting. Any
            // exception from the boolean operation also gives false.
            var common = BooleanOperationsUtils.ExecuteBooleanOperation(solid1, solid2, BooleanOperationsType.Intersect);
            return common != null && common.Volume > 0;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Only SetComparisonResult.Overlap counts; every other result gives false.
    /// </summary>
    public static bool IsIntersecting(this Face face, Line line) => face.Intersect(line) == SetComparisonResult.Overlap;

    /// <summary>
    /// A null solid gives false. Otherwise at least one curve segment must lie inside the solid.
    /// </summary>
    public static bool IsIntersecting(this Solid solid, Curve curve) =>
        solid != null && solid.IntersectWithCurve(curve, new SolidCurveIntersectionOptions()).SegmentCount > 0;
}
