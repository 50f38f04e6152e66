/*
 * Measures how large a string renders with the font settings of a text note type or dimension
 * type. Each method reads the font name, the size and the bold, italic and underline flags from
 * the type's parameters. It then builds a GDI+ font sized to the millimetre value of the text
 * size, rounded to a whole number, measures the string with TextRenderer and passes the pixel
 * height or width through CaltatraConverter.ToFt. The four methods differ only in the source type
 * and in which dimension of the measured size they return.
 */
using System;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    

    public static class CaltatraText
    {

        public static double GetHeight(this string text, TextNoteType textType)
        {
            var font_p = textType.get_Parameter(BuiltInParameter.TEXT_FONT);
            var height_p = textType.get_Parameter(BuiltInParameter.TEXT_SIZE);
            var bold_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD);
            var italic_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_ITALIC);
            var underline_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_UNDERLINE);
            var width_p = textType.get_Parameter(BuiltInParameter.ROOM_TAG_LEADER_ELBOW);
            // The font, size and three style parameters are used without null checks, so the type
            // must carry all of them.
            var font = font_p.AsString();
            var height = height_p.AsDouble();
            var bold = bold_p.AsInteger();
            var italic = italic_p.AsInteger();
            var underline = underline_p.AsInteger();
            var width = width_p?.AsDouble();
            // Each flag equal to 1 is ORed in, so bold and italic together give Bold | Italic. Any
            // other value leaves that style off.
            System.Drawing.FontStyle myfs = System.Drawing.FontStyle.Regular;
            if (bold == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Bold;
            }
            if (italic == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Italic;
            }
            if (underline == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Underline;
            }
            // Convert.ToInt32 rounds half to even: if ToMm gives 2.5 the font size is 2, and if it
            // gives 3.5 the size is 4. A size that rounds to 0 makes the Font constructor throw,
            // since GDI+ rejects sizes of zero or less.
            using (System.Drawing.Font myfont = new System.Drawing.Font(font, Convert.ToInt32(CaltatraConverter.ToMm(height)), myfs))
            {
                // MeasureText returns a pixel size for the string drawn in this font, and the
                // using block releases the Font afterwards.
                System.Drawing.Size textsize = System.Windows.Forms.TextRenderer.MeasureText(text, myfont);
                // The pixel height goes to ToFt as the number to convert.
                return CaltatraConverter.ToFt(Convert.ToDouble(textsize.Height));
            }
        }
        /// <summary>
        /// Same measurement as the text note overload, with the values read from a dimension type's
        /// parameters.
        /// </summary>
        public static double GetHeight(this string text, DimensionType textType)
        {
            var font_p = textType.get_Parameter(BuiltInParameter.TEXT_FONT);
            var height_p = textType.get_Parameter(BuiltInParameter.TEXT_SIZE);
            var bold_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD);
            var italic_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_ITALIC);
            var underline_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_UNDERLINE);
            var width_p = textType.get_Parameter(BuiltInParameter.ROOM_TAG_LEADER_ELBOW);
            // A missing font, size or style parameter on the dimension type throws here as well.
            var font = font_p.AsString();
            var height = height_p.AsDouble();
            var bold = bold_p.AsInteger();
            var italic = italic_p.AsInteger();
            var underline = underline_p.AsInteger();
            var width = width_p?.AsDouble();
            System.Drawing.FontStyle myfs = System.Drawing.FontStyle.Regular;
            if (bold == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Bold;
            }
            if (italic == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Italic;
            }
            if (underline == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Underline;
            }
            // Rounding and the zero-size rule match the text note overload.
            using (System.Drawing.Font myfont = new System.Drawing.Font(font, Convert.ToInt32(CaltatraConverter.ToMm(height)), myfs))
            {
                System.Drawing.Size textsize = System.Windows.Forms.TextRenderer.MeasureText(text, myfont);
                return CaltatraConverter.ToFt(Convert.ToDouble(textsize.Height));
            }
        }
        /// <summary>
        /// Same steps as GetHeight for a text note type, but it returns the measured width.
        /// </summary>
        public static double GetWidth(this string text,TextNoteType textType)
        {
            var font_p = textType.get_Parameter(BuiltInParameter.TEXT_FONT);
            var height_p = textType.get_Parameter(BuiltInParameter.TEXT_SIZE);
            var bold_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD);
            var italic_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_ITALIC);
            var underline_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_UNDERLINE);
            var width_p = textType.get_Parameter(BuiltInParameter.ROOM_TAG_LEADER_ELBOW);
            var font = font_p.AsString();
            var height = height_p.AsDouble();
            var bold = bold_p.AsInteger();
            var italic = italic_p.AsInteger();
            var underline = underline_p.AsInteger();
            var width = width_p?.AsDouble();
            System.Drawing.FontStyle myfs = System.Drawing.FontStyle.Regular;
            if (bold == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Bold;
            }
            if (italic == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Italic;
            }
            if (underline == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Underline;
            }
            using (System.Drawing.Font myfont = new System.Drawing.Font(font, Convert.ToInt32(CaltatraConverter.ToMm(height)), myfs))
            {
                System.Drawing.Size textsize = System.Windows.Forms.TextRenderer.MeasureText(text, myfont);
                // The pixel width is converted the same way as the height.
                return CaltatraConverter.ToFt(Convert.ToDouble(textsize.Width));
            }
        }
        /// <summary>
        /// Width version for dimension types, with the same parameter requirements and rounding as
        /// the other three methods.
        /// </summary>
        public static double GetWidth(this string text, DimensionType textType)
        {
            var font_p = textType.get_Parameter(BuiltInParameter.TEXT_FONT);
            var height_p = textType.get_Parameter(BuiltInParameter.TEXT_SIZE);
            var bold_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD);
            var italic_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_ITALIC);
            var underline_p = textType.get_Parameter(BuiltInParameter.TEXT_STYLE_UNDERLINE);
            var width_p = textType.get_Parameter(BuiltInParameter.ROOM_TAG_LEADER_ELBOW);
            var font = font_p.AsString();
            var height = height_p.AsDouble();
            var bold = bold_p.AsInteger();
            var italic = italic_p.AsInteger();
            var underline = underline_p.AsInteger();
            var width = width_p?.AsDouble();
            System.Drawing.FontStyle myfs = System.Drawing.FontStyle.Regular;
            if (bold == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Bold;
            }
            if (italic == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Italic;
            }
            if (underline == 1)
            {
                myfs = myfs | System.Drawing.FontStyle.Underline;
            }
            using (System.Drawing.Font myfont = new System.Drawing.Font(font, Convert.ToInt32(CaltatraConverter.ToMm(height)), myfs))
            {
                System.Drawing.Size textsize = System.Windows.Forms.TextRenderer.MeasureText(text, myfont);
                return CaltatraConverter.ToFt(Convert.ToDouble(textsize.Width));
            }
        }

    }
}
