/*
 * Gathers the spec type ids for common parameter data types as static fields, so callers can name
 * a data type from one class.
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// The fields are plain public statics, not readonly, so any code can reassign them and every
    /// later reader sees the new value.
    /// </summary>
    public class ParameterTypeX
    {
        #region Type
        // https://help.autodesk.com/view/RVT/2023/ENU/?guid=Revit_API_Revit_API_Developers_Guide_Revit_Platform_API_Revit_Parameters_Using_Built_in_Paramete_html
        // 2023
        public static ForgeTypeId Text = SpecTypeId.String.Text;
        public static ForgeTypeId Area = SpecTypeId.Area;
        public static ForgeTypeId Volume = SpecTypeId.Volume;
        public static ForgeTypeId Angle = SpecTypeId.Angle;
        public static ForgeTypeId Length = SpecTypeId.Length;
        /// <summary>
        /// Yes/No, text and integer come from the nested Boolean, String and Int groups; the others
        /// come straight from SpecTypeId.
        /// </summary>
        public static ForgeTypeId YesNo = SpecTypeId.Boolean.YesNo;
        public static ForgeTypeId MultilineText = SpecTypeId.String.MultilineText;
        public static ForgeTypeId Integer = SpecTypeId.Int.Integer;
        public static ForgeTypeId Currency = SpecTypeId.Currency;
        public static ForgeTypeId Image = SpecTypeId.Reference.Image;
        #endregion
    }
}
