using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class ScheduleTests
{
    // Walls marked W2/B, W10/A, W1/B (in that order) in a schedule of Mark and Comments, grouped by Comments.
    static ViewSchedule WallSchedule(Document doc, ScheduleSortOrder order) => Host.Run(doc, () =>
    {
        var level = Level.Create(doc, 0);
        foreach (var (mark, com) in new[] { ("W2", "B"), ("W10", "A"), ("W1", "B") })
        {
            var w = Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), level.Id, false);
            w.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set(mark);
            w.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set(com);
        }
        var vs = ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_Walls));
        vs.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_MARK));
        var cm = vs.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS));
        vs.Definition.AddSortGroupField(new ScheduleSortGroupField(cm.FieldId, order) { ShowHeader = true });
        return vs;
    });

    static string Marks(IEnumerable<Element> els) => string.Join(",", els.Select(e => e.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString()));

    // J16: a schedule of walls read as rows of texts, its fields, sort/group fields and the elements of each row.
    [Fact]
    public void ReadsSortedAndGroupedWallSchedule()
    {
        var doc = Host.NewDocument();
        var vs = WallSchedule(doc, ScheduleSortOrder.Ascending);
        Assert.Equal(new[] { "Mark|Comments", "A|", "W10|A", "B|", "W2|B", "W1|B" }, vs.GetRowsBy(SectionType.Body).Select(r => string.Join("|", r.Cells.Select(c => c.Value))));
        Assert.Equal(new[] { "W2|B", "W10|A", "W1|B" }, vs.GetRows().Select(r => string.Join("|", r.Cells.Select(c => c.Value))));
        var sg = vs.GetSortGrouping().Single();
        Assert.Equal(("Comments", ScheduleSortOrder.Ascending), (sg.Name, sg.SortOrder));
        Assert.Same(sg.Field, vs.GetFieldBy("Comments"));
        Assert.Equal(0, vs.GetFieldBy(BuiltInParameter.ALL_MODEL_MARK).FieldIndex);
        Assert.Equal(new[] { "W10", "W2", "W1" }, vs.GetRowsElements().Select(Marks));
        Assert.Equal(new[] { "", "", "W10", "", "W2", "W1" }, CaltatraViewSchedule.GetRowsElements2(vs).Select(Marks));
        Assert.Equal(3, new FilteredElementCollector(doc, vs.Id).ToElementIds().Count);
        Assert.Equal(new[] { "A" }, vs.GetRowsElements()[0][0].ValueGroupSort(vs.GetSortGrouping().ToList()));
    }

    // J16 rule: each cell read by GetRowsBy carries the width of its own column and the height of its own row.
    [Fact]
    public void CellsCarryTheirOwnColumnWidthAndRowHeight()
    {
        var doc = Host.NewDocument();
        var vs = WallSchedule(doc, ScheduleSortOrder.Ascending);
        Host.Run(doc, () =>
        {
            vs.GetFieldBy("Comments").GridColumnWidth = 0.5;
            vs.GetTableData().GetSectionData(SectionType.Body).SetRowHeight(2, 0.1);
        });
        var rows = vs.GetRowsBy(SectionType.Body);
        Assert.Equal(new[] { 1.0 / 12, 0.5 }, rows[2].Cells.Select(c => c.Width));
        Assert.Equal(new[] { 0.1, 0.1 }, rows[2].Cells.Select(c => c.Height));
        Assert.Equal(1.0 / 48, rows[3].Cells[1].Height);
    }

    // J16 rule: a descending sort on a parameter of the elements' type (read through the type) orders the rows, a shared
    // type parameter sorts too; GetRows reads them, and a count field as empty.
    [Fact]
    public void DescendingSortOnTypeParameter()
    {
        var doc = Host.NewDocument();
        var grade = new McParameter("Grade", BuiltInCategory.OST_Walls, ParameterType.Text, false, BuiltInParameterGroup.PG_DATA, true);
        McParameter.Create(new List<McParameter> { grade }, new List<Category> { Category.GetCategory(doc, BuiltInCategory.OST_Walls) }, true);
        var vs = Host.Run(doc, () =>
        {
            var level = Level.Create(doc, 0);
            var t1 = (WallType)doc.GetElement(doc.GetDefaultElementTypeId(ElementTypeGroup.WallType));
            var t2 = t1.Duplicate("T2");
            t1.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set("T1");
            t2.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set("T2");
            foreach (var (mark, type) in new[] { ("W1", t1), ("W2", t2), ("W3", t1) })
                Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), type.Id, level.Id, 10, 0, false, false).get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set(mark);
            var s = ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_Walls));
            s.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_MARK));
            var tm = s.Definition.AddField(ScheduleFieldType.ElementType, new ElementId(BuiltInParameter.ALL_MODEL_TYPE_MARK));
            s.Definition.AddSortGroupField(new ScheduleSortGroupField(tm.FieldId, ScheduleSortOrder.Descending));
            t2.LookupParameter("Grade").Set("G2");
            var g = s.Definition.AddField(ScheduleFieldType.ElementType, SharedParameterElement.Lookup(doc, grade._Guid).Id);
            s.Definition.AddSortGroupField(new ScheduleSortGroupField(g.FieldId));
            s.Definition.AddField(ScheduleFieldType.Count);
            return s;
        });
        Assert.Equal(new[] { "W2", "W1", "W3" }, vs.GetRowsElements().Select(Marks));
        Assert.Equal("W2|T2|G2|", string.Join("|", vs.GetRows()[1].Cells.Select(c => c.Value)));
        Assert.Equal("W3|T1||", string.Join("|", vs.GetRows().Last().Cells.Select(c => c.Value)));
    }

    // J16 rule: in a schedule that is not itemized, a row holds all elements of its group, by sorting (on four fields too) and by probing.
    [Fact]
    public void RowsOfScheduleNotItemizedHoldTheirGroup()
    {
        var doc = Host.NewDocument();
        var vs = WallSchedule(doc, ScheduleSortOrder.Ascending);
        Host.Run(doc, () => vs.Definition.IsItemized = false);
        Assert.Equal(new[] { "W10", "W2,W1" }, vs.GetRowsElements().Select(Marks));
        Assert.Equal(new[] { "", "", "W10", "", "W2,W1" }, CaltatraViewSchedule.GetRowsElements2(vs).Select(Marks));
        Host.Run(doc, () =>
        {
            foreach (var bip in new[] { BuiltInParameter.CURVE_ELEM_LENGTH, BuiltInParameter.WALL_BASE_CONSTRAINT, BuiltInParameter.WALL_BASE_OFFSET })
                vs.Definition.AddSortGroupField(new ScheduleSortGroupField(vs.Definition.AddField(ScheduleFieldType.Instance, new ElementId(bip)).FieldId));
        });
        Assert.Equal(new[] { "W10", "W2,W1" }, vs.GetRowsElements().Select(Marks));
    }

    // J16 rule: merged header cells are listed once, those spanning columns (the title) as well as those spanning rows.
    [Fact]
    public void MergedHeaderCells()
    {
        var doc = Host.NewDocument();
        var vs = WallSchedule(doc, ScheduleSortOrder.Ascending);
        var t = vs.GetMergedCells().Single();
        Assert.Equal((0, 0, 0, 1), (t.Top, t.Left, t.Bottom, t.Right));
        Host.Run(doc, () =>
        {
            var hd = vs.GetTableData().GetSectionData(SectionType.Header);
            hd.InsertRow(1);
            hd.MergeCells(new TableMergedCell(0, 0, 1, 0));
        });
        Assert.Contains(vs.GetMergedCells(), m => (m.Top, m.Left, m.Bottom, m.Right) == (0, 0, 1, 0));
    }

    // J17: rows exported into a new schedule of text columns McSd_Column_i with hidden headings; the values of
    // generic models in those parameters read back as the rows; a second export of the same name gets "(1)", a third in the caller's transaction "(2)".
    [Fact]
    public void ExportsRowsToNewSchedule()
    {
        var doc = Host.NewDocument();
        var rows = new List<List<string>> { new() { "a", "b" }, new() { "c", "d" } };
        var vs = rows.Select(r => r.ToRow()).ToList().ExportToSchedule("Sheet", true);
        Assert.Equal("Sheet", vs.Name);
        Assert.False(vs.Definition.ShowHeaders);
        Assert.Equal(new[] { "McSd_Column_1", "McSd_Column_2" }, vs.GetFields().Select(f => f.GetName()));
        Assert.All(vs.GetFields(), f => Assert.Equal(CaltatraConverter.ToFt(100), f.GridColumnWidth, 9));
        Assert.Equal("McSd_Column_1|McSd_Column_2", string.Join("|", vs.GetRowsBy(SectionType.Header).Last().Cells.Select(c => c.Value)));
        Host.Run(doc, () => rows.ForEach(r =>
        {
            var ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
            for (int i = 0; i < r.Count; i++) ds.LookupParameter($"McSd_Column_{i + 1}").Set(r[i]);
        }));
        Assert.Equal(rows, vs.GetRowsBy(SectionType.Body).Select(r => r.Cells.Select(c => c.Value).ToList()));
        Assert.Equal("Sheet(1)", rows.Select(r => r.ToRow()).ToList().ExportToSchedule("Sheet", true).Name);
        Assert.Equal("Sheet(2)", Host.Run(doc, () => rows.Select(r => r.ToRow()).ToList().ExportToSchedule("Sheet", false)).Name);
    }

    // J17: rows added to a key schedule are its key elements, one row each.
    [Fact]
    public void SetRowsAddsKeys()
    {
        var doc = Host.NewDocument();
        var ks = Host.Run(doc, () => ViewSchedule.CreateKeySchedule(doc, new ElementId(BuiltInCategory.OST_Rooms)));
        CaltatraViewSchedule.SetRows(ks, 2, true);
        var keys = ks.ScheduleKeyElements();
        Assert.Equal(new[] { "1", "2" }, keys.Select(k => k.Name));
        Assert.Equal(keys.Select(k => k.Id), CaltatraViewSchedule.GetRowsElements2(ks).Select(r => r.Single().Id));
    }
}
