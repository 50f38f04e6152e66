/*
 * Gives the plane or axis set a curve loop is judged against: the XY plane, the Z axis, or any
 * axis.
 */
namespace Quavevia.Revit.DB
{
    public enum CurveLoopOrientation
    {
        /// <summary>
        /// XY 평면
        /// </summary>
        XY,
        /// <summary>
        /// Z축 평면
        /// </summary>
        Z,
        /// <summary>
        /// 모든 축
        /// </summary>
        Var,
    }
}
