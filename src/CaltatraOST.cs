/*
 * Predicates that classify Revit elements. Most compare the element's category id with one or two
 * built-in categories and return false for a null element or a missing category. The rest test the
 * element's class, a schedule's key flag, a family instance's host type, or whether a wall is
 * stacked or curtain.
 */
using System;
using Autodesk.Revit.DB;
using Quavevia.Revit.DB;

namespace Quavevia.Revit.DB
{
    internal static class CaltatraOST
    {
        public static bool OfClass_StairsRuns(this Element e)
        {
            if (e == null)
                return false;

            if (e.Category == null)
                return false;

            var categoryId = e.Category.Id.IntegerValue;

            if (categoryId.Equals((int)BuiltInCategory.OST_StairsRuns))
                return true;

            return false;
        }

        public static bool OfClass_StairsLandings(this Element e)
        {
            if (e == null)
                return false;

            if (e.Category == null)
                return false;

            var categoryId = e.Category.Id.IntegerValue;

            if (categoryId.Equals((int)BuiltInCategory.OST_StairsLandings))
                return true;

            return false;
        }

        /// <summary>
        /// A plain type test, so null also gives false.
        /// </summary>
        public static bool OfClass_Level(this Element e)
        {
            if (e is Level)
                return true;

            return false;
        }

        public static bool OfClass_CurtainPanel(this Element e)
        {
            if (e == null)
                return false;

            if (e.Category == null)
                return false;

            var categoryId = e.Category.Id.IntegerValue;

            if (categoryId.Equals((int)BuiltInCategory.OST_CurtainWallPanels))
                return true;

            return false;
        }

        public static bool OfClass_Beam(this Element e)
        {
            if (e == null)
                return false;

            if (e.Category == null)
                return false;

            var categoryId = e.Category.Id.IntegerValue;

            if (categoryId.Equals((int)BuiltInCategory.OST_StructuralFraming))
                return true;

            return false;
        }

        /// <summary>
        /// True for any element placed by a curve, whatever its category. It is also true for duct,
        /// pipe, flex duct, flex pipe, cable tray and conduit categories even without one. An
        /// element with no category is still false, even when placed by a curve.
        /// </summary>
        public static bool OfClassExt_Curves(this Element e)
        {
            if (e == null)
                return false;

            if (e.Category == null)
                return false;

            var categoryId = e.Category.Id.IntegerValue;

            if (e.Location is LocationCurve)
            {
                return true;
            }

            if (categoryId.Equals((int)BuiltInCategory.OST_DuctCurves))
            {
                return true;
            }

            if (categoryId.Equals((int)BuiltInCategory.OST_PipeCurves))
            {
                return true;
            }

            if (categoryId.Equals((int)BuiltInCategory.OST_FlexPipeCurves))
            {
                return true;
            }

            if (categoryId.Equals((int)BuiltInCategory.OST_FlexDuctCurves))
            {
                return true;
            }

            if (categoryId.Equals((int)BuiltInCategory.OST_CableTray))
            {
                return true;
            }

            if (categoryId.Equals((int)BuiltInCategory.OST_Conduit))
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// The complement of OfClass_ViewSchedule among schedules: key schedules give true here and
        /// regular schedules give false. Non-schedules are false for both.
        /// </summary>
        public static bool OfClass_ViewKeySchedule(this Element e)
        {
            if (e is ViewSchedule)
            {
                if (((ViewSchedule)e).Definition.IsKeySchedule)
                    return true;

                return false;
            }

            return false;
        }

        /// <summary>
        /// Matches both architectural and structural column categories.
        /// </summary>
        public static bool OfClass_Column(this Element e)
        {
            if (e == null)
                return false;

            if (e.Category == null)
                return false;

            var categoryId = e.Category.Id.IntegerValue;

            if (categoryId.Equals((int)BuiltInCategory.OST_Columns))
                return true;

            if (categoryId.Equals((int)BuiltInCategory.OST_StructuralColumns))
                return true;

            return false;
        }

        public static bool OfClass_Grid(this Element e)
        {
            if (e == null)
                return false;

            if (e.Category == null)
                return false;

            var categoryId = e.Category.Id.IntegerValue;

            if (categoryId.Equals((int)BuiltInCategory.OST_Grids))
                return true;

            return false;
        }

        /// <summary>
        /// True only for a family instance whose host, as given by Host(), is a wall.
        /// </summary>
        public static bool OfClass_FamilyInstanceHostWall(this Element e)
        {
            if (e == null)
                return false;

            if (e is FamilyInstance fi && fi.Host() is Wall)
                return true;

            return false;
        }

        public static bool OfClass_ViewSchedule(this Element e)
        {
            if (e is ViewSchedule)
            {
                if (!((ViewSchedule)e).Definition.IsKeySchedule)
                    return true;

                return false;
            }

            return false;
        }

        /// <summary>
        /// Non-walls are false; for walls the result comes from IsStacked.
        /// </summary>
        public static bool OfClass_WallStacked(this Element e) => e is Wall w ? w.IsStacked() : false;

        public static bool OfClass_WallCurtain(this Element e) => e is Wall w ? w.IsCurtain() : false;
    }
}
