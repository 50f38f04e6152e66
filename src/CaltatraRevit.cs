/*
 * Reads labels and icons from the running Revit ribbon through Autodesk.Windows ComponentManager:
 * tabs are found by Id, panels by their Source Id, and buttons and sub-items by zero-based
 * position in the panel's item enumeration. Button texts pass through get_ButtonText, which cleans
 * whitespace and breaks the label onto two lines by word count. Each public method catches its
 * exceptions, so a missing tab or panel or an out-of-range index yields an empty string, null or
 * an empty list rather than an error. Nothing is cached; every call walks ComponentManager.Ribbon
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;

using Autodesk.Windows;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Класс с функциями работы с консолью Ribbon
    /// </summary>
    public static class CaltatraRevit
    {
        /// <summary>
        /// Control characters become spaces and space runs are shortened, then the words are split
        /// over two lines by count; a single word without ♦, or nine or more words, come back with
        /// only the whitespace cleanup.
        /// </summary>
        private static string get_ButtonText(string str)
        {
            // Exact match only; this fixed abbreviation is returned before any other processing.
            if (str.Equals("Электрооборудование"))
            {
                return "ЭО";
            }

            StringBuilder builder = new StringBuilder(str.Length);
            for (int n = 0; n < str.Length; n++)
            {
                char c = str.ElementAt(n);
                // Every character below the space, including tab, CR and LF, becomes a space, so
                // line breaks in the input are removed here.
                if (c >= ' ')
                {
                    builder.Append(c);
                }
                else
                {
                    builder.Append(' ');
                }
            }

            str = builder.ToString();

            // Chained replacements shorten runs of two to five spaces to one, and many longer runs
            // too; e.g. six spaces become two after the first step and one after the last. Leading
            // or trailing spaces still yield empty words in the split.
            str = str.Replace("     ",
                              " ")
                     .Replace("    ",
                              " ")
                     .Replace("   ",
                              " ")
                     .Replace("  ",
                              " ");

            var sp = str.Split(new string[] { " " }, System.StringSplitOptions.None).ToList();
            // A two-word label always breaks at its space, even when it contains ♦.
            if (sp.Count == 2)
            {
                return sp[0] + System.Environment.NewLine + sp[1];
            }
            else if (str.Contains("♦") & !str.Contains(System.Environment.NewLine))
            {
                // For any other word count, ♦ marks the break and takes precedence over the
                // word-count rules below.
                return str.Replace(
                    "♦",
                    System.Environment.NewLine);
            }

            if (sp.Count == 3)
            {
                // Compares the lengths of the first and second word pairs; the break goes after
                // the first word when the first pair is longer. E.g. "ab cdef g": a=6, b=5, giving
                // "ab" over "cdef g".
                int a = (sp[0] + sp[1]).Count();
                int b = (sp[1] + sp[2]).Count();

                if (a > b)
                {
                    return sp[0] + System.Environment.NewLine
                        + sp[1] + " " + sp[2];
                }
                else
                {
                    return sp[0]
                            + " " + sp[1] + System.Environment.NewLine +
                            sp[2];
                }
            }
            else if (sp.Count == 4)
            {
                // Four to eight words split near the middle, the first line taking the extra word
                // on odd counts: 2+2, 3+2, 3+3, 4+3, 4+4.
                return sp[0] +
                    " " + sp[1] + System.Environment.NewLine +
                    sp[2] + " " + sp[3];
            }
            else if (sp.Count == 5)
            {
                return
                    sp[0] + " " +
                    sp[1] + " " +
                    sp[2] + System.Environment.NewLine +
                    sp[3] + " " + sp[4];
            }
            else if (sp.Count == 6)
            {
                return
                    sp[0] + " " +
                    sp[1] + " " +
                    sp[2] + System.Environment.NewLine +
                    sp[3] + " " + sp[4] + " " +
                    sp[5];
            }
            else if (sp.Count == 7)
            {
                return
                    sp[0] + " " + sp[1] + " " + sp[2] + " " +
                    sp[3] +
                    System.Environment.NewLine +
                    sp[4] + " " + sp[5] + " " + sp[6];
            }
            else if (sp.Count == 8)
            {
                return
                    sp[0] + " " + sp[1] + " " + sp[2] + " " +
                    sp[3] + System.Environment.NewLine +
                    sp[4] + " " + sp[5] + " " + sp[6] + " " +
                    sp[7];
            }

            // One word without ♦, or nine and more words, are returned only cleaned.
            return
                str;
        }

        /// <summary>
        /// Returns the tab name unchanged, so tab ids are matched exactly as passed.
        /// </summary>
        private static string TabGetName(string tabname)
        {
            return tabname;
        }

        /// <summary>
        /// button_title is a zero-based position in the panel's item enumeration, not a title.
        /// </summary>
        public static string GetText(string tab_title, string panel_title, int button_title)
        {
            var ribbon = ComponentManager.Ribbon;
            try
            {
                // First throws when no tab or panel matches; the catch turns that, and an
                // out-of-range index, into an empty string.
                var panel = ribbon.Tabs.Where(x => x.Id.Equals(TabGetName(tab_title))).First().Panels.Where(y => y.Source.Id.Equals(panel_title)).First();
                var buttons = new List<RibbonItem>();
                var enumerator = panel.Source.GetItemEnumerator();
                while (enumerator.MoveNext())
                {
                    var r = enumerator.Current;
                    buttons.Add(r);
                }
                return get_ButtonText(buttons[button_title].Text);
            }
            catch { }
            return "";
        }

        public static string GetText(string tab_title, string panel_title, int button_title, int sub_title)
        {
            try
            {
                return get_ButtonText(GetSubItem(tab_title, panel_title, button_title, sub_title).Text);
            }
            catch { }
            return "";
        }

        public static List<ImageSource> GetImage(string tab_title, string panel_title, int button_title, int sub_title)
        {
            try
            {
                var item = GetSubItem(tab_title, panel_title, button_title, sub_title);
                // The order is large image, then small image.
                return new List<ImageSource>() { item.LargeImage, item.Image };
            }
            catch { }
            return null;
        }

        // The sub-item of a split or pull-down button.
        private static RibbonItem GetSubItem(string tab_title, string panel_title, int button_title, int sub_title)
        {
            // GetRibbonItems returns an empty list on failure, so a bad index or a button that is
            // not a RibbonListButton throws here and the caller's catch handles it.
            var panel = ComponentManager.Ribbon.Tabs.First(x => x.Id.Equals(TabGetName(tab_title))).Panels.First(y => y.Source.Id.Equals(panel_title));
            return ((RibbonListButton)panel.GetRibbonItems()[button_title]).Items[sub_title];
        }

        public static List<RibbonPanel> GetPanels(string tab_title)
        {
            var ribbon = ComponentManager.Ribbon;
            try
            {
                // Panels in ribbon order; an empty list when the tab is missing.
                return ribbon.Tabs.Where(x => x.Id.Equals(TabGetName(tab_title))).First().Panels.ToList();
            }
            catch { }
            return new List<RibbonPanel>();
        }

        /// <summary>
        /// Copies the panel source's items in enumeration order, the same order the index
        /// parameters of the other methods refer to.
        /// </summary>
        public static List<RibbonItem> GetRibbonItems(this RibbonPanel panel)
        {
            var ribbon = ComponentManager.Ribbon;
            try
            {
                var buttons = new List<RibbonItem>();
                var enumerator = panel.Source.GetItemEnumerator();
                while (enumerator.MoveNext())
                {
                    var r = enumerator.Current;
                    buttons.Add(r);
                }
                return buttons;
            }
            catch { }
            return new List<RibbonItem>();
        }

        public static string GetText(string tab_title, string panel_title)
        {
            var ribbon = ComponentManager.Ribbon;
            try
            {
                var panel = ribbon.Tabs.Where(x => x.Id.Equals(TabGetName(tab_title))).First().Panels.Where(y => y.Source.Id.Equals(panel_title)).First();
                // Returns the panel's display title rather than its Id.
                return panel.Source.Title;
            }
            catch { }
            return "";
        }

        public static string GetText(string tab_title)
        {
            var ribbon = ComponentManager.Ribbon;
            try
            {
                var tab = ribbon.Tabs.Where(x => x.Id.Equals(TabGetName(tab_title))).First();
                // Returns the tab's display title rather than its Id.
                return tab.Title;
            }
            catch { }
            return "";
        }

        public static List<ImageSource> GetImage(string tab_title, string panel_title, int button_title)
        {
            var ribbon = ComponentManager.Ribbon;
            try
            {
                var panel = ribbon.Tabs.Where(x => x.Id.Equals(TabGetName(tab_title)))
                            .First().Panels.Where(y => y.Source.Id.Equals(panel_title)).First();
                var buttons = new List<RibbonItem>();
                var enumerator = panel.Source.GetItemEnumerator();
                while (enumerator.MoveNext())
                {
                    var r = enumerator.Current;
                    buttons.Add(r);
                }
                return new List<ImageSource>()
                {
                    buttons[button_title].LargeImage,
                    buttons[button_title].Image
                };
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Tabs and panels are picked by position in the ribbon's collections instead of by Id; any
        /// bad index yields null.
        /// </summary>
        public static List<ImageSource> GetImage(int tab_title, int panel_title, int button_title)
        {
            var ribbon = ComponentManager.Ribbon;
            try
            {
                var panel = ribbon.Tabs[tab_title].Panels[panel_title];
                var buttons = new List<RibbonItem>();
                var enumerator = panel.Source.GetItemEnumerator();
                while (enumerator.MoveNext())
                {
                    var r = enumerator.Current;
                    buttons.Add(r);
                }
                return new List<ImageSource>()
                {
                    buttons[button_title].LargeImage,
                    buttons[button_title].Image
                };
            }
            catch { }
            return null;
        }
    }
}
