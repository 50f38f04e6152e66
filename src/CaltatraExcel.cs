/*
 * Extension methods that move table data between an McExcel sheet and McRow/McCell rows. SetRows
 * regroups the row values into one list per column and passes them to McExcel.ToSchedule,
 * returning its message. GetRows reads the sheet through McExcel.GetSheetData and wraps each value
 * in a cell sized from the sheet's column widths. CreateViewSchedule sends those rows to
 * CaltatraRow.ExportToSchedule.
 */
using Autodesk.Revit.DB;
using Quavevia.Revit.DB;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;


namespace Quavevia.Revit.DB
{
    public static class CaltatraExcel
    {
        public static void SetRows(this McExcel excel, List<McRow> rows, out string message)
        {
            message = "";

            if (rows.Count == 0)
            {
                return;
            }

            List<List<string>> result = new List<List<string>>();

            // The column count comes from the first row, so every row needs at least that many
            // cells or the indexer throws. For example, rows [a,b,c] and [d,e,f] give result
            // [[a,d],[b,e],[c,f]].
            var count_col = rows[0].Cells.Count;

            for (int i = 0; i < count_col; i++)
            {
                // ToList runs the query inside this iteration, so the lambda reads the current i
                // and not its final value.
                result.Add(rows.Select(x => x.Cells[i].Value).ToList());
            }

            message = McExcel.ToSchedule(excel, result);
        }

        public static void SetRows(this McExcel excel, List<McRow> rows)
        {
            excel.SetRows(rows, out string _res);
        }

        /// <summary>
        /// Закрывает файл Exel
        /// </summary>
        /// <param name="excel"></param>
        public static void Close(this McExcel excel)
        {
            // Any exception from releasing the workbook and application is swallowed, so Close
            // never throws.
            try
            {
                excel.DesposeWorkBookAndApp();
            }
            catch
            {
            }
        }

        public static IEnumerable<McRow> GetRows(this McExcel mc_excel)
        {
            // A sheet named "NoName" gives an empty list without reading the file.
            if (mc_excel.SheetName != "NoName")
            {
                return GetExcelSheetRows(mc_excel.PathFile, mc_excel.SheetName);
            }
            return new List<McRow>();
        }

        private static List<McRow> GetExcelSheetRows(string path_file, string sheet_name)
        {
            List<double> col_width = new List<double>();
            List<List<string>> cols = McExcel.GetSheetData(path_file, sheet_name, out col_width);

            List<McRow> list = new List<McRow>();

            int num_row = 0;

            foreach (List<string> str_vals in cols)
            {
                McRow row = new McRow(str_vals);

                int num_col = 0;

                List<McCell> cells = new List<McCell>();

                foreach (string value in str_vals)
                {
                    McCell cell = new McCell(num_row, num_col, value, CaltatraConverter.ToFt(8), new System.Drawing.Color(), new TableCellStyle());
                    // Width is looked up by column position, so col_width must have an entry for
                    // every value index in each row.
                    cell.Width = CaltatraConverter.ToFt(col_width[num_col]);
                    num_col++;

                    cells.Add(cell);
                }

                row.Cells = cells;

                list.Add(row);

                num_row++;
            }


            return list;
        }

        public static ViewSchedule CreateViewSchedule(this McExcel mc_excel, bool IsUseTransaction)
        {
            var rows = mc_excel.GetRows().ToList();
            // Returns null for a sheet with no rows, and no schedule is created.
            if (rows.Count() == 0)
                return null;
            return CaltatraRow.ExportToSchedule(rows, mc_excel.SheetName, IsUseTransaction);
        }
    }
}
