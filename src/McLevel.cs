using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// McHelper for Level.
    /// </summary>
    public static class McLevel
    {
        #region STATIC METHODS
        /// <summary>
        /// Fetch Bottom Level of Host. Level use for integer Z value
        /// </summary>
        /// <param name="geometryObject"></param>
        /// <returns></returns>
        public static Level GetGeometryObjectBottomLevel(object geometryObject)
        {
            List<Level> levels = McDocument.ActiveDocument.GetSortedLevels_Elevation().ToList();

            double Zmin = 0;
            double Zmax = 0;

            if (geometryObject is Curve)
            {
                //use the bounding box for a determination based off actual geometry
                var line = geometryObject as Curve;
                var pp = CaltatraBoundingBox.Tessellate(CaltatraCurve.GetBoundingBoxXYZ(line));
                Zmin = pp[0].Z;
                Zmax = pp[1].Z;
            }
            else if (geometryObject is Face)
            {
                //use the bounding box for a determination based off actual geometry
                var face = geometryObject as Face;
                var pp = CaltatraBoundingBox.Tessellate(CaltatraBoundingBox.GetBoundingBoxXYZ(face));
                Zmin = pp[0].Z;
                Zmax = pp[1].Z;
            }
            else if (geometryObject is CurveLoop)
            {
                //use the bounding box for a determination based off actual geometry
                var loop = geometryObject as CurveLoop;
                var pp = CaltatraBoundingBox.Tessellate(CaltatraBoundingBox.GetBoundingBoxXYZ(loop));
                Zmin = pp[0].Z;
                Zmax = pp[1].Z;
            }
            else if (geometryObject is Solid)
            {
                //use the bounding box for a determination based off actual geometry
                var solid = geometryObject as Solid;
                var pp = CaltatraBoundingBox.Tessellate(CaltatraOutline.GetBoundingBoxXYZ(solid));
                Zmin = pp[0].Z;
                Zmax = pp[1].Z;
            }

            Level _level;
            _level = levels.Where(x => x.Elevation <= Zmax && x.Elevation >= Zmin).FirstOrDefault();
            if (_level != null) return _level;
            else
            {
                _level = levels.Where(x => x.Elevation < Zmin).LastOrDefault();
                if (_level != null) return _level;
                else
                {
                    _level = levels.Where(x => x.Elevation > Zmin).FirstOrDefault();
                    return _level;

                }
            }
        }
        /// <summary>
        /// Levels are sorted by elevation. 
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static IOrderedEnumerable<Level> GetSortedLevels_Elevation(this Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(lev => lev.Elevation);
        }
        /// <summary>
        /// Level that is placed above from given level.
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static List<Level> LevelsTop(this Level level)
        {
            return level.Document.GetSortedLevels_Elevation().Where(x => x.Elevation > level.Elevation).ToList();
        }
        /// <summary>
        /// Level that is placed below from given level.
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static List<Level> LevelsBottom(this Level level)
        {
            return level.Document.GetSortedLevels_Elevation().Where(x => x.Elevation < level.Elevation).ToList();
        }
        /// <summary>
        /// Fetch Level that use for given name.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name_Level"></param>
        /// <returns></returns>
        public static Level GetLevelBy(this Document doc, string name_Level)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).WhereElementIsNotElementType().Where(x => x.Name.Equals(name_Level)).FirstOrDefault() as Level;
        }
        /// <summary>
        /// Fetch Level by z coord in Document
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="z_coord"></param>
        /// <returns></returns>
        public static Level GetLevelBy(this Document doc, double z_coord)
        {
            var level = doc.GetSortedLevels_Elevation().Where(x => x.Elevation <= z_coord).LastOrDefault();
            if (level != null) return level;
            return doc.GetSortedLevels_Elevation().First();
        }
        /// <summary>
        /// Fetch Level by z coord in Document
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="z_coord"></param>
        /// <returns></returns>
        public static Level GetLevelBy(this Document doc, List<Level> levels, double z_coord)
        {
            var level = levels.Where(x => x.Elevation <= z_coord).LastOrDefault();
            if (level != null) return level;
            return levels.First();
        }
        /// <summary>
        /// Level name converted to Elevation String
        /// </summary>
        /// <param name="hmm"></param>
        /// <returns></returns>
        public static string ConvertToElevation(double hmm)
        {
            char separator = McConstant.Rvt_Separator;
            if (hmm < 0)
            {
                decimal hmm_dec = CaltatraMath.RoundCust(System.Math.Abs(hmm), 5);
                if (hmm_dec > 0)
                {
                    var vrnd = (hmm_dec / 1000).ToString().ToRvt().Split(separator);
                    if (vrnd.Count() == 2)
                    {
                        return "-" + vrnd[0] + separator + vrnd[1].PostZero(3);
                    }
                    else return "-" + vrnd[0] + separator + "000";

                }
            }
            else if (hmm > 0)
            {
                decimal hmm_dec = CaltatraMath.RoundCust(hmm, 5);
                if (hmm_dec > 0)
                {
                    var vrnd = (hmm_dec / 1000).ToString().ToRvt().Split(separator);
                    if (vrnd.Count() == 2)
                    {
                        return "+" + vrnd[0] + separator + vrnd[1].PostZero(3);
                    }
                    else return "+" + vrnd[0] + separator + "000";

                }
            }

            return "0.000".ToRvt(); ;
        }


        #endregion
    }
}
