/*
 * Lists leader offset directions: left or right sides, the four corners, or None.
 */
namespace Quavevia.Revit.DB
{
    public enum LeaderTypeOffset
    {
        Left,
        Right,
        LeftTop,
        RightTop,
        LeftBottom,
        RightBottom,
        None,
    }
}
