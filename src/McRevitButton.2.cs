/*
 * Describes a ribbon button tied to a built-in category, an element class name and a discipline,
 * with a background brush chosen per discipline and a large and a small image. The constructors
 * parse the category name, fall back to INVALID when that fails, then take the label and images
 * from CaltatraRevit by tab, panel and position, or build them from an icon. A separate constructor
 * rebuilds a button from a saved text line by matching its category and class against the full
 * list from CaltatraFilter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Quavevia.Revit.DB
{
    public class McRevitButton
    {
        #region ПОЛЯ
        public String BuiltInCategoryString { get; set; }
        public BuiltInCategory BuiltInCategory { get; set; }
        public Brush BackColor { get; set; }
        public ImageSource LargeImage { get; set; }
        public ImageSource Image { get; set; }
        public String Name { get; set; }

        public McDiscipline Discipline { get; set; }

        public String Type { get; set; }
        #endregion

        #region КОНСТРУКТОРЫ
        /// <summary>
        /// Maps each discipline to a fixed WPF brush, for example Piping to PaleTurquoise; any
        /// discipline not listed gets WhiteSmoke.
        /// </summary>
        private Brush GetColor(McDiscipline dis)
        {
            if (dis == McDiscipline.Undefined) return Brushes.PeachPuff;

            if (dis == McDiscipline.Architecture_Structure) return Brushes.MistyRose;

            if (dis == McDiscipline.Structure) return Brushes.Silver;

            if (dis == McDiscipline.MassingSite) return Brushes.PaleGreen;

            if (dis == McDiscipline.Duct) return Brushes.DarkGray;

            if (dis == McDiscipline.Piping) return Brushes.PaleTurquoise;

            if (dis == McDiscipline.Electrical) return Brushes.LemonChiffon;

            if (dis == McDiscipline.Annotate) return Brushes.Khaki;

            return Brushes.WhiteSmoke;
        }
        public McRevitButton(String _Bic, String _Tab, String _Panel, Int32 _Num, Int32 _Sub_Num, Type _Type, McDiscipline _Discipline)
        {
            try
            {
                // Enum.Parse throws for a null or unknown name, which is caught and becomes
                // INVALID, while the original text is still kept in BuiltInCategoryString.
                BuiltInCategory = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), _Bic);
            }
            catch
            {
                BuiltInCategory = BuiltInCategory.INVALID;
            }
            try
            {
                Discipline = _Discipline;
                BackColor = GetColor(Discipline);
                // Type.ToString gives the namespace-qualified type name, and the line constructor
                // compares against this exact string.
                Type = _Type.ToString();
                BuiltInCategoryString = _Bic;
                List<ImageSource> images = new List<ImageSource>();
                // A sub-number of -1 means no sub-item, so the three-argument lookups are used.
                if (_Sub_Num != -1)
                {
                    Name = CaltatraRevit.GetText(_Tab, _Panel, _Num, _Sub_Num);
                    images = CaltatraRevit.GetImage(_Tab, _Panel, _Num, _Sub_Num);
                }
                else
                {
                    Name = CaltatraRevit.GetText(_Tab, _Panel, _Num);
                    images = CaltatraRevit.GetImage(_Tab, _Panel, _Num);
                }


                // Index 0 is the large image and index 1 the small one; with fewer than two images
                // the exception is swallowed, leaving the images null while Name is already set.
                LargeImage = images[0];
                Image = images[1];
            }
            catch
            {
            }
        }
        public McRevitButton(String _Bic, String _Name, String _Tab, String _Panel, Int32 _Num, Int32 _Sub_Num, Type _Type, McDiscipline _Discipline)
        {
            try
            {
                BuiltInCategory = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), _Bic);
            }
            catch
            {
                BuiltInCategory = BuiltInCategory.INVALID;
            }
            try
            {
                Discipline = _Discipline;
                BackColor = GetColor(Discipline);
                Type = _Type.ToString();
                
                BuiltInCategoryString = _Bic;
                List<ImageSource> images = new List<ImageSource>();
                if (_Sub_Num != -1)
                {
                    
                    images = CaltatraRevit.GetImage(_Tab, _Panel, _Num, _Sub_Num);
                }
                else
                {
                    
                    images = CaltatraRevit.GetImage(_Tab, _Panel, _Num);
                }


                // Name is assigned after the images here; a failed image lookup still sets Name
                // in the catch block.
                LargeImage = images[0];
                Image = images[1];
                Name = _Name;
            }
            catch
            {
                Name = _Name;
            }
        }
        public McRevitButton(String _Bic, String _Name, System.Drawing.Icon _icon, Type _Type, McDiscipline _Discipline)
        {
            try
            {
                BuiltInCategory = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), _Bic);
            }
            catch
            {
                BuiltInCategory = BuiltInCategory.INVALID;
            }
            try
            {


                Discipline = _Discipline;
                BackColor = GetColor(Discipline);
                Type = _Type.ToString();

                Name = _Name;
                BuiltInCategoryString = _Bic;

                // The same icon is converted at sizes 32 and 16 for the large and small images.
                LargeImage = McImage.NewBitmapImage(_icon, 32);
                Image = McImage.NewBitmapImage(_icon, 16);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Parses a line such as "Category=OST_Walls;Class=Autodesk.Revit.DB.Wall" into
        /// BuiltInCategoryString and Type, then copies both images from the first button with the
        /// same two strings. First throws here when none matches; the BuiltInCategory enum,
        /// Discipline and BackColor are not set.
        /// </summary>
        public McRevitButton(String line)
        {
            List<McRevitButton> buttons = CaltatraFilter.GetButtons().ToList();

            Name = "";
            List<string> strs = line.Split(new string[] { ";" }, StringSplitOptions.None).ToList();
            String keyword = "";
            foreach (String s in strs)
            {
                if (s.Contains("Category="))
                {
                    keyword = s.Replace("Category=", "");
                    this.BuiltInCategoryString = keyword;
                }
                else if (s.Contains("Class="))
                {
                    keyword = s.Replace("Class=", "");
                    this.Type = keyword;
                }
            }
            Image = buttons.Where(x => x.BuiltInCategoryString == this.BuiltInCategoryString & x.Type == this.Type).First().Image;

            LargeImage = buttons.Where(x => x.BuiltInCategoryString == this.BuiltInCategoryString & x.Type == this.Type).First().LargeImage;
        }
        public McRevitButton()
        {
        }
        #endregion

        #region МЕТОДЫ
        /// <summary>
        /// Returns the full button list from CaltatraFilter, the same source the line constructor
        /// searches.
        /// </summary>
        public static IEnumerable<McRevitButton> GetButtons() => CaltatraFilter.GetButtons();
        #endregion
    }
}
