/*
 * Turns a clash report saved as HTML into ClashResult records, and maps clash statuses between the
 * enum and the localized texts. Get loads the file and reads the ReportInformation block for a
 * title, a second header line, a value derived from the number in that line and a shortened test
 * code. It then selects the first table with id Table1 whose border, width, cellspacing and
 * cellpadding attributes match exactly. Rows with bgcolor "#9999cc" or "White", or with no bgcolor
 * and some text, become records whose fields come from child nodes by position; ChildNodes counts
 * text nodes too, so those positions depend on the report's exact markup. The same cells fill both
 * the display fields and the Excel_ copies, passing through ConvertSet, GetPoint and
 * GetDescriptionImages. A second pass rounds each point, sets the status from the CreatedBy text
 * and keeps the rows that finish without an exception.
 */
using HtmlAgilityPack;
using Quavevia.API;
using Quavevia.DB;
using Quavevia.Revit.DB;
using Quavevia.Revit.UI;

using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace Quavevia.NawisWorks.DB
{
    /// <summary>
    /// Класс для работы с коллизиями Navisworks
    /// </summary>
    public class Clashes
    {
        #region SHARED - Все состояниия коллизии

        /// <summary>
        /// Все состояниия коллизии на одном языке (английский)
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAllStatusEng()
        {
            // The order runs from New to Resolved. A new list is built on every call, so callers
            // may change the result without affecting later calls.
            var statuses = new List<string>()
            {
                "New",
                "Active",
                "Reviewed",
                "Approved",
                "Resolved"
            };

            return statuses;
        }

        /// <summary>
        /// Все состояниия коллизии на текущем языке
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAllStatus()
        {
            // Both branches build the same five LanguageMessages entries in the same order, so the
            // result is the same whichever branch runs. GetStatus converts between positions in
            // this list and ClashResultStatus values, so the order must stay aligned with that
            // enum's numeric values.
            if (Revit_Language.IsRuInterface())
            {
                var statuses = new List<string>()
                {
                    LanguageMessages.LanguageMessages.CONFIRM_NEWCLASH,
                    LanguageMessages.LanguageMessages.CONFIRM_ACTIVECLASH,
                    LanguageMessages.LanguageMessages.CONFIRM_REVIEWEDCLASH,
                    LanguageMessages.LanguageMessages.CONFIRM_APPROVEDCLASH,
                    LanguageMessages.LanguageMessages.CONFIRM_RESOLVEDCLASH
                };

                return statuses;
            }
            else
            {
                var statuses = new List<string>()
                {
                    LanguageMessages.LanguageMessages.CONFIRM_NEWCLASH,
                    LanguageMessages.LanguageMessages.CONFIRM_ACTIVECLASH,
                    LanguageMessages.LanguageMessages.CONFIRM_REVIEWEDCLASH,
                    LanguageMessages.LanguageMessages.CONFIRM_APPROVEDCLASH,
                    LanguageMessages.LanguageMessages.CONFIRM_RESOLVEDCLASH
                };

                return statuses;
            }
        }

        /// <summary>
        /// Получить строку состояния коллизии по перечислению
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static string GetStatus(ClashResultStatus status)
        {
            var statuses = GetAllStatus();

            // The enum's integer value is used directly as the list index, so 1 picks the second
            // entry, CONFIRM_ACTIVECLASH. Any value outside 0 to 4 throws
            // ArgumentOutOfRangeException from the list indexer.
            var index = (int)status;
            var status_result = statuses[index];

            return status_result;
        }

        /// <summary>
        /// Получить перечисление по строке состояния коллизии
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static ClashResultStatus GetStatus(string status)
        {
            var statuses = GetAllStatus();

            // Matching is exact and case-sensitive against the localized texts. A string that is
            // not in the list gives IndexOf -1, and that -1 is cast to the enum unchanged.
            var index = statuses.IndexOf(status);

            var status_result = (ClashResultStatus)index;
            return status_result;
        }
        #endregion

        #region SHARED - Получить точку из навис-строки формата <x = 59956.9353982301, y = -16623.1840707964, z = 12528.307610619>
        /// <summary>
        /// Получить точку из навис-строки формата "<x = 59956.9353982301, y = -16623.1840707964, z = 12528.307610619>"
        /// </summary>
        /// <param name="navis_xyz"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ GetPoint(string navis_xyz)
        {
            // Example: "<x = 1.5, y = -2, z = 3>" loses its angle brackets and spaces, then the
            // axis prefixes, leaving "1.5,-2,3", which splits into three parts. Trim removes
            // brackets only at the two ends, so any other text stays in and reaches double.Parse.
            List<string> navis_result =
                navis_xyz
                .Trim(new char[] { '<', '>' })
                .Replace(" ", "")
                .Replace("x=", "")
                .Replace("y=", "")
                .Replace("z=", "")
                .Split(new char[] { ',' }).ToList();

            // Only the first three parts are read. Fewer than three parts throws
            // ArgumentOutOfRangeException, and a non-numeric part throws FormatException.
            // double.Parse uses the invariant culture's number format.
            var result_xyz = new Autodesk.Revit.DB.XYZ
                (
                double.Parse(navis_result[0], CultureInfo.InvariantCulture),
                double.Parse(navis_result[1], CultureInfo.InvariantCulture),
                double.Parse(navis_result[2], CultureInfo.InvariantCulture)
                );

            return result_xyz;
        }
        #endregion

        #region SHARED - Получить точку из навис-строки формата (59956, -16623, 12528)
        /// <summary>
        /// Получить точку из навис-строки формата "(59956, -16623, 12528)"
        /// </summary>
        /// <param name="navis_xyz"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ GetPoint1(string navis_xyz)
        {
            // Same approach as GetPoint, applied to the bracketed form: "(59956, -16623, 12528)"
            // becomes "59956,-16623,12528" and then three doubles. A missing part or a non-number
            // throws.
            List<string> navis_result =
                navis_xyz
                .Trim(new char[] { '(', ')' })
                .Replace(" ", "")
                .Split(new char[] { ',' }).ToList();

            var result_xyz = new Autodesk.Revit.DB.XYZ
                (
                double.Parse(navis_result[0], CultureInfo.InvariantCulture),
                double.Parse(navis_result[1], CultureInfo.InvariantCulture),
                double.Parse(navis_result[2], CultureInfo.InvariantCulture)
                );

            return result_xyz;
        }
        #endregion

        #region #MAPI - SHARED - Читаем и парсим содержимое отчета в истории коллизий нависворкса
        /// <summary>
        /// Читаем и парсим содержимое отчета в истории коллизий нависворкса
        /// </summary>
        /// <param name="path_html_file">Путь до файла отчета</param>
        /// <returns></returns>
        public static IEnumerable<ClashResult> Get(string path_html_file)
        {
            List<ClashResult> items = new List<ClashResult>();

            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.Load(path_html_file);

            //По умолчанию 1065 символов обрезается вывод, это исправляет проблему
            htmlDoc.OptionDefaultStreamEncoding = Encoding.UTF8;

            //название проверки
            var div_report_name = htmlDoc.DocumentNode.SelectSingleNode("/html/body/div[@class='ReportInformation']");
            // Takes the trimmed text of each child of the ReportInformation block, drops the blank
            // ones (whitespace text nodes become empty after Trim) and keeps the first four.
            // Indexes 0 to 2 are read below, so a block with fewer than three non-blank children
            // throws. If the block is absent, SelectSingleNode returns null and this line throws.
            var report_names00 = div_report_name.ChildNodes.Select(x => x.InnerText.Trim()).Where(x => x != "") //Все потомки и убираем пустые значения
                                                           .Take(4) //Первые 4 элемента
                                                           .ToList();

            var report_name1 = report_names00[0]; //Получаем 1 элемент

            // The second entry is stored as ClashTestDateTime and is also the source of the number
            // parsed next.
            var report_name2 = report_names00[1];

            // Splits on spaces and hyphens, takes the last token and keeps its first run of
            // digits. Example: "abc - 42" gives the tokens "abc", "", "", "42", so the match is
            // "42".
            var report_name2_clashes = Regex.Match(report_name2.Split(new char[] { ' ', '-' }).ToList().Last() //Получаем 2 элемент, сплитим, берем последний элемент - это кол-во коллизий
                                                                  , @"\d+").Value;

            double report_name2_clashes_1 = Conversion.ToDouble(report_name2_clashes);
            // The cast binds before the multiplication: 42.0 becomes 42, and 42000 is passed to
            // Conversion.SecondsToString. A fractional count loses its fraction before the
            // multiplication.
            var report_name3 = Conversion.SecondsToString((int)report_name2_clashes_1 * 1000); //Получаем 3 элемент, кол-во коллизий умножаем на 1000 чтобы узнать среднее время
            // This shortened code fills both ClashTestTitle and Excel_ClashTestTitle.
            var report_name4 = RoundClashTestTile(report_names00[2]); //report_names00[2] = 1_МК - ВК_Сечения ==> 1_МК


            //Таблица
            var table_xml = htmlDoc.DocumentNode.Descendants("table") //разбиваем документ по тегу <table>
                                                .Where(o =>
                                                       o.GetAttributeValue("id", null) == "Table1" &&
                                                       o.GetAttributeValue("border", null) == "1" &&
                                                       o.GetAttributeValue("width", null) == "100%" &&
                                                       o.GetAttributeValue("cellspacing", null) == "0" &&
                                                       o.GetAttributeValue("cellpadding", null) == "0")
                                                .FirstOrDefault();
            //Строки таблицы
            var tr_table = table_xml.Descendants("tr")
                                    .Where(m => m.GetAttributeValue("bgcolor", null) == "#9999cc" ||
                                                m.GetAttributeValue("bgcolor", null) == "White" ||
                                               (m.GetAttributeValue("bgcolor", null) == null && m.InnerText != ""))
                                    .Select(node => new ClashResult()
                                    {
                                        #region Содержимое портала
                                        ClashTestTitle = report_name4,
                                        ClashTestTitleFromHtmlReport = report_name1,
                                        ClashTestDateTime = report_name2,
                                        ClashTestTimeMili = report_name3,

                                        Name = node.ChildNodes.ElementAtOrDefault(0)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim() + "|" +
                                               node.ChildNodes.ElementAtOrDefault(2)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        Status = node.ChildNodes.ElementAtOrDefault(4)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        Description = node.ChildNodes.ElementAtOrDefault(6)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        Distance = node.ChildNodes.ElementAtOrDefault(8)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        GridLocation = node.ChildNodes.ElementAtOrDefault(10)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        FoundIn = ConvertSet(node.ChildNodes.ElementAtOrDefault(12)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim()),
                                        Point = GetPoint(node.ChildNodes.ElementAtOrDefault(14)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim()),

                                        Property1 = node.ChildNodes.ElementAtOrDefault(24)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        Property2 = node.ChildNodes.ElementAtOrDefault(28)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        PropertyFileName = node.ChildNodes.ElementAtOrDefault(30)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        PropertyLayer = node.ChildNodes.ElementAtOrDefault(32)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        PropertyLevel = node.ChildNodes.ElementAtOrDefault(34)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        CreatedBy = node.ChildNodes.ElementAtOrDefault(36)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),

                                        DescriptionImages = GetDescriptionImages(node.ChildNodes.ElementAtOrDefault(6)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim()).FirstOrDefault(),

                                        #endregion

                                        #region Скрытые - Для экспорта в сводную таблицу Excel
                                        Excel_ClashTestTitle = report_name4,
                                        Excel_ClashTestTitleFromHtmlReport = report_name1,
                                        Excel_ClashTestDateTime = report_name2,
                                        Excel_ClashTestTimeMili = report_name3,

                                        Excel_Number = node.ChildNodes.ElementAtOrDefault(0)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim() + "|" +
                                                       node.ChildNodes.ElementAtOrDefault(2)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        Excel_Status = node.ChildNodes.ElementAtOrDefault(4)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        Excel_Description = node.ChildNodes.ElementAtOrDefault(6)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        Excel_Clash = node.ChildNodes.ElementAtOrDefault(1)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        Excel_Distance = node.ChildNodes.ElementAtOrDefault(8)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim(),
                                        Excel_Found = ConvertSet(node.ChildNodes.ElementAtOrDefault(12)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim()),
                                        Excel_Item1 = ConvertSet(node.ChildNodes.ElementAtOrDefault(15)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim()).FirstOrDefault(),
                                        Excel_Item2 = ConvertSet(node.ChildNodes.ElementAtOrDefault(19)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim()).FirstOrDefault(),

                                        #endregion

                                        #region Скрытые - Для экспорта в отдельный listbox
                                        DescriptionImages1 = GetDescriptionImages(node.ChildNodes.ElementAtOrDefault(6)?.InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("\r", "").Replace("\t", " ").Trim()).ToList()
                                        #endregion
                                    }).ToList();


            //Результаты итоговые, выдаем в главную таблицу
            foreach (var el in tr_table)
            {
                // Only this block is guarded. The records were already built by the ToList above,
                // so an exception raised while reading cells, for example from ConvertSet or
                // GetPoint, leaves Get instead of skipping the row. Inside the block, any
                // exception drops that one row and the loop goes on.
                try
                {
                    // XYZ is immutable, so a new point with each coordinate rounded to a whole
                    // number replaces the old one. Math.Round uses banker's rounding here, so
                    // 12528.5 becomes 12528 and 59957.5 becomes 59958.
                    el.Point = new Autodesk.Revit.DB.XYZ(
                        Math.Round(el.Point.X, 0),
                        Math.Round(el.Point.Y, 0),
                        Math.Round(el.Point.Z, 0));

                    // The Status read from the report cell is always overwritten here: CreatedBy
                    // text containing "Требуется проверка" gives the New text, and anything else
                    // gives the Active text. A null CreatedBy throws, and the catch drops that
                    // row.
                    if (el.CreatedBy.Contains("Требуется проверка"))
                        el.Status = Clashes.GetStatus(ClashResultStatus.New);
                    else el.Status = Clashes.GetStatus(ClashResultStatus.Active);

                    items.Add(el);
                }
                catch (Exception ex) { }
            }

            return items;
        }
        #endregion

        #region #MAPI - SHARED - Конвертировать строку коллекции множеств
        /// <summary>
        /// Конвертировать строку коллекции множеств
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        static List<string> ConvertSet(string value)
        {
            var result = new List<string>();
            // Splits on commas, trims each piece and strips curly braces anywhere in it. Example:
            // "{A}, {B}" gives "A" and "B", and text without commas gives a single entry. A null
            // argument throws NullReferenceException; that happens when the requested cell index
            // lies beyond the row's children.
            value.Split(new char[] { ',' }).ToList().ForEach(word =>
            {
                result.Add(word.Trim().Replace("{", "").Replace("}", ""));
            });

            return result;
        }
        #endregion

        #region #MAPI - SHARED - Конвертировать узел ссылок на картинку
        /// <summary>
        /// Finds img tags with a quoted src attribute using a lazy pattern, and turns each one into
        /// a ClashResultImage. Example: &lt;img src="a.jpg" width="10"/&gt; loses its quotes and
        /// splits on spaces into "&lt;img", "src=a.jpg" and "width=10/&gt;". The last two pass the
        /// pairs (src, a.jpg) and (width, 10/&gt;) to ExecuteSet, while "&lt;img" has no '=' and is
        /// skipped. A value containing a space is cut at the space, and text after a second '=' is
        /// ignored.
        /// </summary>
        static List<ClashResultImage> GetDescriptionImages(string text)
        {
            var regex = new Regex(@"<img(.*?)(src="".+?"")(.*?)/>");
            var matches = regex.Matches(text);

            var items = new List<ClashResultImage>();
            foreach (Match match in matches)
            {
                var image = new ClashResultImage();
                var values = match.Value.Replace("\"", "").Split(new char[] { ' ' });
                foreach (var value in values)
                {
                    var props = value.Split(new char[] { '=' });
                    if (props.Length < 2)
                        continue;
                    image.ExecuteSet(props[0], props[1]);
                }

                items.Add(image);
            }

            // Returns an empty list when no tag matches. Callers use either FirstOrDefault or the
            // whole list.
            return items;
        }
        #endregion

        #region #MAPI - SHARED - Округляем полное название файла до значащего Clash Test кода-имени
        /// <summary>
        /// Keeps the first '_'-separated part and appends up to two more, stopping at the first
        /// part that contains a digit. Example: "A_B_C2_D" is cut to "A", "B", "C2", which gives
        /// "A_B" because it stops at "C2". A value without '_' comes back unchanged, and parts
        /// after the third are never considered.
        /// </summary>
        public static string RoundClashTestTile(string value)
        {
            var results = value
                          .Split(new char[] { '_' }) //1_МК - ВК_Сечения ==> [1][МК][ВК][Сечения]
                          .Take(3) //[1][МК][ВК]
                          .ToList();

            string result = results[0]; //[1]

            for (int i = 1; i < results.Count; i++) //[МК][ВК]
            {
                //если в [МК] или [ВК] есть цифры, то выходим
                //1_МК - ВК1_Сечения ==> [1][МК][ВК1][Сечения]
                if (results[i].Any(c => char.IsDigit(c)))
                    break;
                else
                    result += "_" + results[i];
            }
            return result;
        }
        #endregion
    }
}
