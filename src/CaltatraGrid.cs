/*
 * Extension methods expose a grid's geometry in three forms: a copy of its curve, a closed
 * four-sided curve loop built from its endpoints and the Z limits of its extents, or a face. The
 * face comes from that extents-based loop when the grid curve is not a Line.
 */
using System.Collections.Generic;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;

namespace Quavevia.Revit.DB
{
    public static class CaltatraGrid
    {
        /// <summary>
        /// 면 데이터로 변환
        /// </summary>
        public static Face GetFace(this Grid grid)
        {
            // The clone is cast with as, so a curve that is not a Line gives null here and takes
            // the extents-based loop.
            var line = grid.Curve.Clone() as Line;
            if (line == null)
            {
                return CaltatraCurveLoop.ToFace(grid.GetCurveLoop());
            }
            return CaltatraCurveLoop.ToFace(CaltatraCurveLoop.ToCurveloop(CaltatraCurve.ToLine(grid.Curve), CurveLoopOrientation.Z, 1e+06));
        }

        /// <summary>
        /// 커브 데이터로 변환
        /// </summary>
        public static Curve GetCurve(this Grid grid)
        {
            var c = grid.Curve.Clone();
            return c;
        }

        /// <summary>
        /// 그리드 선 + 민단화 영역(상하) 커브루프로 변환
        /// </summary>
        public static CurveLoop GetCurveLoop(this Grid grid)
        {
            var box = grid.GetExtents();
            var start = grid.Curve.GetEndPoint(0);
            var end = grid.Curve.GetEndPoint(1);
            // Each endpoint is paired with the extents' minimum and maximum Z. The order
            // start-bottom, start-top, end-top, end-bottom makes consecutive points trace the
            // loop's sides without crossing.
            var pt1 = CaltatraTransform.TransformZ(start, ZType.MoveTo, box.MinimumPoint.Z);
            var pt2 = CaltatraTransform.TransformZ(start, ZType.MoveTo, box.MaximumPoint.Z);
            var pt3 = CaltatraTransform.TransformZ(end, ZType.MoveTo, box.MaximumPoint.Z);
            var pt4 = CaltatraTransform.TransformZ(end, ZType.MoveTo, box.MinimumPoint.Z);

            var crvsList = new List<XYZ> { pt1, pt2, pt3, pt4 };
            return crvsList.ToCurveloop();
        }
    }
}
