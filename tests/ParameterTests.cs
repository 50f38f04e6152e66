/*
 * Exercises the add-in's parameter helpers against a host model. It covers reading, looking up and
 * cloning values, the fixed GUID scheme, unit conversion of global values, binding and deleting
 * shared project parameters, and the refresh that stamps level, filter, host and formula values
 * into elements. Some tests start the full add-in through Started so its startup handlers are in
 * place, while others only connect a document through Host.NewDocument. Every model change goes
 * through Host.Run's transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revitools;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class ParameterTests
{
    /// <summary>
    /// Builds a wall along Y from (x,0) to (x,10), so it is 10 feet long in internal units. It must
    /// be called inside a transaction.
    /// </summary>
    static Wall NewWall(Document doc, Level l, double x) => Wall.Create(doc, Line.CreateBound(new XYZ(x, 0, 0), new XYZ(x, 10, 0)), l.Id, false);

    /// <summary>
    /// Runs the add-in's startup before any document exists, then raises document-opened by hand,
    /// so whatever startup hooked to that event sees the new document.
    /// </summary>
    static Document Started()
    {
        var app = new Application();
        new LoadApplication().OnStartup(new UIControlledApplication(app));
        var doc = app.NewProjectDocument(UnitSystem.Metric);
        app.OnDocumentOpened(doc);
        return doc;
    }

    // J11: value strings, lookups by BuiltInParameterType, cloning (not the system Id nor hub properties) and the level copied by a
    // dependent rule.
    [Fact]
    public void ValuesAreReadClonedAndCopied()
    {
        var doc = Started();
        // Captured outside the lambda so that later asserts can compare against the first level.
        Level l0 = null;
        var (a, b) = Host.Run(doc, () => { l0 = Level.Create(doc, 0); var l1 = Level.Create(doc, 3); return (NewWall(doc, l0, 0), NewWall(doc, l1, 5)); });
        var gm = new ElementId(BuiltInCategory.OST_GenericModel);
        var (c, d) = Host.Run(doc, () => (DirectShape.CreateElement(doc, gm), DirectShape.CreateElement(doc, gm)));
        // The "Model" hub property is one of the values the cloning has to leave alone.
        var model = CaltatraHub.GetProperties().First(p => p.Name == "Model")._Guid;
        Host.Run(doc, () =>
        {
            c.SetHubId(a);
            d.SetHubId(b);
            c.get_Parameter(model).Set("m1");
            d.get_Parameter(model).Set("m2");
            c.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set("A1");
            c.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set("note");
            // Copies c's values into d. The asserts below show that Mark and Comments carry over,
            // while d keeps its own Id and its own Model value.
            d.CloneParameterValue(c);
            // Copies a's base level onto b through the dependent rule, so b moves from the 3-foot
            // level to l0.
            McParameterDependentUtils.SetValue(b, a.ToMc(), new McParameterDependent_Level("Base Constraint", "Base Constraint"));
        });
        Assert.Equal("A1", d.LookupParameter(BuiltInParameterType.Mark));
        Assert.Equal("note", d.LookupParameter(BuiltInParameterType.Comments));
        // Id is expected to stay d's own integer id and not c's.
        Assert.Equal(d.Id.IntegerValue.ToString(), d.get_Parameter(McString.GetGuid("Id", ParameterType.Text)).AsString());
        Assert.Equal("m2", d.get_Parameter(model).AsString());
        Assert.Equal(l0.Id, b.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId());
        // 10 feet times 304.8 gives 3048 millimetres in this metric project. Trim drops any
        // padding around the unitless value string.
        Assert.Equal("3048", a.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsValueStringUnitNo().Trim());
        Assert.Equal(l0.Name, b.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).GetAsValueString());
        // InstanceOrType also yields the type's parameters, which is how Type Mark shows up for an
        // instance.
        Assert.Contains(a.GetParameters(ParType.InstanceOrType), p => p.Definition.Name == "Type Mark");
    }

    // J11 rule: a parameter's GUID is the MD5 of "MIRAcleCad" + name (+ type unless text, + "TYPE" for type parameters).
    [Fact]
    public void GuidSchemeStaysByteExact()
    {
        // The hex values are pinned, so any change to the hashed text changes every GUID the
        // helpers compute for these names.
        Assert.Equal("98479388e32fd458a66f0a120c1e1636", "Id".GetGuid(ParameterType.Text).ToString("N"));
        // The same name and type with true and with false must give different GUIDs.
        Assert.Equal("84f3a505e5b253f85c5fc9ba62fbb36c", "Width".GetGuid(ParameterType.Length, true).ToString("N"));
        Assert.Equal("b5cd68a9135547f2b16ddbe598270ded", "Width".GetGuid(ParameterType.Length, false).ToString("N"));
        Assert.Equal("10eb500669d1672b9ee5c9bd5ff0ea81", "Note".GetGuid(ParameterType.Text, false).ToString("N"));
    }

    // J11 rule: global Area and Length values are shown in metric units in an imperial project and read back.
    [Fact]
    public void GlobalValuesConvertBothWays()
    {
        var doc = new Application().NewProjectDocument(UnitSystem.Imperial);
        new McConnection(doc).Open(doc);
        var (area, len) = Host.Run(doc, () => (GlobalParameter.Create(doc, "A", ParameterType.Area), GlobalParameter.Create(doc, "L", ParameterType.Length)));
        // Area is set in internal square feet: 1 / 0.09290304 square feet is one square metre, so
        // it shows as "1". The length is entered as 1000 millimetres and read back as 1000 / 304.8
        // feet.
        Host.Run(doc, () => { area.Set(1 / 0.09290304); len.SetValueString("1000"); });
        Assert.Equal("1", area.AsValueString());
        Assert.Equal(1000 / 304.8, len.AsDouble(), 6);
    }

    // J12: a shared project parameter is bound to two categories through the shared-parameter file, then deleted;
    // the system parameters are left out of a list.
    [Fact]
    public void SharedParametersAreBoundAndDeleted()
    {
        var doc = Host.NewDocument();
        doc.Application.SharedParametersFilename = "own.txt";
        var zone = new McParameter("Zone", BuiltInCategory.OST_Walls, ParameterType.Text, true, BuiltInParameterGroup.PG_DATA, true);
        var pars = new List<McParameter> { zone };
        McParameter.Create(pars, new List<Category> { Category.GetCategory(doc, BuiltInCategory.OST_Walls), Category.GetCategory(doc, BuiltInCategory.OST_Doors) }, true);
        Assert.Equal("own.txt", doc.Application.SharedParametersFilename);
        var wall = Host.Run(doc, () => NewWall(doc, Level.Create(doc, 0), 0));
        Assert.NotNull(wall.get_Parameter(zone._Guid));
        var it = doc.ParameterBindings.ForwardIterator();
        var cats = new List<string>();
        while (it.MoveNext()) if (it.Key.Name == "Zone") cats.AddRange(((InstanceBinding)it.Current).Categories.Cast<Category>().Select(c => c.Name));
        // One binding entry named Zone, covering both walls and doors.
        Assert.Equal(2, cats.Count);
        Assert.Equal("Zone", doc.GetParameterBy(BuiltInCategory.OST_Walls, "Zone", true)?.Name);
        // Deleting unbinds the parameter, so the wall created above loses it.
        McParameter.Delete(pars, true);
        Assert.Null(wall.get_Parameter(zone._Guid));
        var id = new McParameter("Id", BuiltInCategory.OST_Walls, ParameterType.Text, true, BuiltInParameterGroup.PG_DATA, false);
        // "Id" counts as a system parameter and is dropped, while Zone stays.
        Assert.Equal(new[] { zone }, McParameterUtils.ExcludeSystemParameters(new List<McParameter> { id, zone }));
    }

    // J13: the start's updater stamps the level on added elements and restores it on changed ones; Refresh writes the names of the
    // filters an element passes into McCm_Filters and clears it once the element passes none, and a door's Host.
    [Fact]
    public void UpdaterAndRefreshStampSystemParameters()
    {
        // Started registers the updater that stamps the Level parameter.
        var doc = Started();
        Level l0 = null;
        var (a, b) = Host.Run(doc, () => { l0 = Level.Create(doc, 0); return (NewWall(doc, l0, 0), NewWall(doc, l0, 5)); });
        var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Door J13.rfa");
        System.IO.File.WriteAllText(file, "Category: OST_Doors");
        var door = Host.Run(doc, () => { doc.LoadFamily(file, out Family f); return doc.Create.NewFamilyInstance(new XYZ(0, 5, 0), (FamilySymbol)doc.GetElement(f.GetFamilySymbolIds().First()), a, l0, Autodesk.Revit.DB.Structure.StructuralType.NonStructural); });
        var level = McString.GetGuid("Level", ParameterType.Text);
        Assert.Equal(l0.Name, a.get_Parameter(level).AsString());
        // The updater overwrites this edit with the level name again when the change is committed.
        Host.Run(doc, () => a.get_Parameter(level).Set("old"));
        Assert.Equal(l0.Name, a.get_Parameter(level).AsString());

        var walls = new List<BuiltInCategory> { BuiltInCategory.OST_Walls };
        Host.Run(doc, () =>
        {
            doc.CreateParameterFilter("quavevia_F1", walls, BuiltInParameter.ALL_MODEL_MARK, "x");
            doc.CreateParameterFilter("quavevia_F2", walls, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "y");
            // Both walls pass F1, but only wall a also passes F2 after the next line.
            foreach (var w in new[] { a, b }) w.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set("x");
            a.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set("y");
        });
        UpdateProperties.Refresh();
        var filters = McString.GetGuid("McCm_Filters", ParameterType.Text);
        // The names are joined with bars and bounded by a bar at each end.
        Assert.Equal("|F1|F2|", a.get_Parameter(filters).AsString());
        Assert.Equal("|F1|", b.get_Parameter(filters).AsString());
        // The door was placed with wall a as its host, so Refresh writes the wall's name into
        // Host.
        Assert.Equal(a.Name, door.get_Parameter(McString.GetGuid("Host", ParameterType.Text)).AsString());
        // Wall b no longer passes F1 and passes no other filter, so Refresh leaves its
        // McCm_Filters without a value.
        Host.Run(doc, () => b.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set("z"));
        UpdateProperties.Refresh();
        Assert.False(b.get_Parameter(filters).HasValue);
    }

    // J13 rule: Refresh works a global formula out for each element of the view filter of the same name.
    [Fact]
    public void RefreshWritesFormulaValuesIntoFilteredElements()
    {
        var doc = Host.NewDocument();
        var (a, b) = Host.Run(doc, () =>
        {
            var l = Level.Create(doc, 0);
            var w = new[] { NewWall(doc, l, 0), NewWall(doc, l, 5) };
            w[0].get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set("7");
            w[1].get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set("8");
            // The filter and the global parameter share the name "Comments". Refresh evaluates the
            // formula for each wall that passes the filter: wall a has Mark 7, giving 7 × 2 = 14,
            // while wall b fails and gets an empty value.
            doc.CreateParameterFilter("Comments", new List<BuiltInCategory> { BuiltInCategory.OST_Walls }, BuiltInParameter.ALL_MODEL_MARK, "7");
            GlobalParameter.Create(doc, "Comments", ParameterType.Text).Set("=[Mark]*2");
            return (w[0], w[1]);
        });
        UpdateProperties.Refresh();
        Assert.Equal("14", a.LookupParameter(BuiltInParameterType.Comments));
        Assert.Equal("", b.LookupParameter(BuiltInParameterType.Comments));
    }
}
