/*
 * Builds small HTML clash reports as strings, saves them to a temporary file and checks what
 * Clashes.Get makes of them in a document opened through McConnection. The helpers nest: Cell
 * makes one td with a class, Item makes an element's file and id cells, Row lays a contentRow out
 * in the order of the header titles, and Report puts the rows under two header rows in a
 * mainTable. Save writes each report to one fixed path, so every call replaces the previous file.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Quavevia.NawisWorks.DB;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class ClashTests
{
    static Wall NewWall(Document doc) => Host.Run(doc, () => Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), Level.Create(doc, 0).Id, false));

    static string Cell(string text, string cls = "contentCell") => $"<td class=\"{cls}\">{text}</td>";

    /// <summary>
    /// Both cells of an item take a class carrying the item number. The id cell puts the number
    /// after an italic label, which the second test strips to make a row without an id.
    /// </summary>
    static string Item(int n, string file, int id) =>
        Cell($"Файл &gt; Model.nwd &gt; {file} : Слой", $"элемент{n}Содержимое") + Cell($"<i>ID элемента</i>: {id}", $"элемент{n}Содержимое");

    static string Row(string name, string point, string file1, int id1, string file2, int id2) =>
        "<tr class=\"contentRow\">" + Cell("<a href=\"i.jpg\">i</a>") + Cell(name) + Cell("Активный") + Cell("2024-05-01 10:00") + Cell(point) + Cell("Группа")
        + Item(1, file1, id1) + Item(2, file2, id2) + "</tr>";

    /// <summary>
    /// The second header row holds six general titles and the two item header cells. The second
    /// test removes or swaps titles here to show that titles, not cell positions, choose the
    /// columns.
    /// </summary>
    static string Report(params string[] rows) =>
        "<html><body><table class=\"mainTable\"><tr class=\"headerRow\"><td>Элемент 1</td></tr><tr class=\"headerRow\">"
        + string.Join("", new[] { "Изображение", "Наименование конфликта", "Статус", "Дата обнаружения", "Точка конфликта", "Группа конфликтов" }.Select(t => Cell(t, "generalHeader")))
        + Cell("Идентификатор элемента", "item1Header") + Cell("Идентификатор элемента", "item2Header") + "</tr>" + string.Join("", rows) + "</table></body></html>";

    static string Save(string html) { var path = Path.Combine(Path.GetTempPath(), "clashes.html"); File.WriteAllText(path, html); return path; }

    // J21: a report's rows become clash results whose elements are found in the model and in the link named by the file cell.
    [Fact]
    public void ReportRowsBecomeClashResults()
    {
        var doc = Host.NewDocument();
        var linkDoc = doc.Application.NewProjectDocument(UnitSystem.Metric);
        var linked = NewWall(linkDoc);
        linkDoc.SaveAs(Path.Combine(Path.GetTempPath(), "Link.rvt"));
        var wall = NewWall(doc);
        Host.Run(doc, () => RevitLinkInstance.Create(doc, RevitLinkType.Create(doc, ModelPathUtils.ConvertUserVisiblePathToModelPath(Path.Combine(Path.GetTempPath(), "Link.rvt")), new RevitLinkOptions(false)).ElementId));
        new McConnection(doc).Open(doc);
        // A host element's file cell holds the document title plus ".rvt", while a link element's
        // file cell holds the link's file name.
        var main = doc.Title + ".rvt";
        // The third row's point is not in the x:,y:,z: form, and the names asserted below expect
        // that row to be left out.
        var results = Clashes.Get(Save(Report(
            Row("Конфликт1", "x:1.5,y:0,z:3", main, wall.Id.IntegerValue, "Link.rvt", linked.Id.IntegerValue),
            Row("Конфликт2", "x:0,y:0,z:0", "Link.rvt", linked.Id.IntegerValue, main, wall.Id.IntegerValue),
            Row("Плохая", "1.5;0;3", main, wall.Id.IntegerValue, main, wall.Id.IntegerValue)))).ToList();

        Assert.Equal(new[] { "Конфликт1", "Конфликт2" }, results.Select(r => r.Name));
        var first = results[0];
        Assert.Equal("Группа", first.Group);
        Assert.Equal("Активный", first.Status);
        Assert.Equal(new System.DateTime(2024, 5, 1, 10, 0, 0), first.Date);
        // The point is read in metres and turned into feet, so 1.5 m gives about 4.921 ft and 3 m
        // about 9.843 ft.
        Assert.True(first.XYZ.IsAlmostEqualTo(new XYZ(1.5, 0, 3) * (1000 / 304.8)));
        Assert.Same(wall, first.Element1.McElement.Element);
        Assert.Null(first.Element1.McElement.LinkElement);
        Assert.Same(linked, first.Element2.McElement.Element);
        Assert.Equal("Link.rvt", first.Element2.File);
        Assert.NotNull(first.Element2.McElement.LinkElement);
        // Items keep their order within each row, so the second row's first element is the linked
        // wall.
        Assert.Same(linked, results[1].Element1.McElement.Element);
    }

    // J21 rules: header titles choose the columns; metres to feet; an id in neither model; a row without an id is dropped.
    [Fact]
    public void HeaderTitlesPointsAndIds()
    {
        var doc = Host.NewDocument();
        var wall = NewWall(doc);
        Assert.True(Clashes.GetPoint("x:1,y:-2,z:0.5").IsAlmostEqualTo(new XYZ(1, -2, 0.5) * (1000 / 304.8)));
        Assert.Null(Clashes.GetPoint("x:1,y:2"));
        // After the swap, the status cell sits under the name title, so the name reads "Активный".
        // With the group title removed, the group comes back empty, and id 999999 matches no
        // element.
        var html = Report(Row("Конфликт", "x:0,y:0,z:0", "", wall.Id.IntegerValue, "", 999999))
            .Replace("<td class=\"generalHeader\">Группа конфликтов</td>", "")
            .Replace("<td class=\"generalHeader\">Наименование конфликта</td><td class=\"generalHeader\">Статус</td>", "<td class=\"generalHeader\">Статус</td><td class=\"generalHeader\">Наименование конфликта</td>");
        var noId = Row("БезId", "x:0,y:0,z:0", "", wall.Id.IntegerValue, "", 1).Replace("<i>ID элемента</i>: 1", "1");
        // Single shows that the row without an id label is dropped, while the row with an unknown
        // id still yields a result.
        var r = Clashes.Get(Save(html.Replace("</table>", noId + "</table>"))).Single();
        Assert.Equal("Активный", r.Name);
        Assert.Equal("", r.Group);
        Assert.Same(wall, r.Element1.McElement.Element);
        Assert.False(r.Element2.McElement.IsValid());
    }
}
