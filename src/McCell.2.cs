/*
 * Holds one schedule table cell: its text, cell type, style, row and column position, size and
 * background colour.
 */
using Autodesk.Revit.DB;

using System;
using System.Drawing;

namespace Quavevia.Revit.DB
{
    public class McCell
    {
        //Значение
        public String Value { get; set; }
        //Тип
        public CellType CellType { get; set; }
        //Стиль
        public TableCellStyle TableCellStyle { get; set; }
        //ID столбца
        public Int32 ColumnId { get; set; }
        //ID строки
        public Int32 RowId { get; set; }
        //Ширина
        public Double Width { get; set; }
        //Высота
        public Double Height { get; set; }
        //Цвет фона
        public System.Drawing.Color BackGroundColor { get; set; }
        public McCell(String value)
        {
            this.Value = value;
            // Row and column -1 mean the cell is not placed yet; width and height both default to
            // CaltatraConverter.ToFt(8).
            this.ColumnId = -1;
            this.RowId = -1;
            this.Width = UIAPI.CaltatraConverter.ToFt(8);
            this.Height = UIAPI.CaltatraConverter.ToFt(8);
        }

        public McCell(Int32 rowid, Int32 columnId, String value,Double height, System.Drawing.Color color, TableCellStyle ts)
        {
            this.Value = value;
            this.ColumnId = columnId;
            this.BackGroundColor = color;
            this.TableCellStyle = ts;
            this.RowId = rowid;
            this.Height = height;
            // Width is set equal to the given height, so every cell built this way is square;
            // CellType is left at its default.
            this.Width = height;
        }


    }
}
