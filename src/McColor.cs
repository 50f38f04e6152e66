/*
 * Supplies fixed colour palettes and a linear blend between two neighbouring palette entries.
 * Interpolate works on WPF System.Windows.Media.Color values, while every palette method returns
 * System.Drawing.Color, so palette entries must be converted before they can be blended. Each
 * palette method builds a new array or list per call, so a caller may change it without affecting
 * anyone else. Several palettes repeat entries, such as Blue and Lime appearing both near the
 * start and at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Quavevia.Revit.DB
{
    public class McColor
    {
        #region Методы - Получить градиент цветов
        /// <summary>
        /// Интерполяция
        /// </summary>
        /// <param name="percent"></param>
        /// <param name="colors"></param>
        /// <returns></returns>
        public static System.Windows.Media.Color Interpolate(double percent, params System.Windows.Media.Color[] colors)
        {
            //Сколько сегментов
            var colorIndex = Math.Max(1, (int)Math.Ceiling((colors.Length - 1) * percent));

            //Потолок процентов
            var lowerCap = 1.0 * colorIndex / (colors.Length - 1);

            // The blended pair is colors[colorIndex - 1] and colors[colorIndex]. Example with two
            // colours and percent 0.5: colorIndex is 1, so the left colour is colors[0] and the
            // right colour is colors[1].
            var leftColor = colors[colorIndex - 1];
            var rightColor = colors[colorIndex];

            //Определить смещение 
            var offsetL = (lowerCap - percent) * (colors.Length - 1);
            // offsetL is the left colour's weight: 1 where the segment starts, 0 where it ends,
            // and the two weights add up to 1. For two colours at 0.5 both are 0.5.
            var offsetR = 1.0 - offsetL;

            //Применить смещения цвета
            System.Windows.Media.Color returnColor;

            // FromRgb yields an opaque colour, so the alpha of the inputs is not carried over. The
            // byte cast truncates each weighted channel sum toward zero, so 127.9 becomes 127.
            returnColor = System.Windows.Media.Color.FromRgb(
                (byte)((leftColor.R * offsetL) + (rightColor.R * offsetR)),
                (byte)((leftColor.G * offsetL) + (rightColor.G * offsetR)),
                (byte)((leftColor.B * offsetL) + (rightColor.B * offsetR)));
            return returnColor;
        }
        #endregion

        #region Методы - Получить коллекцию 9 цветов
        /// <summary>
        /// Получить коллекцию 9 цветов
        /// </summary>
        /// <returns></returns>
        public static System.Drawing.Color[] GetOtherColors()
        {
            // Nine entries. Positions 7 and 8 repeat Blue and Lime from positions 0 and 2.
            return new System.Drawing.Color[]
            {
                System.Drawing.Color.Blue,
                System.Drawing.Color.Turquoise,
                System.Drawing.Color.Lime,
                System.Drawing.Color.Yellow,
                System.Drawing.Color.Orange,
                System.Drawing.Color.Red,
                System.Drawing.Color.Fuchsia,
                System.Drawing.Color.Blue,
                System.Drawing.Color.Lime
            };
        }
        #endregion

        #region Методы - Получить коллекцию 12 цветов
        /// <summary>
        /// Получить коллекцию 12 цветов
        /// </summary>
        /// <returns></returns>
        public static System.Drawing.Color[] GetColors()
        {
            // Seven base colours, then Cyan, Crimson and Magenta, then Blue and Lime again, for
            // twelve entries with two repeats.
            return new System.Drawing.Color[]
            {
                System.Drawing.Color.Blue,
                System.Drawing.Color.Turquoise,
                System.Drawing.Color.Lime,
                System.Drawing.Color.Yellow,
                System.Drawing.Color.Orange,
                System.Drawing.Color.Red,
                System.Drawing.Color.Fuchsia,

                System.Drawing.Color.Cyan,
                System.Drawing.Color.Crimson,
                System.Drawing.Color.Magenta,

                System.Drawing.Color.Blue,
                System.Drawing.Color.Lime
            };
        }
        #endregion

        #region Методы - Получить коллекцию 15 цветов
        /// <summary>
        /// Получить коллекцию 15 цветов
        /// </summary>
        /// <returns></returns>
        public static List<Color> GetColors15()
        {
            // The twelve entries of GetColors in the same order, followed by SkyBlue, Goldenrod
            // and Green. Index i therefore gives the same colour as GetColors for every i below
            // 12.
            var colors = new List<Color>()
            {
                System.Drawing.Color.Blue,
                System.Drawing.Color.Turquoise,
                System.Drawing.Color.Lime,
                System.Drawing.Color.Yellow,
                System.Drawing.Color.Orange,
                System.Drawing.Color.Red,
                System.Drawing.Color.Fuchsia,

                System.Drawing.Color.Cyan,
                System.Drawing.Color.Crimson,
                System.Drawing.Color.Magenta,

                System.Drawing.Color.Blue,
                System.Drawing.Color.Lime,

                System.Drawing.Color.SkyBlue,
                System.Drawing.Color.Goldenrod,
                System.Drawing.Color.Green
            };

            return colors;
        }
        #endregion

        #region Методы - Получить коллекцию 5 цветов
        /// <summary>
        /// Получить коллекцию 5 цветов
        /// </summary>
        /// <returns></returns>
        public static List<Color> GetColors5()
        {
            // Uses its own order, unlike the larger palettes: Red comes first and Blue third.
            var colors = new List<Color>()
            {
                System.Drawing.Color.Red,
                System.Drawing.Color.Orange,
                System.Drawing.Color.Blue,
                System.Drawing.Color.Lime,
                System.Drawing.Color.Yellow,
            };

            return colors;
        }
        #endregion

        #region Методы - Получить коллекцию 3 цветов
        /// <summary>
        /// Получить коллекцию 3 цветов
        /// </summary>
        /// <returns></returns>
        public static List<Color> GetColors3()
        {
            // Three colours given as explicit RGB components. GetColors4 starts with the same
            // three.
            var colors = new List<Color>()
            {
                Color.FromArgb(255, 64, 64),
                Color.FromArgb(255, 224, 31),
                Color.FromArgb(61, 209, 0)
            };

            return colors;
        }
        #endregion

        #region Методы - Получить коллекцию 4 цветов
        /// <summary>
        /// Получить коллекцию 4 цветов
        /// </summary>
        /// <returns></returns>
        public static List<Color> GetColors4()
        {
            // The GetColors3 entries in the same order plus a fourth, so the first three indices
            // give the same colour in both palettes.
            var colors = new List<Color>()
            {
                Color.FromArgb(255, 64, 64),
                Color.FromArgb(255, 224, 31),
                Color.FromArgb(61, 209, 0),
                Color.FromArgb(255, 201, 0)
            };

            return colors;
        }
        #endregion

        #region Методы - Получить коллекцию 10 цветов
        /// <summary>
        /// Получить коллекцию 10 цветов
        /// </summary>
        /// <returns></returns>
        public static List<Color> GetColors10()
        {
            // Ten explicit RGB values with no repeats.
            var colors = new List<Color>()
            {
                Color.FromArgb(255, 0, 0),
                Color.FromArgb(255, 110, 0),
                Color.FromArgb(255, 225, 0),
                Color.FromArgb(0, 190, 0),
                Color.FromArgb(0, 200, 255),
                Color.FromArgb(0, 100, 255),
                Color.FromArgb(0, 20, 255),
                Color.FromArgb(100, 0, 150),
                Color.FromArgb(200, 0, 255),
                Color.FromArgb(255, 0, 110),
            };

            return colors;
        }
        #endregion
    }
}
