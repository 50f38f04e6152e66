/*
 * Tests view export, visibility, ribbon text, task dialogs and failure handling against a freshly
 * created document each time. Most tests build their model through TwoWallsInPlan, inside
 * Host.Run. Two tests save a second project to a temp .rvt file and link it into the host, so that
 * the linked elements can be found through the link instance. The asserted counts and coordinates
 * depend on the wall positions the helper chooses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class UiTests
{
    /// <summary>
    /// Wall a runs along y=0 and wall b along y=5, each from x=0 to x=10. The tests rely on these
    /// positions, for example on b's curves lying at Y=5 and on a starting at x=0.
    /// </summary>
    static (Wall, Wall, ViewPlan) TwoWallsInPlan(Document doc) => Host.Run(doc, () =>
    {
        var level = Level.Create(doc, 0);
        var a = Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), level.Id, false);
        var b = Wall.Create(doc, Line.CreateBound(new XYZ(0, 5, 0), new XYZ(10, 5, 0)), level.Id, false);
        return (a, b, ViewPlan.Create(doc, ViewType(doc, ViewFamily.FloorPlan), level.Id));
    });

    /// <summary>
    /// First throws if the document holds no ViewFamilyType of the requested family.
    /// </summary>
    static ElementId ViewType(Document doc, ViewFamily family) =>
        new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().First(v => v.ViewFamily == family).Id;

    // J27: a view's export gives the lines of the chosen elements only, grouped per element; a detail line hides none.
    [Fact]
    public void ViewExportGivesOnlyTheChosenElementsLines()
    {
        var doc = Host.NewDocument();
        var (a, b, plan) = TwoWallsInPlan(doc);
        // Only wall a is passed, so the export must hold exactly one entry even though b is also
        // in the plan.
        var found = plan.GetExportElements(new List<McElement> { a.ToMc() }, DisplayStyle.Wireframe);
        Assert.Equal(a.ToMc().Id, Assert.Single(found).Element.Id);
        Assert.Equal(12, found[0].Curves.Count);
        // A precision of 0 rounds to whole units, which is enough to tell b's lines at y=5 from
        // a's lines at y=0.
        Assert.All(b.GetCurves(plan, DisplayStyle.Wireframe), c => Assert.Equal(5, c.GetEndPoint(0).Y, 0));
        var arc = Host.Run(doc, () => doc.Create.NewDetailCurve(plan, Arc.Create(new XYZ(0, 10, 0), new XYZ(10, 10, 0), new XYZ(5, 15, 0))));
        var pieces = arc.GetCurves(plan, DisplayStyle.Wireframe);
        Assert.True(pieces.Count > 2);
        // The arc runs from (0,10) to (10,10) through (5,15), so it is a half circle of radius 5
        // and length 5π ≈ 15.708. Chords are never longer than the arc they replace, so the pieces
        // must sum to no more than that, and 15.5 requires them to be fine-grained.
        Assert.InRange(pieces.Sum(c => c.Length), 15.5, 5 * Math.PI);
        // Asking only for invisible geometry yields nothing for a visible detail line.
        Assert.Empty(arc.GetCurves(null, plan, GeometryVisibility.Invisible));
    }

    // J27: a crop box leaving pieces shorter than the short-curve tolerance: those pieces are dropped, the rest kept.
    [Fact]
    public void SegmentsUnderTheShortCurveToleranceAreDropped()
    {
        var doc = Host.NewDocument();
        var (a, _, plan) = TwoWallsInPlan(doc);
        // The box ends 0.001 past the wall's start at x=0. Pieces running along the wall are
        // therefore cut to 0.001 long and dropped, and the four kept all end at x=0 to six
        // decimals.
        plan.CropBox = new BoundingBoxXYZ { Min = new XYZ(-5, -2, 0), Max = new XYZ(0.001, 2, 0) };
        plan.CropBoxActive = true;
        var curves = a.GetCurves(plan, DisplayStyle.Wireframe);
        Assert.Equal(4, curves.Count);
        Assert.All(curves, c => Assert.Equal(0, c.GetEndPoint(1).X, 6));
    }

    // J27: a view of a document other than the active one gives the lines of its links' chosen elements.
    [Fact]
    public void ExportOfAnotherDocumentsViewFindsItsLinkedElements()
    {
        var host = Host.NewDocument();
        var (_, _, plan) = TwoWallsInPlan(host);
        var linked = host.Application.NewProjectDocument(UnitSystem.Metric);
        var wall = Host.Run(linked, () => Wall.Create(linked, Line.CreateBound(XYZ.Zero, new XYZ(0, 8, 0)), Level.Create(linked, 0).Id, false));
        linked.SaveAs(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".rvt"));
        var link = Host.Run(host, () => RevitLinkInstance.Create(host, RevitLinkType.Create(host, ModelPathUtils.ConvertUserVisiblePathToModelPath(linked.PathName), new RevitLinkOptions(false)).ElementId));
        // A new document takes over as the active one, so the plan's own document is no longer
        // active, which is the case under test.
        Host.NewDocument();
        // ToMc(link) ties the linked wall to the link instance through which it is reached.
        var found = plan.GetExportElements(new List<McElement> { wall.ToMc(link) }, DisplayStyle.Wireframe);
        Assert.Equal(wall.ToMc(link).Id, Assert.Single(found).Element.Id);
        Assert.Same(wall, found[0].Element.Element);
    }

    // J27: an element hidden in the active view is not visible in it; the other is.
    [Fact]
    public void IsVisibleInViewFollowsTheActiveView()
    {
        var doc = Host.NewDocument();
        var (a, b, _) = TwoWallsInPlan(doc);
        var view = Host.Run(doc, () => View3D.CreateIsometric(doc, ViewType(doc, ViewFamily.ThreeDimensional)));
        Host.Run(doc, () => view.HideElements(new List<ElementId> { b.Id }));
        // IsVisibleInView takes no view and is judged against the active view, so this assignment
        // must come before the asserts.
        doc.ActiveView = view;
        Assert.True(a.IsVisibleInView());
        Assert.False(b.IsVisibleInView());
        var linked = doc.Application.NewProjectDocument(UnitSystem.Metric);
        var (_, lb, _) = TwoWallsInPlan(linked);
        // Both documents are built the same way, so lb shares b's id. The assert below shows that
        // lb stays visible while b is hidden, so visibility is not decided by id alone.
        Assert.Equal(b.Id, lb.Id);
        linked.SaveAs(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".rvt"));
        var link = Host.Run(doc, () => RevitLinkInstance.Create(doc, RevitLinkType.Create(doc, ModelPathUtils.ConvertUserVisiblePathToModelPath(linked.PathName), new RevitLinkOptions(false)).ElementId));
        Assert.True(lb.IsVisibleInView());
        // Hiding the link instance hides the linked elements with it.
        Host.Run(doc, () => view.HideElements(new List<ElementId> { link.Id }));
        Assert.False(lb.IsVisibleInView());
    }

    // J28: ribbon texts are read by tab, panel and index, re-wrapped onto two lines.
    [Fact]
    public void RibbonTextIsReadAndWrapped()
    {
        var ui = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
        ui.CreateRibbonTab("UiTests");
        var panel = ui.CreateRibbonPanel("UiTests", "Walls");
        panel.AddItem(new PushButtonData("b0", "Wall", "a.dll", "A"));
        panel.AddItem(new PushButtonData("b1", "Create New Wall", "a.dll", "A"));
        var id = CaltatraRevit.GetPanels("UiTests").Single().Source.Id;
        Assert.Equal("Walls", CaltatraRevit.GetText("UiTests", id));
        // The second button's text breaks after its first word onto two lines.
        Assert.Equal("Create" + Environment.NewLine + "New Wall", CaltatraRevit.GetText("UiTests", id, 1));
        // An index past the last button gives an empty string instead of throwing.
        Assert.Equal("", CaltatraRevit.GetText("UiTests", id, 2));
    }

    // J29: task dialogs answer with the button pressed (the stand-in presses the default one).
    [Fact]
    public void TaskDialogsReturnTheButtonPressed()
    {
        Assert.Equal("Ok", CaltatraWindow.Base("T", "Instruction", "Content", ""));
        // With Yes and No as the common buttons, the answer is "Yes".
        Assert.Equal("Yes", CaltatraWindow.Base("T", "", "Content", "", null, TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No));
        Assert.Equal("Close", CaltatraWindow.UrlLink("T", "I", "C", "", ""));
    }

    // J29: the failure preprocessor deletes warnings and resolves errors, so the transaction commits.
    [Fact]
    public void WarningFailurerLetsTheCommitThrough()
    {
        var doc = Host.NewDocument();
        var warning = FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(Guid.NewGuid()), FailureSeverity.Warning, "w").GetId();
        var error = FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(Guid.NewGuid()), FailureSeverity.Error, "e").GetId();
        using var t = new Transaction(doc, "t");
        // The preprocessor is attached to the transaction's failure options, so it sees the posted
        // failures when Commit runs.
        t.SetFailureHandlingOptions(t.GetFailureHandlingOptions().SetFailuresPreprocessor(new CaltatraFailures.WarningFailurer()));
        t.Start();
        var level = Level.Create(doc, 3);
        doc.PostFailure(new FailureMessage(warning));
        doc.PostFailure(new FailureMessage(error));
        Assert.Equal(TransactionStatus.Committed, t.Commit());
        // These two checks show that the level survived the commit instead of being rolled back by
        // the posted error.
        Assert.True(level.IsValidObject);
        Assert.NotNull(doc.GetElement(level.Id));
    }
}
