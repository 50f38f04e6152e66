using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// McHelper for Grid.
    /// </summary>
    public static class McGrid
    {
        /// <summary>
        /// Fetch Face of Grid
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static Face GetFace(this Grid grid)
        {
            var line = grid.Curve.Clone() as Line;

            if (line == null)
            {
                return CaltatraGrid.GetCurveLoop(grid).ToFace();
            }
            else
            {
                return CaltatraCurveLoop.ToCurveloop(grid.Curve.ToLine(), CurveLoopOrientation.Z, 1000000).ToFace();
            }
        }

        /// <summary>
        /// Fetch Curve
        /// </summary>
        /// <returns></returns>
        public static Curve GetCurve(this Grid grid)
        {
            return grid.Curve.Clone();
        }

        /// <summary>
        /// Fetch CurveLoop
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static CurveLoop ToCurveLoop(this Grid grid)
        {
            var bb = grid.GetExtents();

            XYZ p1 = CaltatraTransform.TransformZ(grid.Curve.GetEndPoint(0), ZType.MoveTo, bb.MinimumPoint.Z);
            var p2 = CaltatraTransform.TransformZ(grid.Curve.GetEndPoint(0), ZType.MoveTo, bb.MaximumPoint.Z);
            XYZ p3 = CaltatraTransform.TransformZ(grid.Curve.GetEndPoint(1), ZType.MoveTo, bb.MaximumPoint.Z);
            var p4 = CaltatraTransform.TransformZ(grid.Curve.GetEndPoint(1), ZType.MoveTo, bb.MinimumPoint.Z);

            return CaltatraXYZ.ToCurveloop(new List<XYZ>() { p1, p2, p3, p4 });
        }
        /// <summary>
        /// Help to fetch Reference
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static Reference GetReference(this Grid grid)
        {
            var o = new Options();
            o.ComputeReferences = true;
            o.IncludeNonVisibleObjects = true;
            o.View = McDocument.ActiveDocument.ActiveView;
            var gos = grid.get_Geometry(o);
            foreach (var list in gos)
            {
                if (list is Line)
                {
                    return (list as Line).Reference;
                }
            }
            return Reference.ParseFromStableRepresentation(grid.Document, grid.UniqueId + ":0:SURFACE");
        }
    }
}
