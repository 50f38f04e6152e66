// Stand-in for Excel interop (Microsoft.Office.Interop.Excel): Sheets and Worksheet over ClosedXML worksheets. Written for this project; not the host's code.
using System;
using System.Collections;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel;

public partial class Sheets : IEnumerable
{
    readonly Workbook book;
    internal Sheets(Workbook book) => this.book = book;

    public int Count => book.X.Worksheets.Count;
    // Index: position from 1, or sheet name.
    public Worksheet this[object Index] => new(book, Index is string n ? book.X.Worksheet(n) : book.X.Worksheet(Convert.ToInt32(Index)));

    // A new sheet "SheetN" goes after After, else before Before, else before the active sheet, and becomes the active sheet.
    public Worksheet Add(object Before, object After, object Count, object Type)
    {
        var active = book.X.Worksheets.FirstOrDefault(w => w.TabActive) ?? book.X.Worksheet(1);
        int pos = After is Worksheet a ? a.X.Position + 1 : Before is Worksheet b ? b.X.Position : active.Position;
        string name;
        for (int i = this.Count + 1; book.X.TryGetWorksheet(name = "Sheet" + i, out _); i++) { }
        var ws = book.X.Worksheets.Add(name, pos);
        ws.SetTabActive();
        return new(book, ws);
    }

    public IEnumerator GetEnumerator()
    {
        foreach (var ws in book.X.Worksheets) yield return new Worksheet(book, ws);
    }
}

public partial class Worksheet
{
    internal readonly Workbook Book;
    internal readonly IXLWorksheet X;
    internal Worksheet(Workbook book, IXLWorksheet x) => (Book, X) = (book, x);

    public string Name { get => X.Name; set => X.Name = value; }
    public Range Cells => new(this, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber);
    public Range Columns => new(this, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber, true);
    // Range["A1:B2"], Range["A1", "B2"], Range[cell1, cell2]
    public Range Range => Cells;
    public Range get_Range(object Cell1, object Cell2) => Cells[Cell1, Cell2];
    public void Delete() => X.Delete();

    // The copy, named "Name (2)", "Name (3)", ... (cut to Excel's 31 characters), goes after After or before Before and becomes active.
    public void Copy(object Before, object After)
    {
        string name;
        for (int i = 2; Book.X.TryGetWorksheet(name = Copied(i), out _); i++) { }
        X.CopyTo(name, After is Worksheet a ? a.X.Position + 1 : ((Worksheet)Before).X.Position).SetTabActive();
    }

    string Copied(int i)
    {
        var tail = " (" + i + ")";
        return X.Name.Substring(0, Math.Min(X.Name.Length, 31 - tail.Length)) + tail;
    }
}
