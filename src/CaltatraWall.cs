using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public static class CaltatraWall
    {
        /// <summary>
        /// Get Curtain Panels.
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static List<Element> CurtainPanels(this Wall wall)
        {
            CurtainGrid grid = wall.CurtainGrid;
            var el = new List<Element>();
            if (grid != null)
            {
                if (grid.GetPanelIds().Count > 0)
                    el = grid.GetPanelIds().ToList().ToElements(wall.Document).ToList();

                if (grid.GetUnlockedPanelIds().Count > 0)
                    el.AddRange(grid.GetUnlockedPanelIds().Except(grid.GetPanelIds()).ToList().ToElements(wall.Document));

                return el;
            }
            else
                return new List<Element>();
        }
        /// <summary>
        /// Get Curtain Mullions.
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static List<Element> CurtainMullions(this Wall wall)
        {
            CurtainGrid grid = wall.CurtainGrid;
            var el = new List<Element>();
            if (grid != null)
            {
                if (grid.GetMullionIds().Count > 0)
                    el = grid.GetMullionIds().ToList().ToElements(wall.Document).ToList();

                if (grid.GetUnlockedMullionIds().Count > 0)
                    el.AddRange(grid.GetUnlockedMullionIds().Except(grid.GetMullionIds()).ToList().ToElements(wall.Document));

                return el;
            }
            else
                return new List<Element>();
        }
        /// <summary>
        /// Get Curtain Panels.
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static List<Element> CurtainPanels(this CurtainGrid grid, Document doc)
        {
            var el = new List<Element>();
            if (grid != null)
            {
                if (grid.GetPanelIds().Count > 0)
                    el = grid.GetPanelIds().ToList().ToElements(doc).ToList();

                if (grid.GetUnlockedPanelIds().Count > 0)
                    el.AddRange(grid.GetUnlockedPanelIds().Except(grid.GetPanelIds()).ToList().ToElements(doc));

                return el;
            }
            else
                return new List<Element>();
        }
        /// <summary>
        /// Get Curtain Mullions.
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static List<Element> CurtainMullions(this CurtainGrid grid, Document doc)
        {
            var el = new List<Element>();
            if (grid != null)
            {
                if (grid.GetMullionIds().Count > 0)
                    el = grid.GetMullionIds().ToList().ToElements(doc).ToList();

                if (grid.GetUnlockedMullionIds().Count > 0)
                    el.AddRange(grid.GetUnlockedMullionIds().Except(grid.GetMullionIds()).ToList().ToElements(doc));

                return el;
            }
            else
                return new List<Element>();
        }

        /// <summary>
        /// Determine whether the wall is embedded.
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static bool IsEmbedded(this Wall wall)
        {
            return (wall.get_Parameter(BuiltInParameter.WALL_IS_STACK_EMBEDDED).GetAsValueString("") == "") ? false : true;
        }
        /// <summary>
        /// Get the Length of wall.
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static double Length(this Wall wall)
        {
            return wall.BaseCurve().Length;

        }
        /// <summary>
        /// Determine whether the wall is Curtain.
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static bool IsCurtain(this Wall wall)
        {
            if (wall.WallType.Kind == WallKind.Curtain)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Determine whether the wall is Basic.
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static bool IsBasic(this Wall wall)
        {
            if (wall.WallType.Kind == WallKind.Basic)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Determine whether the wall is Stacked.
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static bool IsStacked(this Wall wall)
        {
            if (wall.WallType.Kind == WallKind.Stacked)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Determine whether the wall is Arc.
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static bool IsArc(this Wall wall)
        {
            if (((LocationCurve)wall.Location).Curve is Arc)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Get the Arc Center of the wall.
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static XYZ ArcCenter(this Wall wall, RevitLinkInstance rlink)
        {
            var curve = wall.BaseCurve(rlink);
            if (curve is Arc)
            {
                return (curve as Arc).Center;
            }

            return wall.BaseCurve(rlink).MidPoint();
        }
    }
}
