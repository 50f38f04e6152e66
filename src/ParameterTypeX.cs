/*
 * Maps short names onto Revit's built-in spec identifiers, so callers can pick a parameter value
 * kind, such as length or yes/no, through one class.
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public class ParameterTypeX
    {
        /// <summary>
        /// Each field is static and not readonly, so reassigning one changes the spec that every
        /// later reader in the process sees.
        /// </summary>
        public static ForgeTypeId Text = SpecTypeId.String.Text;
        public static ForgeTypeId Area = SpecTypeId.Area;
        public static ForgeTypeId Volume = SpecTypeId.Volume;
        public static ForgeTypeId Angle = SpecTypeId.Angle;
        public static ForgeTypeId Length = SpecTypeId.Length;
        public static ForgeTypeId YesNo = SpecTypeId.Boolean.YesNo;
        public static ForgeTypeId MultilineText = SpecTypeId.String.MultilineText;
        public static ForgeTypeId Integer = SpecTypeId.Int.Integer;
        public static ForgeTypeId Currency = SpecTypeId.Currency;
        public static ForgeTypeId Image = SpecTypeId.Reference.Image;
        public static ForgeTypeId Material = SpecTypeId.Reference.Material;
        public static ForgeTypeId ReinforcementLength = SpecTypeId.ReinforcementLength;

        public static ForgeTypeId Invalid = SpecTypeId.ThermalGradientCoefficientForMoistureCapacity;
    }
}
