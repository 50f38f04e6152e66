/*
 * Tests of parameter filters built on the Mark parameter of walls and doors: how they are created,
 * found by name, drawn with override graphics in a plan view, enabled, hidden and taken off the
 * view, and how they reach into a linked model. A second class checks how a saved filter's
 * parameter text is decoded and how the navigator keeps element and filter lists keyed by the
 * current model path. Each test opens a document through Host.NewDocument and makes model changes
 * inside Host.Run, which hands back the lambda's value. The navigator test sets static McNavigator
 * state and clears it at its end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Xunit;
using DColor = System.Drawing.Color;

namespace Quavevia.Revit.DB.Tests;

public class FilterTests
{
    /// <summary>
    /// Walls and doors together, so one Mark rule can match elements of both kinds.
    /// </summary>
    static readonly List<BuiltInCategory> Bics = new List<BuiltInCategory> { BuiltInCategory.OST_Walls, BuiltInCategory.OST_Doors };

    /// <summary>
    /// Creates a wall 10 long running along Y at the given x on level l, then sets its Mark. It
    /// creates an element, so its callers run it inside Host.Run.
    /// </summary>
    static Wall MarkedWall(Document doc, Level l, double x, string mark)
    {
        var w = Wall.Create(doc, Line.CreateBound(new XYZ(x, 0, 0), new XYZ(x, 10, 0)), l.Id, false);
        w.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set(mark);
        return w;
    }

    // J14: two filters on Mark rules over walls and doors: listed in the "Prefix=Value" form, found by name, shown
    // in a view with solid-fill colours, switched so only one is enabled, then hidden and taken off the view; names by
    // visibility list only the filters of the view.
    [Fact]
    public void ViewFiltersAreListedShownAndSwitched()
    {
        var doc = Host.NewDocument();
        var family = Path.Combine(Path.GetTempPath(), "Door.rfa");
        // Written to a fixed temp path, so each run overwrites the previous file.
        File.WriteAllText(family, "Category: OST_Doors");
        var (view, a, b, wall, door) = Host.Run(doc, () =>
        {
            var l = Level.Create(doc, 0);
            var w = MarkedWall(doc, l, 0, "A");
            MarkedWall(doc, l, 5, "B");
            doc.LoadFamily(family, out Family f);
            // The door is hosted in w at (0,5,0), a point on w's line from (0,0) to (0,10). Its
            // Mark "A" is why filter a later counts 2 elements: w and this door.
            var d = doc.Create.NewFamilyInstance(new XYZ(0, 5, 0), (FamilySymbol)doc.GetElement(f.GetFamilySymbolIds().First()), w, l, StructuralType.NonStructural);
            d.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set("A");
            // The plan uses the view family type named "Floor Plan" and becomes the active view.
            var v = ViewPlan.Create(doc, new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).First(t => t.Name == "Floor Plan").Id, l.Id);
            doc.ActiveView = v;
            return (v, doc.CreateParameterFilter("Zone=A", Bics, BuiltInParameter.ALL_MODEL_MARK, StorageType.String, MathOperation.Equal, "A"),
                doc.CreateParameterFilter("Zone=B", Bics, BuiltInParameter.ALL_MODEL_MARK, StorageType.String, MathOperation.Equal, "B"), w, d);
        });
        // Both names share the part before "=", so the list holds "Zone" once.
        Assert.Equal(new[] { "Zone" }, CaltatraParameterFilterElement.GetListFilterNames(doc));
        Assert.Equal(new[] { a }, doc.GetParameterFilterElements("=A"));
        // A second request under an existing name returns the same element, even though the rule
        // value "x" differs.
        Assert.Same(a, doc.CreateParameterFilter("Zone=A", Bics, BuiltInParameter.ALL_MODEL_MARK, "x"));
        // a matches w and the door (both "A"); b matches only the second wall.
        Assert.Equal(2, a.GetElementCount(null));
        Assert.Equal(1, b.GetElementCount(null));

        // b.Create names no view, yet b is later found among view's filters; view is the
        // document's active view.
        var (ga, gb) = Host.Run(doc, () => (a.Create(view, DColor.Red, 50, true), b.Create(DColor.Blue)));
        var solid = CaltatraParameterFilterElement.GetFillPatternSolidElement(doc);
        var ogs = view.GetFilterOverrides(a.Id);
        // Red has blue 0, so the tuple shows the colour on the surface and cut patterns and on
        // projection lines, with transparency 50 passed through.
        Assert.Equal((255, 0, 50, 255), (ogs.SurfaceForegroundPatternColor.Red, ogs.CutForegroundPatternColor.Blue, ogs.Transparency, ogs.ProjectionLineColor.Red));
        Assert.Equal(solid.Id, ogs.CutForegroundPatternId);
        Assert.Equal(DColor.Blue.ToArgb(), b.GetGraphicFilter().Color.ToArgb());
        // Empty because both filters are now on a view.
        Assert.Empty(CaltatraParameterFilterElement.GetListFilterNamesNotView(doc));

        Host.Run(doc, () => { ga.SetEnabledInViewOnly(); ga.SetVisibilityInView(false); });
        Assert.Equal(new[] { b.Id }, view.GetGraphicFilters(false, true).Select(g => g.Filter.Id));
        // Hiding a hides the elements it matches, w and the door; ordering by id puts the wall
        // first, as it was created first.
        Assert.Equal(new[] { wall.Id, door.Id }, view.GetElementsInvisibleByGraphicFilters().Select(e => e.Id).OrderBy(i => i.IntegerValue));

        // The add and the removal run in one transaction in this order, so b ends up off the view.
        Host.Run(doc, () => { view.AddFilter(b, DColor.Lime); gb.RemoveInView(); });
        Assert.False(view.IsFilter("Zone=B"));
        Assert.True(view.IsFilter("Zone=A"));
        Assert.Equal(new[] { "Zone=A" }, CaltatraParameterFilterElement.GetParameterFilterNames(doc, "Zone", true).Concat(CaltatraParameterFilterElement.GetParameterFilterNames(doc, "Zone", false)));
        // Removing from the view leaves both filter elements in the document.
        Host.Run(doc, () => view.RemoveFilter("Zone=A", false));
        Assert.Empty(view.GetFilters());
        Assert.Equal(2, doc.GetParameterFilterElements().Count);
        // Names "Zone" and "Zone=" are kept exactly as given, with no value appended.
        var (z, z2) = Host.Run(doc, () => (doc.CreateParameterFilter("Zone", Bics, BuiltInParameter.ALL_MODEL_MARK, StorageType.String, MathOperation.Equal, "Z"), doc.CreateParameterFilter("Zone=", Bics, BuiltInParameter.ALL_MODEL_MARK, "Z")));
        Assert.Equal(("Zone", "Zone="), (z.Name, z2.Name));
    }

    // J14 rules: a filter is created in the document it is asked of, not in the active one, and finds elements in a link.
    [Fact]
    public void FiltersStayInTheirDocumentAndReachIntoLinks()
    {
        var doc = Host.NewDocument();
        // The linked model is a separate project, saved to disk so a link type can be made from
        // its path.
        var linked = doc.Application.NewProjectDocument(UnitSystem.Metric);
        var lw = Host.Run(linked, () => MarkedWall(linked, Level.Create(linked, 0), 0, "A"));
        var path = Path.Combine(Path.GetTempPath(), "linked.rvt");
        linked.SaveAs(path);
        var link = Host.Run(doc, () => RevitLinkInstance.Create(doc, RevitLinkType.Create(doc, ModelPathUtils.ConvertUserVisiblePathToModelPath(path), new RevitLinkOptions(false)).ElementId));
        // Another document is opened here; the filter below must still land in doc.
        Host.NewDocument();
        var f = Host.Run(doc, () => doc.CreateParameterFilter("Link=A", Bics, BuiltInParameter.ALL_MODEL_MARK, "A"));
        Assert.Same(doc, f.Document);
        // Each result pairs the element found with the link instance it was found through.
        var found = f.GetElements(link).Single();
        Assert.Equal((lw.Id, link.Id), (found.Element.Id, found.LinkElement.Id));
    }
}

/// <summary>
/// Checks McFilterParameter decoding and McNavigator's per-path lists and selector state.
/// </summary>
public class SavedFilterTests
{
    // J15: a saved filter's parameter line decodes into McFilterParameter; the navigator keeps lists per model path,
    // the current path's list wins, else the largest, and clearing drops only the current path's list; the navigator
    // filters when the selector's current item is "Display Filtered Elements".
    // (McFilter.Get and QuaveviaFilter hold WPF images and do not load under Mono: followed through the code.)
    [Fact]
    public void FilterParametersDecodeAndNavigatorListsFollowThePath()
    {
        // The text holds name, host and tooltip joined by "∘", in that order.
        var p = new McFilterParameter("Mark∘Type∘tip");
        Assert.Equal(("Mark", ParameterHost.Type, "tip"), (p.Name, p.Host, p.ToolTip));
        var doc = Host.NewDocument();
        var walls = Host.Run(doc, () => { var l = Level.Create(doc, 0); return Enumerable.Range(0, 3).Select(i => Wall.Create(doc, Line.CreateBound(new XYZ(i, 0, 0), new XYZ(i, 5, 0)), l.Id, false).ToMc()).ToList(); });
        // The current path selects which list the Add and Get calls below use.
        McNavigator._PathFile_Current = "A.rvt";
        McNavigator.AddCurrentDocumentFilterElements(walls.Take(1).ToList());
        McNavigator.AddCurrentDocumentFilter(new List<McParameterFilterElement> { new(null, null) });
        McNavigator._PathFile_Current = "B.rvt";
        McNavigator.AddCurrentDocumentFilterElements(walls.Take(2).ToList());
        McNavigator.AddCurrentDocumentFilter(new List<McParameterFilterElement> { new(null, null), new(null, null) });
        // Under B.rvt the counts are B's own: two elements and two filters.
        Assert.Equal((2, 2), (McNavigator.GetCurrentDocumentElements().Count, McNavigator.GetCurrentDocumentFilters().Count));
        McNavigator._PathFile_Current = "A.rvt";
        Assert.Single(McNavigator.GetCurrentElements());
        McNavigator.ClearCurrentDocumentFilterElements();
        McNavigator._PathFile_Current = "C.rvt";
        // After A's single element is cleared, B's list of two is the one left, so C.rvt, which
        // has no list of its own, gets 2.
        Assert.Equal(2, McNavigator.GetCurrentElements().Count);
        var split = (SplitButton)new UIControlledApplication(new Application()).CreateRibbonPanel("Navigator").AddItem(new SplitButtonData("Selector", "Selector"));
        split.AddPushButton(new PushButtonData("Display All Elements", "All", "a.dll", "A"));
        var filtered = split.AddPushButton(new PushButtonData("Display Filtered Elements", "Filtered", "a.dll", "A"));
        // With no selector assigned, the navigator does not filter.
        Assert.False(McNavigator.IsFilterByNavigator());
        McNavigator.ButtonSelector = split;
        // Still false after the selector is assigned, before its current button is set to the
        // filtered one.
        Assert.False(McNavigator.IsFilterByNavigator());
        split.CurrentButton = filtered;
        Assert.True(McNavigator.IsFilterByNavigator());
        // Resets the static state so later tests start without these lists or this button.
        McNavigator.ButtonSelector = null;
        McNavigator._dict_lst_all_combobox_elements.Clear();
        McNavigator._dict_PFE_Current.Clear();
    }
}
