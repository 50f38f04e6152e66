// Stand-in for Excel interop (Microsoft.Office.Interop.Excel): Range and Interior over ClosedXML cells. Written for this project; not the host's code.
// Plain stand-in: AutoFit sizes columns by ClosedXML's text measure; Find searches from the first cell backwards (xlPrevious, the only direction called).
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel;

public partial class Range : IEnumerable
{
    internal readonly Worksheet Sheet;
    readonly int r1, c1, r2, c2;
    readonly bool byColumns;
    internal Range(Worksheet sheet, int r1, int c1, int r2, int c2, bool byColumns = false)
        => (Sheet, this.r1, this.c1, this.r2, this.c2, this.byColumns) = (sheet, r1, c1, r2, c2, byColumns);

    internal IXLRange X => Sheet.X.Range(r1, c1, r2, c2);
    public int Row => r1;
    public int Column => c1;

    // [row, column] from this range's corner; [i] the i-th column (Columns) or cell; ["A1:B2"], ["A1", "B2"], [cell1, cell2] the box around them.
    public Range this[object RowIndex, object ColumnIndex = null]
    {
        get
        {
            if (RowIndex is string || RowIndex is Range)
            {
                Range p = Box(RowIndex), q = Box(ColumnIndex ?? RowIndex);
                return new(Sheet, Math.Min(p.r1, q.r1), Math.Min(p.c1, q.c1), Math.Max(p.r2, q.r2), Math.Max(p.c2, q.c2));
            }
            int i = Convert.ToInt32(RowIndex) - 1;
            if (ColumnIndex != null) return Cell(r1 + i, c1 + Convert.ToInt32(ColumnIndex) - 1);
            if (byColumns) return new(Sheet, r1, c1 + i, r2, c1 + i, true);
            int w = c2 - c1 + 1;
            return Cell(r1 + i / w, c1 + i % w);
        }
    }

    Range Cell(int r, int c) => new(Sheet, r, c, r, c);

    Range Box(object o)
    {
        if (o is Range r) return r;
        var a = Sheet.X.Range((string)o).RangeAddress;
        return new(Sheet, r1 - 1 + a.FirstAddress.RowNumber, c1 - 1 + a.FirstAddress.ColumnNumber, r1 - 1 + a.LastAddress.RowNumber, c1 - 1 + a.LastAddress.ColumnNumber);
    }

    public Range Cells => new(Sheet, r1, c1, r2, c2);
    public Range Columns => new(Sheet, r1, c1, r2, c2, true);
    public Range EntireColumn => new(Sheet, 1, c1, XLHelper.MaxRowNumber, c2);

    // One cell: its value; more: an object[,] indexed from 1. Empty cells are null. Value2 gives dates as OLE numbers.
    public dynamic Value => Get(false);
    public dynamic Value2 { get => Get(true); set => Set((object)value); }

    object Get(bool two)
    {
        if (r1 == r2 && c1 == c2) return Read(r1, c1, two);
        var a = Array.CreateInstance(typeof(object), new[] { r2 - r1 + 1, c2 - c1 + 1 }, new[] { 1, 1 });
        for (int r = r1; r <= r2; r++)
            for (int c = c1; c <= c2; c++)
                a.SetValue(Read(r, c, two), r - r1 + 1, c - c1 + 1);
        return a;
    }

    object Read(int r, int c, bool two)
    {
        var cell = Sheet.X.Cell(r, c);
        if (cell.IsEmpty()) return null;
        var v = cell.Value;
        return v is DateTime d ? (two ? d.ToOADate() : d) : v is TimeSpan t ? t.TotalDays : v;
    }

    // A 2-D array fills the cells from the corner (cells past its end are left alone); anything else goes into every cell.
    // ClosedXML types a string as Excel does when it is put in: "12.5" becomes a number.
    void Set(object v)
    {
        var a = v as Array;
        for (int r = r1; r <= r2; r++)
            for (int c = c1; c <= c2; c++)
            {
                if (a == null) Sheet.X.Cell(r, c).Value = v ?? "";
                else if (r - r1 < a.GetLength(0) && c - c1 < a.GetLength(1))
                    Sheet.X.Cell(r, c).Value = a.GetValue(a.GetLowerBound(0) + r - r1, a.GetLowerBound(1) + c - c1) ?? "";
            }
    }

    public object NumberFormat { set => X.Style.NumberFormat.Format = (string)value; }
    public object VerticalAlignment { set { if (value is XlVAlign.xlVAlignCenter) X.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center; } }
    public Interior Interior => new(this);
    public double ColumnWidth => Sheet.X.Column(c1).Width;

    public void AutoFit() => Sheet.X.Columns(c1, c2).AdjustToContents(r1, r2);
    public void ClearContents() => X.Clear(XLClearOptions.Contents);

    // Excel keeps only the top-left value of merged cells.
    public void Merge()
    {
        foreach (var c in X.CellsUsed().Where(c => c.Address.RowNumber != r1 || c.Address.ColumnNumber != c1)) c.Value = "";
        X.Merge();
    }

    // What may hold the wildcards * and ?; a cell matches when part of its text does (xlPart).
    public Range Find(object What, object After, object LookIn, object LookAt, object SearchOrder, XlSearchDirection SearchDirection,
        object MatchCase, object MatchByte, object SearchFormat)
    {
        var re = new Regex(Regex.Escape(What.ToString()).Replace(@"\*", ".*").Replace(@"\?", "."), MatchCase is true ? RegexOptions.None : RegexOptions.IgnoreCase);
        var hits = X.CellsUsed(c => re.IsMatch(c.GetString())).Select(c => c.Address);
        var last = SearchOrder is XlSearchOrder.xlByColumns
            ? hits.OrderBy(a => a.ColumnNumber).ThenBy(a => a.RowNumber).LastOrDefault()
            : hits.OrderBy(a => a.RowNumber).ThenBy(a => a.ColumnNumber).LastOrDefault();
        return last == null ? null : Cell(last.RowNumber, last.ColumnNumber);
    }

    public IEnumerator GetEnumerator()
    {
        for (int r = r1; r <= (byColumns ? r1 : r2); r++)
            for (int c = c1; c <= c2; c++)
                yield return byColumns ? new Range(Sheet, r1, c, r2, c, true) : Cell(r, c);
    }
}

public partial class Interior
{
    readonly Range range;
    internal Interior(Range range) => this.range = range;
    // Color: an OLE colour (0xBBGGRR), as ColorTranslator.ToOle gives; a solid fill.
    public object Color
    {
        set
        {
            int ole = Convert.ToInt32(value);
            range.X.Style.Fill.BackgroundColor = XLColor.FromArgb(ole & 255, ole >> 8 & 255, ole >> 16 & 255);
        }
    }
}
