/*
 * Holds process-wide rounding precisions and an extension that maps elements to their ids.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Quavevia.Revit.DB
{
    public static class CaltatraConverter
    {
        public static int vrnd_Area = 3;
        public static int vrnd_Length = 0;
        public static int vrnd_Volume = 3;
        public static int vrnd_Angle = 0;

        /// <summary>
        /// Runs lazily: elements are read only on enumeration, keeping list order and duplicates.
        /// </summary>
        public static IEnumerable<ElementId> ToIds(this IList<Element> elems)
        {
            foreach (var item in elems)
                yield return item.Id;
        }
    }
}
