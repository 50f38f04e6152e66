/*
 * Writes lists of McRow as bordered HTML tables and reads rows back from HTML. ToHtmlRow turns
 * each cell into a td with text, background color, size and id. GetTable stacks the rows into a
 * table, and Create renders it to a file. GetRows and GetDocument fetch HTML through WebClient,
 * from a path or URL, and parse it with HtmlAgilityPack.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Quavevia.Revit.DB
{
    public class McHtml
    {
        #region Color
        /// <summary>
        /// Uses upper-case two-digit hex per channel and drops alpha, so R=255, G=128, B=0 gives
        /// #FF8000.
        /// </summary>
        private static string HexConverter(Color c)
        {
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }

        private static string RGBConverter(Color c)
        {
            return "RGB(" + c.R.ToString() + "," + c.G.ToString() + "," + c.B.ToString() + ")";
        }
        #endregion
        #region Create
        public static HtmlTableRow ToHtmlRow(McRow item)
        {
            HtmlTableRow tr1 = new HtmlTableRow();
            foreach (var x in item.Cells)
            {
                HtmlTableCell cell = new HtmlTableCell
                {
                    InnerText = x.Value
                };

                try
                {
                    // A default Color reports the Name "0", so it is replaced with white on the
                    // cell object itself, which changes the source row too. Any failure here
                    // leaves the cell without a color.
                    if (x.BackGroundColor.Name == "0")
                    {
                        x.BackGroundColor = Color.White;
                    }
                    cell.BgColor = HexConverter(x.BackGroundColor);
                }
                catch
                {
                }
                // Zero means unset and omits the attribute; otherwise the value goes through
                // CaltatraConverter.ToMm and CaltatraMath.RoundCust with step 0.1.
                if (x.Width != 0)
                {
                    try
                    {
                        cell.Width = CaltatraMath.RoundCust(CaltatraConverter.ToMm(x.Width), 0.1).ToString();
                    }
                    catch
                    {
                    }
                }
                if (x.Height != 0)
                {
                    try
                    {
                        cell.Height = CaltatraMath.RoundCust(CaltatraConverter.ToMm(x.Height), 0.1).ToString();
                    }
                    catch
                    {
                    }
                }
                if (x.RowId > -1)
                {
                    cell.ID = x.RowId.ToString();
                }
                tr1.Cells.Add(cell);
            }
            return tr1;
        }

        public static HtmlTable GetTable(List<McRow> rows)
        {
            HtmlTable table = new HtmlTable();
            table.Border = 1;
            foreach (var item in rows)
            {
                table.Rows.Add(ToHtmlRow(item));
            }
            return table;
        }

        public static void Create(HtmlTable table, string path)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Rendering goes to an in-memory string first, and the file is then written in one
            // call, replacing any existing file.
            HtmlTextWriter htmlWriter = new HtmlTextWriter(new StringWriter(stringBuilder));
            table.RenderControl(htmlWriter);
            string xml = stringBuilder.ToString();
            File.WriteAllText(path, xml);
        }
        #endregion
        #region Get
        public static List<McRow> GetRows(string path_html_file)
        {
            WebClient client = new WebClient()
            {
                Encoding = Encoding.UTF8,
            };
            string html = client.DownloadString(path_html_file);
            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);
            // Only the first table with class mainTable is read; if none exists, SelectSingleNode
            // returns null and the chain throws. The first tr is skipped as the header, rows with
            // fewer than two td are dropped, and cell text is trimmed.
            return htmlDocument
                .DocumentNode.SelectSingleNode("//table[@class='mainTable']")
                .Descendants("tr")
                .Skip(1)
                .Where(tr => tr.Elements("td").Count() > 1)
                .Select(tr => tr.Elements("td").Select(td => td.InnerText.Trim()).ToList()).ToList().Select(x => new McRow(x)).ToList();
        }

        public static HtmlDocument GetDocument(string path_html_file)
        {
            return GetDocument(path_html_file, true);
        }

        public static HtmlDocument GetDocument(string path_html_file, bool isload)
        {
            WebClient client = new WebClient()
            {
                Encoding = Encoding.UTF8,
            };
            string html = client.DownloadString(path_html_file);
            HtmlDocument htmlDocument = new HtmlDocument();
            // With isload false the file is still downloaded, but an empty document is returned.
            if (isload == true)
            {
                htmlDocument.LoadHtml(html);
            }

            return htmlDocument;
        }
        #endregion

    }
}
