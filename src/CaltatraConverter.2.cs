/*
 * Converts lengths, areas and volumes between metric units and Revit's internal feet, rounds
 * values for display according to the active document's unit system, derives a decimal-digit count
 * from a parameter type's format accuracy, and formats element ids as text. The conversions hold
 * no state. The rnd_ methods without a precision argument read the public static vrnd_ fields, so
 * assigning one of those fields changes rounding for every later caller.
 */
using System; using System.Linq; 
using Autodesk.Revit.DB;
using System.Collections.Generic; 

namespace Quavevia.Revit.DB
{
    public static class CaltatraConverter
    {
        private static double rvt_ToDouble(string mmValue)
        {
            // If parsing fails the result is 0, so an unreadable exponent in FromParameterType
            // yields zero digits.
            if (Double.TryParse(mmValue, out double val)) return val;

            return 0;
        }

        /// <summary>
        /// Counts the decimal places implied by the document's format accuracy for the unit type
        /// that matches this parameter type.
        /// </summary>
        public static int FromParameterType(Document doc, ForgeTypeId part)
        {
            int accuracy = 0;

            ForgeTypeId dut = part.ConvertParameterTypeToUnitType();
            FormatOptions fo = doc.GetUnits().GetFormatOptions(dut);

            var str = "";
            // In exponent notation the digits after "E-" are the count, e.g. accuracy 1E-05 prints
            // as "1E-05", giving "05" and so 5.
            if((str=fo.Accuracy.ToString()).Contains("E-"))
            {
                return (int)rvt_ToDouble(str.Split(new string[] { "E-" }, StringSplitOptions.None)[1]);
            }
            // Otherwise it counts the characters after the decimal separator, e.g. "0.001" gives
            // "001" and so 3. A whole-number accuracy such as "1" has no separator and leaves 0.
            var acc = fo.Accuracy.ToString();
            // A comma is used when no dot appears, so accuracies printed with a comma as the
            // decimal separator are counted the same way.
            var sep = ',';
            if (acc.Contains(".")) sep = '.';
            var valstr = acc.Split(sep);
            if (valstr.Length > 1) accuracy = valstr[1].Length;
            
            // For angles, a count above 10 is replaced with 3.
            if (part == ParameterTypeX.Angle && accuracy > 10) accuracy = 3;

            return accuracy;
        } 

        public static double ToFt(this double value)
        {
            // Millimetres are divided by 1000 to get metres, then by 0.3048 metres per foot, e.g.
            // 3048 mm becomes 10 ft.
            return value / 1000 / 0.3048;//feet
        }

        public static double ToFt(this int value)
        {
            // The 1000d literal forces floating-point division, so an int such as 500 gives about
            // 1.64 ft instead of being truncated.
            return value / 1000d / 0.3048;//feet
        }

        public static double ToFt2(this double value)
        {
            // Only the metre-to-foot factor is applied, so the input is square metres, not square
            // millimetres.
            return value / Math.Pow(0.3048, 2);//feet
        }

        public static double ToFt3(this double value)
        {
            return value / Math.Pow(0.3048, 3);//feet
        }

        /// <summary>
        /// Decimal places used by rnd_Area when no precision is passed.
        /// </summary>
        public static int vrnd_Area = 3;
        /// <summary>
        /// для внутреннего API
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double rnd_Area(this double value)
        {
            // With metric display the value is returned unrounded. Only other unit systems are
            // rounded.
            if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.METRIC) return value;
            return Math.Round(value,vrnd_Area);
        }

        public static int vrnd_Length = 0;
        public static double rnd_Length(this double value)
        {
            if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.METRIC) return value;
            return Math.Round(value,vrnd_Length);
        }
        /// <summary>
        /// Для внтренних нужд / dbg internal needs
        /// </summary>
        /// <param name="value"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        public static double rnd_Length(this double value, int precision)
        {
            if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.METRIC) return value;
            return Math.Round(value, precision);
        }

        public static int vrnd_Angle = 0;
        public static double rnd_Angle(this double value)
        {
            if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.METRIC) return value;
            return Math.Round(value,vrnd_Angle);
        }

        public static int vrnd_Volume = 3;
        public static double rnd_Volume(this double value)
        {
            if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.METRIC) return value;
            return Math.Round(value,vrnd_Volume);
        }

        public static double rnd_Area(this double value, int precision)
        {
            if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.METRIC) return value;
            return Math.Round(value, precision);
        }


        /// <summary>
        /// Для внтренних нужд / dbg internal needs
        /// </summary>
        /// <param name="value"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        public static double rnd_Volume(this double value, int precision)
        {
            if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.METRIC) return value;
            return Math.Round(value, precision);
        }

        public static double ToMm(this double value)
        {
            // This is the inverse of ToFt, e.g. 10 ft gives 3048 mm.
            return value * 0.3048 * 1000; 
        }

        public static double ToM(this double value)
        {
            return value * 0.3048;
        }

        public static double ToM2(this double value)
        {
            return value * Math.Pow(0.3048, 2);
        }

        public static double ToM3(this double value)
        {
            return value * Math.Pow(0.3048, 3);
        }

        public static string ToIdLink(this Element elem, RevitLinkInstance rlink)
        {
            string idlink = "";
            // A null element yields "0" instead of throwing.
            if (elem == null) return "0";
            // A link instance puts its id in parentheses before the element id, e.g. link 12 and
            // element 345 give "(12)345".
            if (rlink != null) idlink += "(" + rlink.Id.IntegerValue.ToString() + ")";
            idlink += elem.Id.IntegerValue.ToString();
            return idlink;
        }

        public static string ToIdLink(this Element elem) 
        {
            string idlink = "";
            if (elem == null) return "0"; 
            idlink += elem.Id.IntegerValue.ToString();
            return idlink;
        }


        public static IEnumerable<ElementId> ToIds(this IList<Element> elems)
        {
            // This is a lazy iterator, so the ids are read only when the result is enumerated.
            foreach (Element el in elems) yield return el.Id;
        }
    }
}
