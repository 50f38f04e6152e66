using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class ExportTests
{
    static string Temp(string file)
    {
        var dir = Path.Combine(Path.GetTempPath(), "qv-export-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, file);
    }

    static List<McRow> Rows(params string[] lines) => lines.Select(l => new McRow(l.Split(';').ToList())).ToList();
    static string Values(IEnumerable<McRow> rows) => string.Join("/", rows.Select(r => string.Join(";", r.Cells.Select(c => c.Value))));

    // J18: three rows with a merged range and a coloured cell written by ToSchedule, read back by the project and by ClosedXML.
    [Fact]
    public void Excel_ToSchedule_ThenGetRows()
    {
        var path = Temp("t.xlsx");
        var cols = new List<List<string>> { new() { "Name", "A", "B" }, new() { "", "1", "2" } };
        var cell = new McCell(1, 1, "1", 0, System.Drawing.Color.Red, null);
        Assert.Equal("", McExcel.ToSchedule(path, "Walls", cols, new List<string> { "1,1;1,2" }, new List<McCell> { cell }));
        var rows = McExcel.Open(path, "Walls").GetRows().ToList();
        Assert.Equal("Name;/A;1/B;2", Values(rows));
        Assert.True(rows[0].Cells[0].Width > 0);
        using var book = new XLWorkbook(path);
        var ws = book.Worksheet("Walls");
        Assert.Equal("A1:B1", ws.MergedRanges.Single().RangeAddress.ToString());
        Assert.Equal(XLColor.Red, ws.Cell(2, 2).Style.Fill.BackgroundColor);
    }

    // J18: the sheet choice (GetSheetNames) leaves the McExcel usable; SetRows writes rows as rows, CaltatraRow.ExportToExcel too, on a sheet named from the table.
    [Fact]
    public void Excel_RowsStayRows()
    {
        var path = Temp("r.xlsx");
        var rows = Rows("a;b;c", "1;2;3");
        McExcel.ToSchedule(path, "S", new List<List<string>>());
        var excel = McExcel.Open(path, "S");
        Assert.Equal(new[] { "Sheet1", "S" }, McExcel.GetSheetNames(excel));
        excel.SetRows(rows, out var message);
        Assert.Equal("", message);
        Assert.Equal(Values(rows), Values(McExcel.Open(path, "S").GetRows()));
        Assert.True(rows.ExportToExcel(path, "Table"));
        var sheet = McExcel.GetSheetNameBy("Table");
        Assert.Contains(sheet, McExcel.GetSheetNames(path));
        Assert.Equal(Values(rows), Values(McExcel.Open(path, sheet).GetRows()));
    }

    // J18 rule: sheet names from a schedule name carry its id and fit Excel's 31 characters; a long table name is cut.
    [Fact]
    public void Excel_SheetNames()
    {
        var doc = Host.NewDocument();
        var vs = Host.Run(doc, () => ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_Walls)));
        Host.Run(doc, () => vs.Name = "Wall schedule");
        Assert.Equal("Wall schedule " + vs.Id.IntegerValue, McExcel.GetSheetNameBy(vs));
        Host.Run(doc, () => vs.Name = new string('w', 40));
        Assert.Equal(new string('w', 30 - vs.Id.IntegerValue.ToString().Length) + " " + vs.Id.IntegerValue, McExcel.GetSheetNameBy(vs));
        Assert.Equal("Doors", McExcel.GetSheetNameBy("Doors"));
        Assert.Equal(new string('d', 30), McExcel.GetSheetNameBy(new string('d', 40)));
    }

    // J18: sheets added, renamed, copied and deleted on a new workbook, saved, read back; GetRange stops at the first empty row.
    [Fact]
    public void Excel_Sheets()
    {
        var path = Temp("s.xlsx");
        var excel = new McExcel(path, "");
        var book = excel.OpenFile(path);
        excel.AddSheet(book, "First");
        excel.AddSheetAfter(book, "Last");
        excel.RenameSheet(book, 1, "One");
        excel.CopySheetAfter(book, "One");
        excel.DeleteSheet(book, "Sheet1");
        excel.GetSheet(book, 1).Range["A1"].Value2 = "z";
        excel.GetSheet(book, "Last").Range["A1:B1"].Value2 = new[,] { { "x", "y" } };
        Assert.Equal(new[] { "One", "Last", "One (2)" }, excel.GetSheetsNames(book));
        Assert.Equal(new List<List<string>> { new[] { "x", "y" }.Concat(Enumerable.Repeat("", 24)).ToList() }, excel.GetRange(excel.GetSheet(book, 2)));
        excel.Save(book, path);
        Assert.Equal(new[] { "One", "Last", "One (2)" }, McExcel.GetSheetNames(path));
        Assert.Equal(new[] { "x", "y" }, McExcel.GetSheetData(path, "Last", out var widths).Single());
        Assert.Equal(2, widths.Count);
        Assert.Equal("z", McExcel.GetSheetData(path, "One", out _).Single().Single());
    }

    // J19: rows to a semicolon text file (CaltatraRow, reachable by an add-in) and back; McText splits on any of the given separators.
    [Fact]
    public void Text_ExportAndGetRows()
    {
        var path = Temp("t.txt");
        var rows = Rows("a;b", "1;;3");
        Assert.True(rows.ExportToText(path, "T"));
        Assert.True(typeof(CaltatraRow).IsPublic);
        Assert.Equal(new[] { "a;b", "1;;3" }, File.ReadAllLines(path));
        Assert.Equal(Values(rows), Values(McText.GetRows(path, ";")));
        File.WriteAllText(path, "x,y;z");
        Assert.Equal("x;y;z", Values(McText.GetRows(path, new List<string> { ",", ";" })));
    }

    // J19: an XML table of fields and rows.
    [Fact]
    public void Xml_Create()
    {
        var path = Temp("t.xml");
        McXml.Create(path, Rows("Name;Mark")[0], Rows("W1;m1", "W2;m2"));
        var db = XDocument.Load(path).Root;
        Assert.Equal(new[] { "Name", "Mark" }, db.Element("table_structure").Elements("field").Select(f => (string)f.Attribute("Field")));
        var data = db.Element("table_data").Elements("row").Select(r => r.Elements("field").Select(f => (string)f.Attribute("name") + "=" + f.Value));
        Assert.Equal(new[] { new[] { "Name=W1", "Mark=m1" }, new[] { "Name=W2", "Mark=m2" } }, data);
    }

    // J19: rows to a bordered HTML table and back from a mainTable (header row skipped).
    [Fact]
    public void Html_CreateAndGetRows()
    {
        var path = Temp("t.html");
        var table = McHtml.GetTable(Rows("Name;Mark", "W1;m1", "W2;m2"));
        table.Attributes["class"] = "mainTable";
        McHtml.Create(table, path);
        Assert.Equal(3, McHtml.GetDocument(path).DocumentNode.SelectNodes("//table[@border='1']/tr").Count);
        Assert.Equal("W1;m1/W2;m2", Values(McHtml.GetRows(path)));
    }

    static Document TwoWalls(string level, out List<Element> walls)
    {
        var doc = Host.NewDocument();
        walls = Host.Run(doc, () =>
        {
            var l = Level.Create(doc, 3);
            l.Name = level;
            return new List<Element> { Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), l.Id, false), Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(0, 10, 0)), l.Id, false) };
        });
        return doc;
    }

    // J20: two walls and their level to JSON; excluded property names are left out everywhere; a second export starts afresh.
    [Fact]
    public void Json_ExportElements()
    {
        TwoWalls("L-one", out var walls);
        var path = Temp("e.json");
        walls.ExportElements(path, new List<string> { "Parameters" });
        var items = JArray.Parse(File.ReadAllText(path));
        Assert.Equal(new[] { "Wall", "Wall" }, items.Take(2).Select(i => (string)i["Type"]));
        Assert.Equal(walls.Select(w => w.Id.IntegerValue), items.Take(2).Select(i => (int)i["Id"]));
        Assert.Equal("L-one", (string)items.Last["Name"]);
        Assert.Equal(3.0, (double)items.Last["Elevation"]);
        Assert.DoesNotContain("\"Parameters\"", File.ReadAllText(path));
        TwoWalls("L-two", out walls);
        walls.ExportElements(path, new List<string>());
        items = JArray.Parse(File.ReadAllText(path));
        Assert.Equal(new[] { "L-two" }, items.Where(i => i["Elevation"] != null).Select(i => (string)i["Name"]));
        Assert.NotEmpty(items[0]["Parameters"]);
    }

    // J20: rows to JSON and back.
    [Fact]
    public void Json_ExportAndImportRows()
    {
        var path = Temp("r.json");
        var rows = Rows("a;b", "1;2");
        McJson.ExportRows(rows, path);
        Assert.Equal(Values(rows), Values(McJson.ImportToRows(path)));
    }
}
