/*
 * Holds table rows as lists of cells and exports them. Every McRow gets a height of
 * CaltatraConverter.ToFt(8) and a ";" separator. CaltatraRow writes a list of rows to an Excel
 * sheet column by column or to a text file one line per row, or creates a schedule view whose
 * column count comes from the first row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Color = System.Drawing.Color;

namespace Quavevia.Revit.DB
{
    #region Quavevia Row
    /// <summary>
    /// Класс для работы с ячейками
    /// </summary>
    public class McRow
    {
       /// <summary>
       /// Высота ячейки
       /// </summary>
        public double Height { get; set; }
       /// <summary>
       /// Список ячеек
       /// </summary>
        public List<McCell> Cells { get; set; }
        /// <summary>
        /// ExportToText joins this row's cell values with it.
        /// </summary>
        public string Separator { get; set; }

        public McRow(List<string> lst_string)
        {
            Separator = ";";
            Height = CaltatraConverter.ToFt(8);
            // Each string becomes a cell at row 0, with its index as the column, a white
            // background and a default style.
            Cells = lst_string.Select((x, i) => new McCell(0, i, x, Height, Color.White,new TableCellStyle())).ToList();
        }
        /// <summary>
        /// Newtonsoft.Json calls this constructor when deserializing, so stored cells are kept as
        /// given.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public McRow(List<McCell> lst_string)
        {
            Separator = ";";
            Height = CaltatraConverter.ToFt(8);
            Cells = lst_string;
        }
    }
    #endregion

    #region QuaveviaRow
    /// <summary>
    /// Расширение для класса QuaveviaRow
    /// </summary>
    public static class CaltatraRow
    {
        #region QuaveviaRow
        public static McRow ToRow(this List<string> lst_string)
        {
            return new McRow(lst_string);
        }
        #endregion

        #region Excel,Text,Schedule

        public static bool ExportToExcel(this List<McRow> rows, string path_file, string name_table)
        {
            // Transposes rows into columns using the first row's cell count: rows [a,b] and [c,d]
            // give [a,c] and [b,d]. A later row with fewer cells throws.
            var lst = rows.Take(1).SelectMany(r => r.Cells).Select((c, i) => rows.Select(x => x.Cells[i].Value).ToList()).ToList();
            McExcel.ToSchedule(path_file, McExcel.GetSheetNameBy(name_table), lst);
            return true;
        }
        public static bool ExportToText(this List<McRow> rows, string path_file, string name_table)
        {
            // FileMode.Create overwrites an existing file, and what Encoding.Default means depends
            // on the runtime and system.
            var file = new System.IO.FileStream(path_file, System.IO.FileMode.Create);
            var sr = new System.IO.StreamWriter(file, System.Text.Encoding.Default);
            foreach (var item in rows)
            {
                sr.WriteLine(String.Join(item.Separator, item.Cells.Select(x => x.Value)));
            }
            sr.Close();
            file.Close();
            return true;
        }
        public static ViewSchedule ExportToSchedule(this List<McRow> lst_rows,string schedule_name, bool IsUseTransaction)
        {
            // An empty list returns null before any transaction is opened.
            if(lst_rows.Count==0)
            {
                return null;
            }
            int count_column = lst_rows.First().Cells.Count;
            ViewSchedule view = null;
            Transaction transaction = null;

            var lst_parameters = new List<McParameter>();
            if (IsUseTransaction) 
            {
                // When IsUseTransaction is false, the caller must already have a transaction open
                // on the active document for the schedule to be created.
                transaction = new Transaction(McDocument.ActiveDocument, "Create schedule");
                transaction.Start();
            }
            lst_parameters = CaltatraViewSchedule.CreateColumnsParameters(count_column,false);
            try
            {
                // The marker set before each step is appended to the logged message, which shows
                // the step that failed.
                NLogU.Set("N.001");
                // Every column gets a width of ToFt(100); only the column count is taken from the
                // rows.
                view = CaltatraViewSchedule.CreateHeaderSchedule(schedule_name, lst_parameters, lst_parameters.Select(x => CaltatraConverter.ToFt(100)).ToList());
                NLogU.Set("N.002");
                if (view.Definition.ShowHeaders)
                {
                    view.Definition.ShowHeaders = false;
                }
            }
            catch (Exception ex)
            {
                NLogU.SetLogger(ex.Message + ": " + NLogU.Get());
                if (IsUseTransaction)
                {
                    // Rolling back means a failed creation leaves no partial schedule behind; null
                    // is then returned.
                    transaction.RollBack();
                }
                return null;
            }
            if (IsUseTransaction)
            {
                transaction.Commit();
            }
            return view;
        }
        #endregion
    }
    #endregion
}
