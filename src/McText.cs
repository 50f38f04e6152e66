/*
 * Reads a delimited text file into rows. Each line is split on the given separators with empty
 * entries kept, and each piece becomes a cell carrying its line and position index, a height of
 * ToFt(8) and a width of ToFt(20).
 */
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public class McText
    {
        public static List<McRow> GetRows(string path_file, List<string> lst_separator)
        {
            var list_rows = new List<List<string>>();
            using (var text_Reader = new System.IO.StreamReader(path_file))
            {
                while (!text_Reader.EndOfStream)
                {
                    list_rows.Add(text_Reader.ReadLine().Split(lst_separator.ToArray(), System.StringSplitOptions.None).ToList());
                }
            }
            var ret = new List<McRow>();
            var count_y = 0;
            foreach (var row in list_rows)
            {
                // The cells built by the constructor are replaced below by cells with the actual
                // line index, so a second line "a;b" gives cells at (1,0) and (1,1).
                var myrow = new McRow(row);
                var list_cells = new List<McCell>();
                var count_x = 0;
                foreach (var cell in row)
                {
                    
                    var mycell = new McCell(count_y,count_x, cell, CaltatraConverter.ToFt(8), new System.Drawing.Color(), new Autodesk.Revit.DB.TableCellStyle())
                    {
                        Width = Quavevia.Revit.DB.CaltatraConverter.ToFt(20)
                    };
                    count_x++;
                    list_cells.Add(mycell);
                }
                myrow.Cells = list_cells;
                ret.Add(myrow);
                count_y++;
            }
            return ret;
        }
        public static List<McRow> GetRows(string path_file, string separator)
        {
            // Single-separator form of the method above.
            return GetRows(path_file, new List<string>() { separator });
        }
    }
}
