// Stand-in for the Revit 2022 host API: the table of a schedule (TableData, its header and body sections, cell
// styles and merged cells). The header section is stored (row 0 is the title, showing the schedule's name until
// set); the body section is computed from the schedule (see Schedule.cs). Columns of both follow the visible
// fields, and their widths are the fields' widths. Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

/// <summary>
/// Each TableSectionData holds no data of its own: every call reads the ViewSchedule's header list,
/// merged cells, body styles and heights, or the rows from BodyRows, again. Header edits go through
/// EditHeader, which copies the header rows and merged cells, lets the caller change the copies and
/// hands both lists to Change as one new value. Body heights, body styles and the spare column
/// width are replaced the same way with edited copies. The header has at least one column even when
/// no field is shown, and that extra column takes spareWidth as its width.
/// </summary>
public enum SectionType { None = -1, Header = 0, Body = 1, Summary = 2, Footer = 3 }
public enum CellType { Text = 0, Parameter = 1, ParameterText = 2, CalculatedValue = 3, CombinedParameter = 4, Inherited = 5 }
public enum HorizontalAlignmentStyle { Left = 1, Center = 2, Right = 4 }
public enum VerticalAlignmentStyle { Top = 1, Middle = 2, Bottom = 4 }

public partial class TableMergedCell
{
    public TableMergedCell() { }
    public TableMergedCell(int top, int left, int bottom, int right) { Top = top; Left = left; Bottom = bottom; Right = right; }
    public int Top { get; set; }
    public int Left { get; set; }
    public int Bottom { get; set; }
    public int Right { get; set; }
    internal bool Contains(int row, int col) => row >= Top && row <= Bottom && col >= Left && col <= Right;
    internal TableMergedCell Copy() => new TableMergedCell(Top, Left, Bottom, Right);
}

public partial class TableCellStyleOverrideOptions
{
    public bool BackgroundColor { get; set; }
    public bool Bold { get; set; }
    public bool Font { get; set; }
    public bool FontColor { get; set; }
    public bool FontSize { get; set; }
    public bool HorizontalAlignment { get; set; }
    public bool Italics { get; set; }
    public bool Underline { get; set; }
    public bool VerticalAlignment { get; set; }
    internal TableCellStyleOverrideOptions Copy() => (TableCellStyleOverrideOptions)MemberwiseClone();
}

public partial class TableCellStyle
{
    TableCellStyleOverrideOptions overrides = new TableCellStyleOverrideOptions();
    public TableCellStyle() { }
    public string FontName { get; set; } = "Arial";
    public double TextSize { get; set; } = 2.5 / 304.8;
    public bool IsFontBold { get; set; }
    public bool IsFontItalic { get; set; }
    public bool IsFontUnderline { get; set; }
    public HorizontalAlignmentStyle FontHorizontalAlignment { get; set; } = HorizontalAlignmentStyle.Left;
    public VerticalAlignmentStyle FontVerticalAlignment { get; set; } = VerticalAlignmentStyle.Middle;
    public Color TextColor { get; set; } = new Color(0, 0, 0);
    public Color BackgroundColor { get; set; } = new Color(255, 255, 255);
    public TableCellStyleOverrideOptions GetCellStyleOverrideOptions() => overrides.Copy();
    public void SetCellStyleOverrideOptions(TableCellStyleOverrideOptions options) => overrides = options.Copy();
    internal TableCellStyle Copy()
    {
        var c = (TableCellStyle)MemberwiseClone();
        c.TextColor = new Color(TextColor.Red, TextColor.Green, TextColor.Blue);
        c.BackgroundColor = new Color(BackgroundColor.Red, BackgroundColor.Green, BackgroundColor.Blue);
        c.overrides = overrides.Copy();
        return c;
    }
}

public partial class TableData
{
    readonly ViewSchedule schedule;
    internal TableData(ViewSchedule schedule) { this.schedule = schedule; }
    public int NumberOfSections => 2;
    public double Width => schedule.GetTableData().GetSectionData(SectionType.Body).Widths().Sum();
    public TableSectionData GetSectionData(SectionType sectionType) =>
        sectionType is SectionType.Header or SectionType.Body ? new TableSectionData(schedule, sectionType) : null;
    public TableSectionData GetSectionData(int section) => GetSectionData((SectionType)section);
}

public partial class ViewSchedule
{
    internal sealed class HeaderRow
    {
        internal Dictionary<int, string> Text = new Dictionary<int, string>();
        internal Dictionary<int, TableCellStyle> Styles = new Dictionary<int, TableCellStyle>();
        internal Dictionary<int, CellType> Types = new Dictionary<int, CellType>();
        internal double Height = TableSectionData.DefaultRowHeight;
        internal bool Title;
        internal HeaderRow Copy() => new HeaderRow
        {
            Text = new Dictionary<int, string>(Text), Styles = Styles.ToDictionary(s => s.Key, s => s.Value.Copy()), Types = new Dictionary<int, CellType>(Types), Height = Height, Title = Title,
        };
    }
    internal List<HeaderRow> header = new List<HeaderRow>();
    internal List<TableMergedCell> merges = new List<TableMergedCell>();
    internal Dictionary<(int, int), TableCellStyle> bodyStyles = new Dictionary<(int, int), TableCellStyle>();
    internal Dictionary<int, double> bodyHeights = new Dictionary<int, double>();
    internal double spareWidth = 1.0 / 12;

    internal void EditHeader(Action<List<HeaderRow>, List<TableMergedCell>> edit)
    {
        var rows = header.Select(r => r.Copy()).ToList();
        var cells = merges.Select(m => m.Copy()).ToList();
        edit(rows, cells);
        Change(() => (header, merges), v => (header, merges) = v, (rows, cells));
    }
}

public partial class TableSectionData
{
    internal const double DefaultRowHeight = 1.0 / 48;
    readonly ViewSchedule schedule;
    readonly SectionType type;
    internal TableSectionData(ViewSchedule schedule, SectionType type) { this.schedule = schedule; this.type = type; }
    bool IsHeader => type == SectionType.Header;

    public int NumberOfRows => IsHeader ? schedule.header.Count : schedule.BodyRows().Count;
    public int NumberOfColumns => IsHeader ? Math.Max(1, schedule.Columns.Count) : schedule.Columns.Count;
    public int FirstRowNumber => 0;
    public int LastRowNumber => NumberOfRows - 1;
    public int FirstColumnNumber => 0;
    public int LastColumnNumber => NumberOfColumns - 1;
    public bool HideSection { get; set; }
    /// <summary>
    /// Revit refreshes the section's contents here, but this stub's body is computed from the
    /// schedule on every read, so the empty body leaves nothing stale.
    /// </summary>
    public void RefreshData() { }

    void Check(int row, int col)
    {
        if (row < 0 || row >= NumberOfRows || col < 0 || col >= NumberOfColumns) throw new ArgumentException("The cell (" + row + ", " + col + ") is outside the section.");
    }

    public string GetCellText(int row, int col)
    {
        Check(row, col);
        if (!IsHeader) return schedule.BodyRows()[row].Cells[col];
        var r = schedule.header[row];
        return r.Text.TryGetValue(col, out var t) ? t : r.Title && col == 0 ? schedule.Name : "";
    }
    public void SetCellText(int row, int col, string text)
    {
        Check(row, col);
        if (!IsHeader) throw new InvalidOperationException("The text of body cells comes from the schedule's elements.");
        schedule.EditHeader((rows, _) => rows[row].Text[col] = text);
    }
    public CellType GetCellType(int row, int col)
    {
        Check(row, col);
        if (IsHeader) return schedule.header[row].Types.TryGetValue(col, out var t) ? t : CellType.Text;
        var r = schedule.BodyRows()[row];
        return r.Elements == null ? CellType.Text : schedule.Columns[col].IsCalculatedField ? CellType.CalculatedValue : CellType.Parameter;
    }
    public void SetCellType(int row, int col, CellType cellType)
    {
        Check(row, col);
        if (!IsHeader) throw new InvalidOperationException("The cell types of the body come from the schedule's fields.");
        schedule.EditHeader((rows, _) => rows[row].Types[col] = cellType);
    }
    public ElementId GetCellParamId(int col) => IsHeader || col < 0 || col >= NumberOfColumns ? ElementId.InvalidElementId : schedule.Columns[col].ParameterId;
    public ElementId GetCellParamId(int row, int col) { Check(row, col); return GetCellParamId(col); }

    // Header rows are stored; body rows can be added only to a key schedule (a new key) and removing a body row
    // deletes the elements shown on it, as the host does.
    public bool CanInsertRow(int index) => IsHeader ? index >= 0 && index <= NumberOfRows : schedule.Definition.IsKeySchedule;
    public void InsertRow(int index)
    {
        if (!CanInsertRow(index)) throw new InvalidOperationException("A row cannot be inserted here.");
        if (!IsHeader) { schedule.AddKey(); return; }
        schedule.EditHeader((rows, cells) =>
        {
            rows.Insert(index, new ViewSchedule.HeaderRow());
            foreach (var m in cells.Where(m => m.Top >= index)) { m.Top++; m.Bottom++; }
        });
    }
    public bool CanRemoveRow(int index) => index >= 0 && index < NumberOfRows && (IsHeader || schedule.BodyRows()[index].Elements != null);
    public void RemoveRow(int index)
    {
        if (!CanRemoveRow(index)) throw new InvalidOperationException("The row cannot be removed.");
        if (!IsHeader) { schedule.Document.Delete(schedule.BodyRows()[index].Elements.Select(e => e.Id).ToList()); return; }
        schedule.EditHeader((rows, cells) =>
        {
            rows.RemoveAt(index);
            cells.RemoveAll(m => m.Top <= index && m.Bottom >= index);
            foreach (var m in cells.Where(m => m.Top > index)) { m.Top--; m.Bottom--; }
        });
    }
    public bool CanInsertColumn(int index) => false;
    public bool CanRemoveColumn(int index) => false;
    public void InsertColumn(int index) => throw new InvalidOperationException("The columns of a schedule follow its fields.");
    public void RemoveColumn(int index) => throw new InvalidOperationException("The columns of a schedule follow its fields.");

    public double GetRowHeight(int row)
    {
        Check(row, 0);
        return IsHeader ? schedule.header[row].Height : schedule.bodyHeights.TryGetValue(row, out var h) ? h : DefaultRowHeight;
    }
    public void SetRowHeight(int row, double height)
    {
        Check(row, 0);
        if (IsHeader) schedule.EditHeader((rows, _) => rows[row].Height = height);
        else schedule.Change(() => schedule.bodyHeights, v => schedule.bodyHeights = v, new Dictionary<int, double>(schedule.bodyHeights) { [row] = height });
    }
    internal IEnumerable<double> Widths() => Enumerable.Range(0, NumberOfColumns).Select(GetColumnWidth);
    public double GetColumnWidth(int col)
    {
        Check(0, col);
        var cols = schedule.Columns;
        return col < cols.Count ? cols[col].GridColumnWidth : schedule.spareWidth;
    }
    public void SetColumnWidth(int col, double width)
    {
        Check(0, col);
        var cols = schedule.Columns;
        if (col < cols.Count) cols[col].GridColumnWidth = width;
        else schedule.Change(() => schedule.spareWidth, v => schedule.spareWidth = v, width);
    }

    public TableMergedCell GetMergedCell(int row, int col)
    {
        Check(row, col);
        if (!IsHeader) return new TableMergedCell(row, col, row, col);
        return schedule.merges.FirstOrDefault(m => m.Contains(row, col))?.Copy()
            ?? (schedule.header[row].Title ? new TableMergedCell(row, 0, row, NumberOfColumns - 1) : new TableMergedCell(row, col, row, col));
    }
    public void MergeCells(TableMergedCell mergedCell)
    {
        if (!IsHeader) throw new InvalidOperationException("Body cells cannot be merged.");
        Check(mergedCell.Top, mergedCell.Left);
        Check(mergedCell.Bottom, mergedCell.Right);
        schedule.EditHeader((_, cells) =>
        {
            cells.RemoveAll(m => m.Top <= mergedCell.Bottom && m.Bottom >= mergedCell.Top && m.Left <= mergedCell.Right && m.Right >= mergedCell.Left);
            cells.Add(mergedCell.Copy());
        });
    }

    public TableCellStyle GetTableCellStyle(int row, int col)
    {
        Check(row, col);
        TableCellStyle s = null;
        if (IsHeader) schedule.header[row].Styles.TryGetValue(col, out s);
        else if (!schedule.bodyStyles.TryGetValue((row, col), out s) && schedule.BodyRows()[row].Elements != null) s = schedule.Columns[col].GetStyle();
        return (s ?? new TableCellStyle()).Copy();
    }
    public void SetCellStyle(int row, int col, TableCellStyle style)
    {
        Check(row, col);
        if (IsHeader) schedule.EditHeader((rows, _) => rows[row].Styles[col] = style.Copy());
        else schedule.Change(() => schedule.bodyStyles, v => schedule.bodyStyles = v, new Dictionary<(int, int), TableCellStyle>(schedule.bodyStyles) { [(row, col)] = style.Copy() });
    }
    public void SetCellStyle(TableCellStyle style)
    {
        for (int r = 0; r < NumberOfRows; r++)
            for (int c = 0; c < NumberOfColumns; c++) SetCellStyle(r, c, style);
    }
}
