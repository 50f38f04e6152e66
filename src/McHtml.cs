/*
 * Turns McRow lists into HTML tables and files, and reads table rows back from HTML files with
 * HtmlAgilityPack. Writing goes through GetTable, which builds one row per McRow with ToHtmlRow,
 * then Create, which renders the table to a string and writes it to disk. Reading goes through
 * GetDocument and then GetRows.
 */
using HtmlAgilityPack;
using System.IO;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Text;
using System.Drawing;

namespace Quavevia.Revit.DB
{
    public class McHtml
    {
        /// <summary>
        /// Each entry's Data becomes one cell, in list order, through ToString, so a null Data
        /// throws; text set through InnerText is HTML-encoded when rendered.
        /// </summary>
        public static HtmlTableRow ToHtmlRow(McRow item)
        {
            var row = new HtmlTableRow();
            foreach (var ch in item.List)
            {
                var cell = new HtmlTableCell();
                cell.InnerText = ch.Data.ToString();
                row.Cells.Add(cell);
            }
            return row;
        }
        /// <summary>
        /// Formats the colour as #RRGGBB in upper-case hex and ignores alpha; for example (255,
        /// 128, 0) gives #FF8000.
        /// </summary>
        private static string iColor(Color color)
        {
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }
        /// <summary>
        /// Picks black text when any channel is above 127 and white otherwise; for example (0, 0,
        /// 200) has a maximum of 200, so the text is black.
        /// </summary>
        private static string iFontColor(Color color)
        {
            var colors = new[] { color.B, color.R, color.G };
            return colors.Max() > 127 ? "#000000" : "#FFFFFF";
        }
        public static HtmlTable GetTable(List<McRow> rows)
        {
            var table = new HtmlTable();
            foreach (var item in rows)
            {
                var row = ToHtmlRow(item);
                table.Rows.Add(row);
            }
            return table;
        }
        /// <summary>
        /// Overwrites any existing file at path with the table markup only, without html or body
        /// wrapper elements.
        /// </summary>
        public static void Create(HtmlTable table, string path)
        {
            var builder = new StringBuilder();
            var writer = new StringWriter(builder);
            table.RenderControl(new System.Web.UI.HtmlTextWriter(writer));
            File.WriteAllText(path, builder.ToString());
        }
        /// <summary>
        /// Collects every tr directly under any tbody in the file and drops the first of them as a
        /// header row. Each remaining row becomes an McRow of its th and td texts, with "&amp;nbsp"
        /// removed and whitespace trimmed. A file with no matching rows gives an empty list.
        /// </summary>
        public static List<McRow> GetRows(string path_html_file)
        {
            var ls = new List<McRow>();
            var document = GetDocument(path_html_file);
            var rows = document.DocumentNode.SelectNodes("//tbody/tr");
            if (rows != null && rows.Count > 0)
            {
                ls.AddRange(from a in rows
                            where a != rows.First()
                            select (from b in a.SelectNodes("th|td")
                                    select b.InnerText.Replace("&nbsp", "").Trim()).ToList()
                            into ls_string
                            select new McRow(ls_string)
                            );
            }
            return ls;
        }

        public static HtmlDocument GetDocument(string path_html_file)
        {
            var da = new HtmlDocument();
            // Loads the file as UTF-8 with byte-order-mark detection on, so a byte-order mark in
            // the file overrides the UTF-8 default.
            da.Load(path_html_file, System.Text.Encoding.UTF8, true);
            return da;
        }

        public static HtmlDocument GetDocument(string path_html_file,bool isload)
        {
            var da = new HtmlDocument();
            // Loads the file without naming an encoding and relies on byte-order-mark detection.
            da.Load(path_html_file, true);
            return da;
        }
    }
}
