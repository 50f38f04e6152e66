/*
 * Extension helpers that give geometry for a Revit Grid: its curve, a curve loop, a face and a
 * reference. GetFace builds a face through a curve loop from the Caltatra helpers. GetReference
 * reads the grid's geometry in the active document's active view.
 */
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

            // The cast to Line gives null for a non-straight grid curve, which then goes through
            // CaltatraGrid.GetCurveLoop. A straight grid instead builds a loop from its line along
            // Z with the size argument 1000000.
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
            // Returns a copy, so changing the result does not move the grid.
            return grid.Curve.Clone();
        }

        /// <summary>
        /// Fetch CurveLoop
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static CurveLoop ToCurveLoop(this Grid grid)
        {
            return CaltatraGrid.GetCurveLoop(grid);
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
            // ComputeReferences must be on for the geometry's Line to carry a usable Reference.
            // Including non-visible objects lets the line be found even when hidden in the active
            // view.
            var gos = grid.get_Geometry(o);
            foreach (var list in gos)
            {
                if (list is Line)
                {
                    return (list as Line).Reference;
                }
            }
            // When the geometry holds no Line, a reference is rebuilt from the grid's UniqueId
            // with a fixed suffix in stable-representation form.
            return Reference.ParseFromStableRepresentation(grid.Document, grid.UniqueId + ":0:SURFACE");
        }
    }
}
