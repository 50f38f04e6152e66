/*
 * Wraps Excel COM automation for reading and writing worksheets as lists of strings. An instance
 * holds one Excel.Application in xlApp and, after OpenFile, the current workbook in xlWorkBook.
 * Most instance helpers act on a workbook passed in, while the static entry points build their own
 * McExcel or Excel.Application, do their work, then close and release it. Writing goes through
 * ToSchedule: the file and sheet are first made to exist and saved, then reopened, the sheet is
 * cleared or added, columns are written from row 1, and DesposeWorkBookAndApp closes with saving,
 * which persists the data. Reading goes through GetSheetNames and GetSheetData, which return names
 * in tab order and cell values row by row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Excel = Microsoft.Office.Interop.Excel;
using Quavevia.Revit.UI.Forms;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Each instance owns the Excel process held in xlApp; callers end its use with Close or
    /// DesposeWorkBookAndApp, which quit that process and release the COM references.
    /// </summary>
    public class McExcel
    {
        /// <summary>
        /// Путь к выбранному на диске файлу Excel
        /// </summary>
        public string PathFile { get; set; }
        /// <summary>
        /// Имя листа Excel
        /// </summary>
        public string SheetName { get; set; }

        /// <summary>
        /// Excel.Application
        /// </summary>
        public Excel.Application xlApp = null;
        /// <summary>
        /// Excel.Workbook
        /// </summary>
        public Excel.Workbook xlWorkBook = null;

        /// <summary>
        /// Конструктор
        /// </summary>
        public McExcel()
        {
            // Starting values for an instance built without a file; Open and OpenToSave overwrite
            // PathFile and SheetName after the file dialog.
            PathFile = @"C:\";
            SheetName = "NoName";

            // Tries five ways in turn to get an Excel.Application, each inside the catch of the
            // one before, so the first that succeeds ends the chain and later ones never run.
            try
            {
                xlApp = new Excel.Application();
            }
            catch
            {
                try
                {
                    // Second attempt attaches to an Excel process already registered as running
                    // instead of starting a new one.
                    xlApp = (Excel.Application)Marshal.GetActiveObject("Excel.Application");
                }
                catch
                {
                    try
                    {
                        // Third attempt resolves the COM class through its registered ProgID and
                        // creates it late-bound.
                        Type oExcelType = Type.GetTypeFromProgID("Excel.Application");
                        xlApp = (Excel.Application)Activator.CreateInstance(oExcelType);
                    }
                    catch
                    {
                        try
                        {
                            // Fourth attempt creates the class from a fixed CLSID, bypassing the
                            // ProgID lookup.
                            xlApp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00020813-0000-0000-C000-000000000046")));
                        }
                        catch
                        {
                            try
                            {
                                xlApp = new Excel.Application();
                            }
                            catch
                            {
                                // When every attempt fails, only an error window is shown. The
                                // constructor still returns with xlApp left null, and the failure
                                // surfaces later when OpenFile touches xlApp.DisplayAlerts.
                                CaltatraWindow.ErrorMsg(McLanguage.Get(ResLApp.Ошибка_соединения_с_базой_данных_в_Excel) + "! " + McLanguage.Get(ResLApp.Необходимо_установить_или_переустановить_Excel), "");
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="path_excel">Путь к файлу Excel</param>
        /// <param name="sheetname">Имя листа Excel</param>
        public McExcel(string path_excel, string sheetname)
        {
            // Same acquisition chain as the parameterless constructor; only the stored path and
            // sheet name differ, and no file is opened here.
            PathFile = path_excel;
            SheetName = sheetname;

            try
            {
                xlApp = new Excel.Application();
            }
            catch
            {
                try
                {
                    xlApp = (Excel.Application)Marshal.GetActiveObject("Excel.Application");

                }
                catch
                {
                    try
                    {

                        Type oExcelType = Type.GetTypeFromProgID("Excel.Application");
                        xlApp = (Excel.Application)Activator.CreateInstance(oExcelType);
                    }
                    catch
                    {
                        try
                        {
                            xlApp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00020813-0000-0000-C000-000000000046")));
                        }
                        catch
                        {
                            try
                            {
                                xlApp = new Excel.Application();
                            }
                            catch
                            {
                                CaltatraWindow.ErrorMsg(McLanguage.Get(ResLApp.Ошибка_соединения_с_базой_данных_в_Excel) + "! " + McLanguage.Get(ResLApp.Необходимо_установить_или_переустановить_Excel), "");
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Выбрать файл Excel в открывшемся окне для выбора
        /// </summary>
        /// <returns></returns>
        public static McExcel Open()
        {
            // The instance is created before the dialog because GetSheetNames below opens the
            // chosen file through its xlApp.
            McExcel excel = new McExcel();
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = string.Format(McLanguage.Get(ResLSelections.Выбор_файла), "Excel") + " (*.xls;*.xlsx)|*.xls;*.xlsx";
            DialogResult r = fileDialog.ShowDialog();
            string strFilePath = "";
            // A cancelled dialog leaves strFilePath empty, and the method returns null without
            // further Excel work.
            if (r == DialogResult.OK)
            {
                strFilePath = fileDialog.FileName;
            }
            if (strFilePath == "")
                return null;

            excel.PathFile = strFilePath;
            // Opens the chosen file through excel.xlApp to list its sheets; GetSheetNames closes
            // the workbook again, but the instance keeps its Excel process.
            var SheetNames = GetSheetNames(excel);

            List<string> lstShared = new List<string>();

            // With exactly one sheet there is nothing to choose, so it is taken without showing
            // the selection form.
            if (SheetNames.Count == 1)
            {
                string sheetName = SheetNames[0];
                try
                {
                    excel.SheetName = sheetName;
                    return excel;
                }
                catch { }
            }

            // Otherwise the sheet names are offered in a checked list. Only a confirmed dialog
            // with exactly one checked entry gives a result; zero or several checked entries fall
            // through to null.
            FormChekedList formChekedList = new FormChekedList(McLanguage.Get(ResLSelections.Выбор_листа), "Ok", SheetNames, false, lstShared);
            if (formChekedList.ShowDialog() == true)
            {
                if (formChekedList.LST_CHECKED.Count == 1)
                {
                    string sheetName = formChekedList.LST_CHECKED[0];
                    try
                    {
                        excel.SheetName = sheetName;
                        return excel;
                    }
                    catch { }

                }
            }
            return null;
        }
        /// <summary>
        /// Выбрать файл Excel в открывшемся окне для сохранения
        /// </summary>
        /// <returns></returns>
        public static McExcel OpenToSave()
        {
            // The picker is a save dialog, so the chosen path may not exist yet. GetSheetNames
            // then goes through OpenFile, which adds a new in-memory workbook for a missing file
            // and lists its default sheets.
            McExcel excel = new McExcel();
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = string.Format(McLanguage.Get(ResLSelections.Выбор_файла), "Excel") + " (*.xls;*.xlsx)|*.xls;*.xlsx";
            DialogResult r = fileDialog.ShowDialog();
            string strFilePath = "";
            if (r == DialogResult.OK)
            {
                strFilePath = fileDialog.FileName;
            }
            if (strFilePath == "")
                return null;

            excel.PathFile = strFilePath;
            var SheetNames = GetSheetNames(excel);

            List<string> lstShared = new List<string>();

            // The branches are the reverse of Open: the selection form appears only for more than
            // one sheet, and otherwise the first name is used directly.
            if (SheetNames.Count > 1)
            {
                FormChekedList formChekedList = new FormChekedList(McLanguage.Get(ResLSelections.Выбор_листа), "Ok", SheetNames, false, lstShared);
                if (formChekedList.ShowDialog() == true)
                {
                    if (formChekedList.LST_CHECKED.Count == 1)
                    {
                        string sheetName = formChekedList.LST_CHECKED[0];
                        try
                        {
                            excel.SheetName = sheetName;
                            return excel;
                        }
                        catch { }
                    }
                }
                // A cancelled form, or a selection of other than one sheet, ends here with null
                // rather than falling back to the first sheet.
                return null;
            }
            else
            {
                string sheetName = SheetNames[0];
                try
                {
                    excel.SheetName = sheetName;
                    return excel;
                }
                catch { }
            }
            return null;
        }
        /// <summary>
        /// Открыть файл Excel
        /// </summary>
        /// <param name="FileName">Путь к файлу</param>
        /// <param name="SheetName">Имя листа</param>
        /// <returns></returns>
        public static McExcel Open(string FileName, string SheetName)
        {
            // Construction only acquires Excel and stores the path and sheet name; the file itself
            // is opened later, for example by ToSchedule(McExcel, ...) through OpenFile.
            try
            {
                return new McExcel(FileName, SheetName);
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// Закрыть файл Excel
        /// </summary>
        /// <param name="excel"></param>
        public static void Close(McExcel excel)
        {
            // Any exception, including one from a null argument, is swallowed, so Close never
            // throws.
            try
            {
                excel.DesposeWorkBookAndApp();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Получить список имен листов файла Excel
        /// </summary>
        /// <param name="excel"></param>
        /// <returns></returns>
        public static List<string> GetSheetNames(McExcel excel)
        {
            Excel.Application oExcel = new Excel.Application();
            Excel.Workbook xlWorkBook = null;

            List<string> SheetNames = new List<string>();

            try
            {
                // OpenFile uses the passed instance's xlApp and also stores the workbook in that
                // instance's xlWorkBook field.
                xlWorkBook = excel.OpenFile(excel.PathFile);
                Excel.Sheets sheets = (xlWorkBook.Worksheets);
                // Worksheet indexes in the COM collection start at 1, so the loop runs from 1 to
                // Count inclusive and yields names in tab order. A failure part way returns the
                // names read so far.
                for (int i = 1; i <= xlWorkBook.Worksheets.Count; i++)
                {
                    var worksheet = (Excel.Worksheet)sheets[i];
                    SheetNames.Add(worksheet.Name);
                }
            }
            catch
            {
            }
            // The workbook is closed without saving, and the null check covers an OpenFile
            // failure; the instance's Excel process is left running for the caller.
            xlWorkBook?.Close(false);
            return SheetNames;
        }
        /// <summary>
        /// Получить список имен листов файла Excel
        /// </summary>
        /// <param name="excel_path"></param>
        /// <returns></returns>
        public static List<string> GetSheetNames(string excel_path)
        {
            Excel.Application oExcel = new Excel.Application();
            Excel.Workbook xlWorkBook = null;
            // A throwaway instance supplies the Excel process for OpenFile; McExcel.Close closes
            // and releases it before the method returns.
            McExcel excel = new McExcel();

            List<string> SheetNames = new List<string>();

            try
            {
                xlWorkBook = excel.OpenFile(excel_path);
                Excel.Sheets sheets = (xlWorkBook.Worksheets);
                for (int i = 1; i <= xlWorkBook.Worksheets.Count; i++)
                {
                    var worksheet = (Excel.Worksheet)sheets[i];
                    SheetNames.Add(worksheet.Name);
                }
            }
            catch
            {
            }
            // Close goes through DesposeWorkBookAndApp, which closes the workbook with SaveChanges
            // set to true.
            McExcel.Close(excel);
            return SheetNames;
        }
        /// <summary>
        /// Получить данные из поля таблицы
        /// </summary>
        /// <param name="excel_path">Путь к файлу Excel</param>
        /// <param name="SheetName">Имя листа</param>
        /// <param name="lst_width">Ширина колонок</param>
        /// <returns></returns>
        public static List<List<string>> GetSheetData(string excel_path, string SheetName, out List<double> lst_width)
        {
            // lst_width is assigned first, so the out parameter is set even when reading fails and
            // an empty list comes back.
            lst_width = new List<double>();

            Excel.Application oExcel = new Excel.Application();
            // Opening the file and looking up the sheet by name sit outside the try, so a missing
            // file or an unknown sheet name throws to the caller.
            Excel.Workbook oBook = oExcel.Workbooks.Open(excel_path);

            Excel.Worksheet worksheet = oBook.Worksheets[SheetName];

            List<List<string>> lst_data = new List<List<string>>();

            try
            {
                //попробуем через ячейки
                int last_row = worksheet.Cells.Find("*", Type.Missing, Type.Missing, Type.Missing, Excel.XlSearchOrder.xlByRows, Excel.XlSearchDirection.xlPrevious, false, Type.Missing, Type.Missing).Row;
                // Together with the row search above, this backward Find by columns gives the last
                // used column. On an empty sheet Find returns nothing, the property access throws,
                // and the catch leaves the result empty.
                int last_column = worksheet.Cells.Find("*", Type.Missing, Type.Missing, Type.Missing, Excel.XlSearchOrder.xlByColumns, Excel.XlSearchDirection.xlPrevious, false, Type.Missing, Type.Missing).Column;

                int last_r = last_row;

                // Reads the block from A1 to the last used cell in one call. Example: last_column
                // 3 gives GetRangeItem(3) = A, B, C, whose last item is C, and last_row 10 gives
                // the address A1:C10.
                object value = worksheet.Range["A1:" + GetRangeItem(last_column).Last() + last_r.ToString()].Value;
                // A one-cell range returns a single value instead of an array, so it is wrapped in
                // a 1x1 array with lower bounds of 1, matching the 1-based arrays Excel returns
                // for larger ranges.
                object[,] values = value as object[,] ?? (object[,])Array.CreateInstance(typeof(object), new[] { 1, 1 }, new[] { 1, 1 });
                if (!(value is object[,])) values[1, 1] = value;

                // Because the array is 1-based, GetUpperBound gives the row and column counts
                // directly, e.g. 10 and 3 for A1:C10.
                int nRows = values.GetUpperBound(0);
                int nCols = values.GetUpperBound(1);

                for (int j = 1; j <= nCols; j++)
                {
                    // Widths are read from the sheet's first nCols columns, in Excel's
                    // column-width units.
                    lst_width.Add(worksheet.Columns[j].ColumnWidth);
                }

                for (int i = 1; i <= nRows; i++)
                {
                    try
                    {
                        List<string> lst_row = new List<string>();
                        for (int j = 1; j <= nCols; j++)
                        {
                            try
                            {
                                // Empty cells come back as null and become empty strings, so each
                                // row has one entry per column.
                                if (values[i, j] != null)
                                    lst_row.Add(values[i, j].ToString());
                                else
                                    lst_row.Add("");
                            }
                            catch { }
                        }
                        lst_data.Add(lst_row);
                    }
                    catch { }
                }
                // The widths list is cut to the number of values in the first row so both lists
                // line up.
                int nColsRead = lst_data[0].Count;
                lst_width = lst_width.Take(nColsRead).ToList();
            }
            catch
            {

            }
            oBook.Close(false);
            // Quit ends the Excel process started for this call.
            oExcel.Quit();
            return lst_data;
        }

        private List<string> rangeToList(Excel.Range inputRng)
        {
            // Value2 returns cell values without currency or date conversion. The cast needs a
            // range of more than one cell, since a single cell does not yield an array.
            object[,] values = (object[,])inputRng.Value2;
            // Enumerating a 2D array visits elements row by row, so a range A1:B2 gives A1, B1,
            // A2, B2.
            var ColList = System.Linq.Enumerable.Cast<object>(values).ToList();
            // Convert.ToString turns null cells into empty strings.
            var rv = ColList.ConvertAll(x => Convert.ToString(x));
            return rv;
        }
        /// <summary>
        /// Получить диапазон для открывающегося окне
        /// </summary>
        /// <param name="ws">Excel.Worksheet</param>
        /// <returns></returns>
        public List<List<string>> GetRange(Excel.Worksheet ws)
        {
            // Reads from row 1 downward until the first row whose column A is empty, so a blank
            // cell in column A ends the scan even if later rows hold data.
            int i = 1;

            List<List<string>> lst_range = new List<List<string>>();
            while (ws.Range["A" + i.ToString()].Value2 != null)
            {
                List<string> lst_range1 = new List<string>();
                // Each row gets one entry per column from A to Z, 26 in all; columns beyond Z are
                // not read.
                for (char c = 'A'; c <= 'Z'; c++)
                {
                    var range = ws.Range[c.ToString() + i];
                    if (range != null)
                    {
                        // Convert.ToString yields an empty string for an empty cell, so the column
                        // positions stay intact.
                        lst_range1.Add(Convert.ToString((object)range.Value2));
                    }
                }
                lst_range.Add(lst_range1);
                i++;
            }

            return lst_range;
        }

        /// <summary>
        /// Получить имя листа по виду, если имя листа до 30 знаков, то имя, если больше то имя порезано и добавлен Id
        /// </summary>
        /// <param name="vs"></param>
        /// <returns></returns>
        public static string GetSheetNameBy(Autodesk.Revit.DB.ViewSchedule vs)
        {
            // The sheet name is built from the schedule name, passed through
            // McString.RevitSymbolsValid with '_', and the id text from
            // CaltatraConverter.ToIdLink, joined by a space.
            string name = McString.RevitSymbolsValid(vs.Name, '_');
            string id_string = CaltatraConverter.ToIdLink(vs);

            // Example: name Spec and id 123 give Spec 123, which is 8 characters and is kept
            // whole.
            if ((name + " " + id_string).Count() <= 30)
            {
                name += " " + id_string;
            }
            else
            {
                // Otherwise the name is cut to 30 minus the id length before the space and id are
                // added. With a 40-character name and a 6-character id this keeps 24 characters,
                // giving 24 + 1 + 6 = 31, and the id is kept intact.
                name = name.Substring(0, 30 - id_string.Count()) + " " + id_string;
            }

            return name;
        }

        /// <summary>
        /// Получить имя листа по имени оборудования, если имя листа до 30 знаков, то имя, если больше, то имя порезано до 30 знаков
        /// </summary>
        /// <param name="table_name"></param>
        /// <returns></returns>
        public static string GetSheetNameBy(string table_name)
        {
            string name = McString.RevitSymbolsValid(table_name, '_');

            // Longer names keep only their first 30 characters; a 45-character name becomes its
            // first 30.
            if (name.Count() > 30)
            {
                name = name.Substring(0, 30);
            }

            return name;
        }

        /// <summary>
        /// Записать лист в excel
        /// </summary>
        /// <param name="excel_path"></param>
        /// <param name="SheetName"></param>
        /// <param name="lst_vals"></param>
        /// <returns></returns>
        public static string ToSchedule(string excel_path, string SheetName, List<List<string>> lst_vals)
        {
            // Writes without merged ranges or cell colors; lst_vals holds one inner list per
            // column, as in the five-argument overload.
            return ToSchedule(excel_path, SheetName, lst_vals, new List<string> { }, new List<McCell> { });
        }
        /// <summary>
        /// Записать лист в excel
        /// </summary>
        /// <param name="excel_path"></param>
        /// <param name="SheetName"></param>
        /// <param name="lst_vals"></param>
        /// <returns></returns>
        public static string ToSchedule(string excel_path, string SheetName, List<List<string>> lst_vals, List<McCell> lst_cells)
        {
            // Same as the five-argument overload with no merged ranges.
            return ToSchedule(excel_path, SheetName, lst_vals, new List<string> { }, lst_cells);
        }


        /// <summary>
        /// Открыть файл Excel. Если открыт в другом приложении, то будет открыт только для чтения
        /// </summary>
        /// <param name="filePath">Путь к файлу Excel (Если не существует, то создаётся)</param>
        /// <returns></returns>
        public Excel.Workbook OpenFile(string filePath)
        {
            try
            {
                // Setting DisplayAlerts is the first use of xlApp, so a constructor that could not
                // get Excel shows up here as an Exception with a fixed message. With alerts off,
                // Excel does not stop on its own prompts.
                xlApp.DisplayAlerts = false;
            }
            catch
            {
                throw new Exception("Не удалось загрузить библиотеки Excel. Необходимо переустановить MS Office!");
            }

            object misValue = Missing.Value;

            var fiExcel = new FileInfo(filePath);

            // A missing file is not created on disk here: a new in-memory workbook is added, and
            // it gets a path only when saved.
            if (!fiExcel.Exists)
            {
                xlWorkBook = xlApp.Workbooks.Add(misValue);
            }
            else
            {
                // An existing file is opened with ReadOnly set to false; callers test the returned
                // workbook's ReadOnly property to detect that Excel opened it read-only anyway.
                xlWorkBook = xlApp.Workbooks.Open(filePath, 0, false, 5, "", "", true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
            }

            // The workbook is also kept in xlWorkBook so the parameterless DesposeWorkBookAndApp
            // can close it later.
            return xlWorkBook;
        }
        /// <summary>
        /// Получить диапазон ячеек
        /// </summary>
        /// <param name="column">Количество колонок</param>
        /// <returns></returns>
        internal static List<string> GetRangeItem(int column)
        {
            // Returns the column letters for the first column columns. Example: column 3 gives A,
            // B, C.
            List<string> ranges = new List<string>();
            List<string> _items = new List<string>()
            {
                "A","B","C","D","E","F","G","H","I","J","K","L","M","N","O","P","Q","R","S","T","U","V","W","X","Y","Z"
            };
            ranges.AddRange(_items);
            // Below 26, single letters are enough. At exactly 26 the check fails and the
            // two-letter list is built, but the first 26 items are still A to Z.
            if (ranges.Count > column)
            {
                return ranges.GetRange(0, column);
            }
            // The two-letter names AA to ZZ follow in order, for 26 + 676 = 702 names. Column 28
            // gives A to Z, then AA and AB; a count above 702 makes GetRange throw.
            foreach (var item1 in _items)
            {
                foreach (var item2 in _items)
                {
                    ranges.Add(item1 + item2);
                }
            }
            return ranges.GetRange(0, column);
        }
        /// <summary>
        /// Запись листа в Excel
        /// </summary>
        /// <param name="excel_path">Путь к файлу Excel</param>
        /// <param name="SheetName">Имя листа файлу Excel. Если оно не существует, то создаётся</param>
        /// <param name="lst_vals">Данные для записи</param>
        /// <returns></returns>
        public static string ToSchedule(string excel_path, string SheetName, List<List<string>> lst_vals, List<string> lst_merged, List<McCell> lst_cells)
        {
            Excel.Worksheet worksheet = null;
            try
            {
                // Makes sure the file and sheet exist on disk, using a separate Excel process,
                // before editing; a failure here is only logged and the method carries on.
                WorkWithExcel(excel_path, SheetName);
            }
            catch (Exception ex)
            {
                NLogU.SetLogger("Excel:" + ex.Message);
            }

            McExcel excel = new McExcel();
            // Reopens the file in a new instance whose xlApp and xlWorkBook are later closed by
            // DesposeWorkBookAndApp.
            var xlWorkBook = excel.OpenFile(excel_path);
            // A read-only workbook, as when another application holds the file, stops the method:
            // everything is released and a message naming the path is returned instead of writing.
            if (xlWorkBook.ReadOnly)
            {
                excel.DesposeWorkBookAndApp();
                return McLanguage.Get(ResLSelections.Файл_занят_другим_приложением) + "!" + McLanguage.Get(ResLSelections.Для_редактирования_необходимо_закрыть_файл) + ":" + excel_path;
            }

            worksheet = excel.GetSheet(xlWorkBook, SheetName);

            if (worksheet == null)
            {
                worksheet = excel.AddSheetAfter(xlWorkBook, SheetName);
            }
            else
            {
                // An existing sheet keeps its formatting and merged areas; only cell contents are
                // cleared before the new data is written.
                worksheet.Cells.ClearContents();
            }

            // lst_vals is column-major: each inner list becomes one column, written downward from
            // row 1. Example: three lists go to A1, B1 and C1.
            var count_col = lst_vals.Count;
            var lst_ranges = GetRangeItem(count_col);
            int count = 0;
            foreach (var line in lst_ranges)
            {
                if (count_col > count)
                {
                    try
                    {
                        // A failure writing one column is swallowed, and the remaining columns are
                        // still written.
                        AddListToColumn(excel, worksheet, line.ToUpper() + "1", lst_vals[count], "");

                    }
                    catch
                    {

                    }
                }
                count++;
            }


            //Объединяем ячейки
            foreach (var merge in lst_merged)
            {
                // Each merge entry gives two corners as row,column;row,column with 1-based
                // numbers; for example 1,1;1,3 merges A1:C1. An entry without a semicolon throws
                // here, before the try, and propagates to the caller; unparsable numbers are
                // caught below.
                var lst_merge_helper = merge.Split(';').ToList();
                var lst_cel_1 = lst_merge_helper[0].Split(',').ToList();
                var lst_cel_2 = lst_merge_helper[1].Split(',').ToList();

                try
                {
                    Excel.Range range = worksheet.Range[
                        worksheet.Cells[int.Parse(lst_cel_1[0]), int.Parse(lst_cel_1[1])], 
                        worksheet.Cells[int.Parse(lst_cel_2[0]), int.Parse(lst_cel_2[1])]
                        ];
                    // Merging keeps only the upper-left value in Excel, and the merged cell is
                    // then centered vertically.
                    range.Merge();
                    range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                }
                catch
                {

                }


            }

            //выделяем ячейки
            foreach (var cell in lst_cells)
            {
                try
                {
                    // McCell row and column ids are 0-based, hence the +1. ColorTranslator.ToOle
                    // gives the color value that Interior.Color takes.
                    worksheet.Cells[cell.RowId + 1, cell.ColumnId + 1].Interior.Color = System.Drawing.ColorTranslator.ToOle(cell.BackGroundColor);
                }
                catch
                {

                }

            }

            // The data reaches the file only here: the workbook is closed with SaveChanges set to
            // true, then Excel quits and the references are released.
            excel.DesposeWorkBookAndApp();

            // An empty string means success; the only other return is the text for a read-only
            // workbook.
            return "";
        }
        /// <summary>
        /// Запись листа в Excel
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="lst_vals"></param>
        /// <returns></returns>
        public static string ToSchedule(McExcel excel, List<List<string>> lst_vals)
        {
            // Uses the instance's own path, sheet name and Excel process instead of starting new
            // ones. The block below repeats WorkWithExcel on excel.xlApp, creating and saving the
            // file and sheet without quitting Excel.
            string excel_path = excel.PathFile;
            string SheetName = excel.SheetName;

            Excel.Worksheet worksheet = null;

            Excel.Workbook xlWorkBook = null;
            object misValue = Missing.Value;
            try
            {
                var fiExcel = new FileInfo(excel_path);

                Excel.Workbook workbook = null;
                bool IsCreating = false;
                // IsCreating ends up true when the file already existed, so an existing file is
                // saved in place and a new workbook goes through SaveAs.
                if (!fiExcel.Exists)
                {
                    workbook = excel.xlApp.Workbooks.Add(misValue);
                    IsCreating = false;
                }
                else
                {
                    workbook = excel.xlApp.Workbooks.Open(excel_path, 0, false, 5, "", "", true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
                    IsCreating = true;
                }

                bool WorksheetHas = false;
                // Names compare exactly, case included; a missing sheet is added after the last
                // one.
                foreach (Excel.Worksheet worksheetHave in workbook.Worksheets)
                {
                    if (worksheetHave.Name == SheetName)
                    {
                        WorksheetHas = true;
                    }
                }
                if (!WorksheetHas)
                {
                    ((Excel.Worksheet)workbook.Worksheets.Add(misValue, workbook.Worksheets[workbook.Worksheets.Count], misValue, misValue)).Name = SheetName;
                }

                if (IsCreating)
                {
                    workbook.Save();
                }
                else
                {
                    // The format follows the path: a path containing .xlsx anywhere is saved as an
                    // Open XML workbook, and any other as xlWorkbookNormal.
                    if (excel_path.Contains(".xlsx"))
                    {
                        workbook.SaveAs(excel_path, Excel.XlFileFormat.xlOpenXMLWorkbook, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive, misValue, misValue, misValue, misValue, misValue);
                    }
                    else
                    {
                        workbook.SaveAs(excel_path, Excel.XlFileFormat.xlWorkbookNormal, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive, misValue, misValue, misValue, misValue, misValue);
                    }
                }
                xlWorkBook = workbook;

                // Any failure in this preparation is swallowed, and the reopen below still
                // proceeds.
                workbook.Close(true, misValue, misValue);
            }
            catch
            {

            }

            // Reopening goes through OpenFile so the workbook lands in excel.xlWorkBook, which
            // DesposeWorkBookAndApp later closes.
            xlWorkBook = excel.OpenFile(excel_path);
            if (xlWorkBook.ReadOnly)
            {
                excel.DesposeWorkBookAndApp();
                return McLanguage.Get(ResLSelections.Файл_занят_другим_приложением) + "!" + McLanguage.Get(ResLSelections.Для_редактирования_необходимо_закрыть_файл) + ":" + excel_path;
            }

            worksheet = excel.GetSheet(xlWorkBook, SheetName);

            if (worksheet == null)
            {
                worksheet = excel.AddSheetAfter(xlWorkBook, SheetName);
            }
            else
            {
                worksheet.Cells.ClearContents();
            }

            // Same column-major writing as the five-argument overload, without merges or colors.
            var count_col = lst_vals.Count;
            var lst_ranges = GetRangeItem(count_col);
            int count = 0;
            foreach (var line in lst_ranges)
            {
                if (count_col > count)
                {
                    try
                    {
                        AddListToColumn(excel, worksheet, line.ToUpper() + "1", lst_vals[count], "");

                    }
                    catch
                    {

                    }
                }
                count++;
            }

            // Closing with SaveChanges true persists the data and also quits the instance's Excel,
            // so the McExcel passed in cannot do Excel work afterwards.
            excel.DesposeWorkBookAndApp();

            return "";
        }

        #region XL
        ///<summary>Add the specified worksheet to the specified worksheet collection just after the previous worksheet.</summary> 
        public Excel.Worksheet AddSheetAfter(Excel.Workbook xlWorkBook, string Name)
        {
            object misValue = Missing.Value;
            // The new sheet goes after the current last sheet, so it ends up last in tab order.
            Excel.Worksheet exWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(misValue, xlWorkBook.Worksheets[xlWorkBook.Worksheets.Count], misValue, misValue);
            // An empty name keeps the default name Excel gave the sheet.
            if (Name != "")
            {
                exWorkSheet.Name = Name;
            }
            return exWorkSheet;
        }
        /// <summary>
        /// Delete sheet by name
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <param name="Name"></param>
        public void DeleteSheet(Excel.Workbook xlWorkBook, string Name)
        {
            // Requires a sheet with exactly this name; GetSheet returns null when none matches.
            Excel.Worksheet exWorkSheet = GetSheet(xlWorkBook, Name);
            exWorkSheet.Delete();
        }
        /// <summary>
        /// Delete sheet by index (from 1)
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <param name="index"></param>
        public void DeleteSheet(Excel.Workbook xlWorkBook, int index)
        {

            // Indexes are 1-based; an index above the sheet count does nothing.
            if (xlWorkBook.Worksheets.Count >= index)
            {
                Excel.Worksheet exWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[index];
                exWorkSheet.Delete();
            }
        }
        /// <summary>
        /// Save file exsel path is =_path
        /// </summary>
        /// <param name="xlWorkBook"></param>
        public void Save(Excel.Workbook xlWorkBook)
        {
            object misValue = Missing.Value;
            // FullName gives the workbook's current path. A new workbook's FullName points to no
            // existing file, so it goes through SaveAs in the xlWorkbookNormal format.
            string filePath = xlWorkBook.FullName;
            if (System.IO.File.Exists(filePath))
            {
                xlWorkBook.Save();
            }
            else
            {
                xlWorkBook.SaveAs(filePath, Excel.XlFileFormat.xlWorkbookNormal, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive, misValue, misValue, misValue, misValue, misValue);
            }
            // After saving, the workbook is closed, this instance's Excel quits and both
            // references are released, so the instance can do no more Excel work.
            xlWorkBook.Close(true, misValue, misValue);
            xlApp.Quit();
            releaseObject(xlWorkBook);
            releaseObject(xlApp);
        }
        /// <summary>
        /// Save file exsel path is =_path
        /// </summary>
        /// <param name="xlWorkBook"></param>
        public void Save(Excel.Workbook xlWorkBook, string filePath)
        {
            object misValue = Missing.Value;
            // When a file already exists at filePath, Save is used; otherwise SaveAs writes to
            // filePath in the xlWorkbookNormal format.
            if (System.IO.File.Exists(filePath))
            {
                xlWorkBook.Save();
            }
            else
            {
                xlWorkBook.SaveAs(filePath, Excel.XlFileFormat.xlWorkbookNormal, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive, misValue, misValue, misValue, misValue, misValue);
            }
            // Ends the same way as the other Save: close, quit and release.
            xlWorkBook.Close(true, misValue, misValue);
            xlApp.Quit();
            releaseObject(xlWorkBook);
            releaseObject(xlApp);
        }
        /// <summary>
        /// Get sheet very simple. Need exist sheet!
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <param name="indexsheet"></param>
        /// <returns></returns>
        public Excel.Worksheet GetSheet(Excel.Workbook xlWorkBook, int indexsheet)
        {
            // The index is 1-based; null comes back when it is above the sheet count.
            if (xlWorkBook.Worksheets.Count >= indexsheet)
            {
                return (Excel.Worksheet)xlWorkBook.Worksheets[indexsheet];
            }
            return null;
        }
        /// <summary>
        /// Set new name exsample sheet appplication
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <param name="indexsheet"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        public Excel.Worksheet RenameSheet(Excel.Workbook xlWorkBook, int indexsheet, string Name)
        {
            // Same bounds rule as GetSheet by index: null when out of range, otherwise the renamed
            // sheet.
            if (xlWorkBook.Worksheets.Count >= indexsheet)
            {
                Excel.Worksheet exWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[indexsheet];
                exWorkSheet.Name = Name;
                return exWorkSheet;
            }
            return null;
        }
        /// <summary>
        /// Get sheet from name
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <param name="name"></param>
        public Excel.Worksheet GetSheet(Excel.Workbook xlWorkBook, string name)
        {
            Excel.Worksheet exWorkSheet;
            // Linear scan with an exact, case-sensitive comparison; the first match is returned,
            // or null when none matches.
            for (int i = 1; i <= xlWorkBook.Worksheets.Count; i++)
            {
                exWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[i];
                if (exWorkSheet.Name == name)
                {
                    return exWorkSheet;
                }
            }
            return null;
        }
        /// <summary>
        /// Copy index sheet by name
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <param name="name"></param>
        public void CopySheetAfter(Excel.Workbook xlWorkBook, string name)
        {
            object misValue = Missing.Value;
            Excel.Worksheet exWorkSheet;
            // Each sheet with a matching name is copied to after the last sheet. The loop reads
            // Count on each pass, so it also walks over the copies appended along the way.
            for (int i = 1; i <= xlWorkBook.Worksheets.Count; i++)
            {
                exWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[i];
                if (exWorkSheet.Name == name)
                {
                    exWorkSheet.Copy(misValue, xlWorkBook.Worksheets[xlWorkBook.Worksheets.Count]);
                }
            }
        }
        /// <summary>
        /// Copy index sheet by number sheet
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <param name="NumberSheet"></param>
        public void CopySheetAfter(Excel.Workbook xlWorkBook, int NumberSheet)
        {
            object misValue = Missing.Value;
            // Position is 1-based; the copy is placed after the last sheet.
            Excel.Worksheet exWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[NumberSheet];
            exWorkSheet.Copy(misValue, xlWorkBook.Worksheets[xlWorkBook.Worksheets.Count]);
        }
        /// <summary>
        /// Get count sheets
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <returns></returns>
        public int GetSheetsCount(Excel.Workbook xlWorkBook)
        {
            return xlWorkBook.Worksheets.Count;
        }
        /// <summary>
        /// Get sheets names
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <returns></returns>
        public List<string> GetSheetsNames(Excel.Workbook xlWorkBook)
        {
            List<string> li = new List<string>();
            // Names are collected in tab order, from index 1 to Count.
            int i = xlWorkBook.Worksheets.Count;
            Excel.Worksheet exWorkSheet;
            for (int s = 1; s <= i; s++)
            {
                exWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[s];
                li.Add(exWorkSheet.Name);
            }
            return li;
        }
        /// <summary>
        /// Get sheets 
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <returns></returns>
        public List<Excel.Worksheet> GetSheets(Excel.Workbook xlWorkBook)
        {
            List<Excel.Worksheet> li = new List<Excel.Worksheet>();
            // Same walk as GetSheetsNames, but returns the worksheet objects, which stay bound to
            // the workbook's Excel process.
            int i = xlWorkBook.Worksheets.Count;
            Excel.Worksheet exWorkSheet;
            for (int s = 1; s <= i; s++)
            {
                exWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[s];
                li.Add(exWorkSheet);
            }
            return li;
        }
        /// <summary>
        /// Add new sheet
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        public Excel.Worksheet AddSheet(Excel.Workbook xlWorkBook, string Name)
        {
            object misValue = Missing.Value;
            // With all position arguments missing, Excel inserts the new sheet before the active
            // sheet, not at the end.
            Excel.Worksheet exWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(misValue, misValue, misValue, misValue);
            exWorkSheet.Name = Name;
            return exWorkSheet;
        }
        /// <summary>
        /// Add new sheet at end
        /// </summary>
        /// <param name="xlWorkBook"></param>
        /// <param name="xlWorkSheet"></param>
        public void AddSheetAfter(Excel.Workbook xlWorkBook, Excel.Worksheet xlWorkSheet)
        {
            object misValue = Missing.Value;
            xlWorkBook.Worksheets.Add(xlWorkSheet, xlWorkBook.Worksheets[xlWorkBook.Worksheets.Count], misValue, misValue);
        }
        #endregion
        #region Приватные функции EXCEL
        /// <summary>
        /// Writes a list downward from the given address with no number format.
        /// </summary>
        private static void AddListToColumn(McExcel exel, Excel.Worksheet ws, string column, List<string> lst)
        {
            AddListToColumn(exel, ws, column, lst, "");
        }
        /// <summary>
        /// Splits the address into letters and row digits, e.g. C5 into C and 5, and writes lst
        /// down that column starting at that row. A one-character address is taken as a column
        /// letter at row 1.
        /// </summary>
        private static void AddListToColumn(McExcel exel, Excel.Worksheet ws, string column, List<string> lst, string numberFormat)
        {
            //https://msdn.microsoft.com/en-us/library/kkkhxhta.aspx

            string number = "1";
            string chars = "A";

            // Digits and non-digits are separated wherever they occur in the string; an address
            // with no digits keeps row 1.
            if (column.Count() > 1)
            {
                if (column.Where(c => char.IsDigit(c)).Count() > 0)
                {
                    number = String.Join("", column.Where(c => char.IsDigit(c)));
                }
                chars = String.Join("", column.Where(c => !char.IsDigit(c)));
            }
            else
            {
                chars = column[0].ToString();
            }


            Array arrays = ListStringToArrayCloumn(lst);
            // The end row is the start row plus the list length minus one, so C1 with 5 items
            // gives C1:C5. The row goes through Convert.ToInt16, so rows above 32767 throw.
            exel.SetRangeCellPirog(ws, chars + number, chars + (lst.Count + Convert.ToInt16(number) - 1).ToString(), arrays, numberFormat);
        }


        /// <summary>
        /// Builds a zero-based n x 1 string array with one row per list item, the shape of a single
        /// column of cells for the Value2 assignment.
        /// </summary>
        private static Array ListStringToArrayCloumn(List<string> lst)
        {
            Array myvalues = Array.CreateInstance(typeof(string), lst.Count, 1);
            for (int i = 0; i < lst.Count; i++)
            {
                myvalues.SetValue(lst[i], i, 0);
            }
            return myvalues;
        }
        /// <summary>
        /// Writes the whole array in one call, then sizes the columns to fit; xy1 and xy2 are the
        /// corner addresses.
        /// </summary>
        private void SetRangeCellPirog(Excel.Worksheet xlWorkSheet, string xy1, string xy2, Array array, string numberFormat)
        {
            Excel.Range range = xlWorkSheet.get_Range(xy1, xy2);

            range.Columns.Value2 = array;

            // AutoFit applies to whole columns, so existing content elsewhere in those columns
            // also affects the width.
            range.EntireColumn.AutoFit();
            // With a number format given, each cell whose text parses as a double under the
            // current culture becomes a number in that format; other cells stay text.
            if (numberFormat != "")
            {
                foreach (Excel.Range cell in range.Cells)
                {
                    double value;
                    if (Double.TryParse(cell.Value2, out value))
                    {
                        cell.NumberFormat = numberFormat;
                        cell.Value2 = value;
                    }
                }
            }
        }


        /// <summary>
        /// Создаёт файл Excel и лист, если их нет
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="sheetName"></param>
        private static void WorkWithExcel(string filePath, string sheetName)
        {

            // Uses its own Excel process, separate from any McExcel instance, and quits it at the
            // end.
            Excel.Application oExcel = new Excel.Application();
            object misValue = Missing.Value;

            var fiExcel = new FileInfo(filePath);

            Excel.Workbook workbook = null;
            // IsCreating is true when the file exists: existing files are saved in place, and new
            // workbooks are saved to filePath with SaveAs.
            bool IsCreating = false;
            if (!fiExcel.Exists)
            {
                workbook = oExcel.Workbooks.Add(misValue);
                IsCreating = false;
            }
            else
            {
                workbook = oExcel.Workbooks.Open(filePath, 0, false, 5, "", "", true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
                IsCreating = true;
            }



            bool WorksheetHas = false;
            // Sheet names are compared exactly, case included.
            foreach (Excel.Worksheet worksheetHave in workbook.Worksheets)
            {
                if (worksheetHave.Name == sheetName)
                {
                    WorksheetHas = true;
                }
            }
            if (!WorksheetHas)
            {
                ((Excel.Worksheet)workbook.Worksheets.Add(misValue, workbook.Worksheets[workbook.Worksheets.Count], misValue, misValue)).Name = sheetName;
            }




            if (IsCreating)
            {
                workbook.Save();
            }
            else
            {
                // Paths containing .xlsx anywhere get the Open XML format; others get
                // xlWorkbookNormal.
                if (filePath.Contains(".xlsx"))
                {
                    workbook.SaveAs(filePath, Excel.XlFileFormat.xlOpenXMLWorkbook, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive, misValue, misValue, misValue, misValue, misValue);
                }
                else
                {
                    workbook.SaveAs(filePath, Excel.XlFileFormat.xlWorkbookNormal, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive, misValue, misValue, misValue, misValue, misValue);
                }
            }

            // Closing with SaveChanges true after the save above, then quitting and releasing,
            // leaves no Excel process from this call.
            workbook.Close(true, misValue, misValue);
            oExcel.Quit();
            releaseObject(workbook);
            releaseObject(oExcel);
        }

        private static void releaseObject(object obj)
        {
            try
            {
                // Decrements the runtime-callable wrapper's reference count so Excel can exit once
                // no references remain; failures are written to the console.
                Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                Console.Write("Exception Occured while releasing object " + ex.ToString());
            }
            finally
            {
                // GC.Collect runs in finally, after success or failure, to collect wrappers that
                // are no longer referenced.
                GC.Collect();
            }
        }


        /// <summary>
        /// Закрытие книги и приложения
        /// </summary>
        /// <param name="xlApp"></param>
        /// <param name="xlWorkBook"></param>
        public void DesposeWorkBookAndApp(Excel.Application xlApp, Excel.Workbook xlWorkBook)
        {
            object misValue = Missing.Value;
            // Closes with SaveChanges true, then quits and releases both objects; the arguments
            // need not be this instance's fields.
            xlWorkBook.Close(true, misValue, misValue);
            xlApp.Quit();
            releaseObject(xlWorkBook);
            releaseObject(xlApp);
        }
        /// <summary>
        /// Закрытие книги и приложения каноничный способ
        /// </summary>
        public void DesposeWorkBookAndApp()
        {
            // Each step has its own try, so a null or already closed workbook does not stop Excel
            // from quitting or the references from being released.
            try
            {
                object misValue = Missing.Value;
                // SaveChanges is true, so this close writes to disk the changes made since
                // OpenFile.
                xlWorkBook.Close(true, misValue, misValue);
            }
            catch
            {

            }

            try
            {
                xlApp.Quit();
            }
            catch
            {

            }

            try
            {
                releaseObject(xlWorkBook);
            }
            catch
            {

            }
            try
            {
                releaseObject(xlApp);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Закрытие книги
        /// </summary>
        /// <param name="xlWorkBook"></param>
        public void DesposeWorkBookAndApp(Excel.Workbook xlWorkBook)
        {
            // Closes and releases only the workbook, saving changes; the Excel process keeps
            // running.
            object misValue = Missing.Value;
            xlWorkBook.Close(true, misValue, misValue);
            releaseObject(xlWorkBook);
        }
        /// <summary>
        /// Закрытие листа
        /// </summary>
        /// <param name="xlWorkSheet"></param>
        public void DesposeWorkSheet(Excel.Worksheet xlWorkSheet)
        {
            // Releases only the COM wrapper; the sheet stays in its workbook.
            releaseObject(xlWorkSheet);
        }
        #endregion
    }

}
