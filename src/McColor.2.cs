/*
 * Supplies two fixed palettes of System.Drawing colors. Each call builds a new array, so a caller
 * may reorder or change its copy without affecting later calls. The lists share some entries, such
 * as Red, Blue, Yellow, Lime, Indigo and Violet, so a color can appear in both.
 */
using System.Drawing;
using System.Windows.Media.Media3D;

namespace Quavevia.Revit.DB
{
	public class McColor
	{
		/// <summary>
		/// Holds mostly pale, near-white tones plus a few strong ones. It also includes
		/// Transparent, Black and White, which set this list apart from GetColors.
		/// </summary>
		public static Color[] GetOtherColors()
		{
			return new Color[] {
				Color.AliceBlue, Color.AntiqueWhite, Color.Aqua,
				Color.Azure, Color.Beige, Color.Bisque, Color.Black, Color.BlanchedAlmond, Color.Blue,
				Color.Chartreuse, Color.Cornsilk, Color.DarkOrchid, Color.DarkRed, Color.Firebrick,
				Color.FloralWhite, Color.Fuchsia, Color.GhostWhite, Color.Gold, Color.Green, Color.Honeydew,
				Color.Indigo, Color.Ivory, Color.Lavender, Color.LavenderBlush, Color.LemonChiffon,
				Color.LightCyan, Color.LightPink, Color.LightSkyBlue, Color.LightYellow, Color.Lime,
				Color.Linen, Color.MediumBlue, Color.MediumSlateBlue, Color.MintCream, Color.MistyRose,
				Color.Moccasin, Color.NavajoWhite, Color.Navy, Color.OldLace, Color.PapayaWhip, Color.PeachPuff,
				Color.PowderBlue, Color.Purple, Color.Red, Color.SeaShell, Color.SlateGray, Color.Snow, Color.Teal,
				Color.Transparent, Color.Violet, Color.Wheat, Color.White, Color.WhiteSmoke, Color.Yellow,
			};
		}

		/// <summary>
		/// Entries run roughly in hue order: golds and reds, then greens, cyans and blues, then
		/// violets. Silver and the grays follow, then pinks and browns. Consecutive indexes
		/// therefore tend to give neighbours that look clearly different from each other.
		/// </summary>
		public static Color[] GetColors()
		{
			return new Color[] {
				Color.Goldenrod, Color.DarkGoldenrod, Color.Chocolate, Color.Maroon, Color.Brown, Color.Crimson ,Color.Red, Color.OrangeRed, Color.Tomato,
				Color.Salmon, Color.Coral, Color.DarkOrange, Color.Yellow, Color.DarkKhaki, Color.Olive, Color.DarkOliveGreen,Color.OliveDrab, Color.GreenYellow,
				Color.LawnGreen, Color.Lime, Color.LimeGreen, Color.ForestGreen, Color.DarkGreen,Color.SeaGreen, Color.DarkSeaGreen, Color.MediumSpringGreen,
				Color.PaleGreen, Color.Aquamarine, Color.MediumTurquoise, Color.DarkTurquoise,Color.CadetBlue, Color.DarkCyan, Color.DarkSlateGray, Color.SteelBlue,
				Color.DodgerBlue, Color.Cyan, Color.PaleTurquoise, Color.CornflowerBlue, Color.RoyalBlue,Color.Blue,Color.DarkSlateBlue,Color.Indigo, Color.SlateBlue,
				Color.DarkViolet, Color.MediumOrchid, Color.Silver, Color.DarkGray, Color.LightSlateGray,Color.Gray,Color.DimGray, Color.Pink,Color.LightCoral,Color.PaleVioletRed,
				Color.MediumVioletRed, Color.DarkMagenta, Color.DeepPink, Color.HotPink, Color.Magenta,Color.Violet,Color.RosyBrown,Color.SaddleBrown, Color.Sienna,
				Color.IndianRed,Color.Peru, Color.DarkSalmon, Color.SandyBrown, Color.LightSalmon,Color.BurlyWood,Color.Tan
			};
		}
	}
}
