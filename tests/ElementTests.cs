/*
 * Exercises the Mc wrappers and extension methods on one shared scene. Build makes a host document
 * with two levels, two walls, a hosted door and a floor, plus a link instance moved 100 ft along X
 * whose document holds a wall with a door; it then opens an McConnection on the host. Most facts
 * call Build first and read the instance fields it fills. xUnit makes a new class instance for
 * each test, so no test sees another's scene. The checks cover queries over host and link, id
 * strings that carry the link instance, quantities and levels, placement in host coordinates,
 * group copies, and parameter conditions for each comparison symbol.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class ElementTests
{
    /// <summary>
    /// Filled by Build: l0 is at elevation 0 and l1 at 10. w10 and w20 are host walls of 10 and 20
    /// ft on those levels, and lw is the link's wall. door sits in lw inside the link document, and
    /// hdoor sits in w10.
    /// </summary>
    Document doc;
    Level l0, l1;
    Wall w10, w20, lw;
    Floor floor;
    RevitLinkInstance link;
    FamilyInstance door, hdoor;

    /// <summary>
    /// Loads the family file into d and returns the first type that the loaded family lists.
    /// </summary>
    static FamilySymbol Door(Document d, string file)
    {
        d.LoadFamily(file, out Family fam);
        return (FamilySymbol)d.GetElement(fam.GetFamilySymbolIds().First());
    }

    // Host: levels 0 and 10, walls of 10 ft and 20 ft, a floor; a link with one wall, moved 100 ft along X.
    void Build()
    {
        doc = Host.NewDocument();
        var ldoc = doc.Application.NewProjectDocument(UnitSystem.Metric);
        var fam = Path.Combine(Path.GetTempPath(), "Door.rfa");
        File.WriteAllText(fam, "Category: OST_Doors\nBox: 3 0.5 7");
        Host.Run(ldoc, () =>
        {
            var ll = Level.Create(ldoc, 0);
            lw = Wall.Create(ldoc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), ll.Id, false);
            lw.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set("L1");
            // The door stands at x 5 in the link, so after the link is moved it lies at (105, 0,
            // 0) in host coordinates, as PlacementAndRelations expects.
            door = ldoc.Create.NewFamilyInstance(new XYZ(5, 0, 0), Door(ldoc, fam), lw, ll, StructuralType.NonStructural);
        });
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rvt");
        ldoc.SaveAs(path);
        Host.Run(doc, () =>
        {
            l0 = Level.Create(doc, 0);
            l1 = Level.Create(doc, 10);
            // The host walls run at y 20 and y 40, away from the link wall at y 0. This lets the
            // outlines in later tests pick a single wall by its y range.
            w10 = Wall.Create(doc, Line.CreateBound(new XYZ(0, 20, 0), new XYZ(10, 20, 0)), l0.Id, false);
            w20 = Wall.Create(doc, Line.CreateBound(new XYZ(0, 40, 0), new XYZ(20, 40, 0)), l1.Id, false);
            w10.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set("A1");
            w20.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set("B2");
            w10.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set("north");
            hdoor = doc.Create.NewFamilyInstance(new XYZ(5, 20, 0), Door(doc, fam), w10, l0, StructuralType.NonStructural);
            var sq = CurveLoop.Create(new List<Curve> { Line.CreateBound(new XYZ(0, 0, 0), new XYZ(5, 0, 0)), Line.CreateBound(new XYZ(5, 0, 0), new XYZ(5, 5, 0)),
                Line.CreateBound(new XYZ(5, 5, 0), new XYZ(0, 5, 0)), Line.CreateBound(new XYZ(0, 5, 0), new XYZ(0, 0, 0)) });
            floor = Floor.Create(doc, new List<CurveLoop> { sq }, doc.GetDefaultElementTypeId(ElementTypeGroup.FloorType), l0.Id);
            var type = RevitLinkType.Create(doc, ModelPathUtils.ConvertUserVisiblePathToModelPath(path), new RevitLinkOptions(false));
            link = RevitLinkInstance.Create(doc, type.ElementId);
            // Moving the link 100 ft along X puts lw between x 100 and x 110 in host coordinates.
            ElementTransformUtils.MoveElement(doc, link.Id, new XYZ(100, 0, 0));
        });
        new McConnection(doc).Open(doc);
    }

    static List<string> Ids(IEnumerable<McElement> els) => els.Select(e => e.Id).OrderBy(s => s).ToList();
    /// <summary>
    /// The box spans y -1 to 50 and z -1 to 20, which covers every wall in y and z, so only the x
    /// range selects. Box(95, 120) holds only the moved link wall, and Box(-5, 30) holds only the
    /// host walls.
    /// </summary>
    static Outline Box(double x0, double x1) => new Outline(new XYZ(x0, -1, -1), new XYZ(x1, 50, 20));

    // J3: queries reach the model and its link; link elements come back with their link instance.
    [Fact]
    public void QueriesCoverModelAndLinks()
    {
        Build();
        var walls = new McFilteredElementCollector(true, true, BuiltInCategory.OST_Walls).GetElements();
        // The three walls are w10, w20 and the link's lw.
        Assert.Equal(3, walls.Count);
        Assert.Same(link, walls.Single(e => e.Element == lw).LinkElement);
        Assert.Equal(new[] { lw }, doc.GetLinkElementsBy(BuiltInCategory.OST_Walls).Select(e => e.Element));
        Assert.Equal(new[] { floor.Id }, doc.GetElementsBy(typeof(Floor)).Select(e => e.Id));
        var box = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.CreateViaThicken(Line.CreateBound(new XYZ(104, 0, 1), new XYZ(106, 0, 1)), 2, XYZ.BasisZ) }, XYZ.BasisZ, 2);
        Assert.Equal(new[] { lw }, new McFilteredElementCollector(true, true, BuiltInCategory.OST_Walls).IntersectWithIterator(box).Select(e => e.Element));
        Assert.Equal(new[] { lw }, new McFilteredElementCollector(true, true, BuiltInCategory.OST_Walls, box).GetElements().Select(e => e.Element));
        Assert.Equal(new[] { lw }, doc.GetFilteredElementCollectors(true, true).OfCategory(BuiltInCategory.OST_Walls).IntersectWith(box).CollectToElements().Select(e => e.Element));
        // ProjectInformation has no geometry to intersect, so the host-only query comes back
        // empty.
        Assert.Empty(doc.GetFilteredElementCollectors(true, false).OfCategory(BuiltInCategory.OST_Walls).IntersectWith(doc.ProjectInformation).CollectToElements());
        Assert.Equal(new[] { link }, doc.GetRevitLinkInstances());
        Assert.Contains(doc.GetWallBasicTypes(), t => t.Id == w10.GetTypeId());
        Assert.Equal(new[] { hdoor.Symbol }, doc.GetDoorTypes());
        Assert.Same(hdoor.Symbol.Family, doc.GetFamilyByName(BuiltInCategory.OST_Doors, "Door"));
        Assert.Equal(new[] { hdoor }, doc.GetElementsBy(typeof(FamilyInstance), BuiltInCategory.OST_Doors, TargetSelectBy.Family, "Door"));
        // The link's door is found from the host document by its UniqueId alone.
        Assert.Same(door, doc.GetLinkElement(door.UniqueId).Element);
        ElementId Vft(ViewFamily f) => new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().First(t => t.ViewFamily == f).Id;
        var (plan, v3, vs, key, gp) = Host.Run(doc, () => (ViewPlan.Create(doc, Vft(ViewFamily.FloorPlan), l0.Id), View3D.CreateIsometric(doc, Vft(ViewFamily.ThreeDimensional)),
            ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_Walls)), ViewSchedule.CreateKeySchedule(doc, new ElementId(BuiltInCategory.OST_Rooms)), GlobalParameter.Create(doc, "G", SpecTypeId.Length)));
        Assert.Equal((plan, v3, vs, key, gp), (doc.GetViewByName(plan.Name), doc.DefaultView3d(), doc.GetViewSchedules().Single(), doc.GetViewKeySchedules().Single(), doc.GetGlobalParameterElements().Single()));
    }

    // J4: wrapping and the id strings of host and link elements.
    [Fact]
    public void IdsRoundTripThroughStrings()
    {
        Build();
        var host = McElement.Create(w10, null);
        var linked = lw.ToMc(link);
        Assert.Equal(w10.Id.IntegerValue.ToString(), host.Id);
        // A link element's id string is the link instance id in parentheses followed by the
        // element id, for example "(12)34". A host element's id string is just the number.
        Assert.Equal($"({link.Id.IntegerValue}){lw.Id.IntegerValue}", linked.Id);
        var back = linked.Id.ToMc();
        Assert.Same(lw, back.Element);
        Assert.Same(link, back.LinkElement);
        Assert.Same(lw, lw.Id.ToMc(link).Element);
        Assert.Equal((w10, lw), (host.Id.ToElement(), linked.Id.ToElement()));
        // The parenthesised id here belongs to a wall, not a link instance, so the string resolves
        // to an invalid wrapper.
        Assert.False($"({w10.Id.IntegerValue}){w10.Id.IntegerValue}".ToMc().IsValid());
        // A bullet separates ids in a list string, and both host and link ids parse back in order.
        Assert.Equal(new[] { w10, lw }, (host.Id + "•" + linked.Id).ToMcList().ToElements());
        Assert.Equal(new[] { w10.Id, w20.Id }, new List<Element> { w10, w20 }.ToIds());
        Assert.True(host.IsValid() && host.IsEditable() && host.IsWorkSetOpen());
        // Deleting the wall after wrapping makes the same wrapper report itself invalid.
        Host.Run(doc, () => doc.Delete(w10.Id));
        Assert.False(host.IsValid());
    }

    // J4 rule: empty, malformed or unknown id strings give an empty wrapper.
    [Theory]
    [InlineData("")]
    [InlineData("abc")]
    [InlineData("(x)5")]
    [InlineData("(5)x")]
    [InlineData("999999")]
    public void BadIdStringsGiveInvalidElements(string s)
    {
        Build();
        // The cases cover an empty string, no number, a bad link part, a bad element part and an
        // id that matches nothing.
        Assert.False(s.ToMc().IsValid());
    }

    // J5: quantities, names and levels of the model.
    [Fact]
    public void QuantitiesAndMetadata()
    {
        Build();
        Assert.Equal(10, w10.Height(), 6);
        // The test expects a width of 5, written as 100 / (2 * 10).
        Assert.Equal(100 / (2 * 10.0), w10.Width(), 6);
        Assert.Equal(100, w10.Area(), 6);
        Assert.Equal(("A1", "north"), (w10.Mark(), w10.Comments()));
        Assert.Same(w10.WallType, w10.ToMc().GetTypeElement());
        Assert.Equal(new[] { l0, l1 }, doc.GetSortedLevels_Elevation());
        Assert.Equal(new[] { l1 }, l0.LevelsTop());
        Assert.Equal(new[] { l0 }, l1.LevelsBottom());
        Assert.Same(l1, doc.GetLevelBy(12.0));
        Assert.Same(l1, doc.GetLevelBy(l1.Name));
        Assert.Same(l1, McLevel.GetGeometryObjectBottomLevel(Line.CreateBound(new XYZ(0, 0, 10), new XYZ(5, 0, 10))));
        Assert.Same(l1, McLevel.GetGeometryObjectBottomLevel(Line.CreateBound(new XYZ(0, 0, 15), new XYZ(5, 0, 15))));
        // Millimetres come back as signed metres with three decimals: 3502 gives +3.500 and -12
        // gives -0.010.
        Assert.Equal("+3.500", McLevel.ConvertToElevation(3502));
        Assert.Equal("-0.010", McLevel.ConvertToElevation(-12));
        // Ten feet is 3048 mm, since one foot is 304.8 mm.
        Assert.Equal(3048, 10.0.ToMm(), 6);
        Assert.Contains(BuiltInCategory.OST_Walls, CaltatraBuiltInCategory.ModelCategories());
        Assert.Equal((CategoryType.Model, CategoryType.Annotation), (w10.GetCategoryType(), l0.GetCategoryType()));
        Assert.Equal("Door", hdoor.GetFamilyName());
        var phases = new FilteredElementCollector(doc).OfClass(typeof(Phase)).Cast<Phase>().ToList();
        // The expected phase numbers are 1 and 2 for the first two phases, -1 for an invalid id,
        // and 10000 for the demolished number of an invalid id.
        Assert.Equal((1, 2, -1, 10000), (phases[0].PhaseNumber(), McPhase.PhaseNumber(phases[1].Id, doc), McPhase.PhaseNumber(ElementId.InvalidElementId, doc), McPhase.PhaseDemolishedNumber(ElementId.InvalidElementId, doc)));
    }

    // J5 rule: values round to the document's display accuracy (plain or exponent form) only in imperial documents.
    [Fact]
    public void RoundingFollowsDocumentAccuracy()
    {
        var doc = new Application().NewProjectDocument(UnitSystem.Imperial);
        var units = doc.GetUnits();
        // Length is shown in feet to 1e-5, so 1.234567 rounds to 1.23457. Area keeps its own
        // format, and the test expects 1.23.
        units.SetFormatOptions(SpecTypeId.Length, new FormatOptions(UnitTypeId.Feet, 1e-5));
        Host.Run(doc, () => doc.SetUnits(units));
        new McConnection(doc).Open(doc);
        Assert.Equal((1.23457, 1.23), (1.234567.rnd_Length(), 1.234567.rnd_Area()));
        // Once a new document has been made by Host.NewDocument, the same value is expected back
        // unrounded.
        Host.NewDocument();
        Assert.Equal(1.234567, 1.234567.rnd_Length());
    }

    // J6: placement in host coordinates, relations and moves; a wall's base loop is its location line.
    [Fact]
    public void PlacementAndRelations()
    {
        Build();
        var linked = lw.ToMc(link);
        // The link wall's local end (10, 0, 0) plus the link's 100 ft move gives (110, 0, 0). Its
        // midpoint also takes half the 10 ft height, giving (105, 0, 5).
        Assert.True(linked.BaseCurve().GetEndPoint(1).IsAlmostEqualTo(new XYZ(110, 0, 0)));
        Assert.True(linked.MidPoint().IsAlmostEqualTo(new XYZ(105, 0, 5)));
        Assert.True(linked.GetTransform().Origin.IsAlmostEqualTo(new XYZ(100, 0, 0)));
        Assert.Same(l1, w20.ToMc().GetLevel().Element);
        var d = door.ToMc(link);
        Assert.Same(lw, d.Host().Element);
        Assert.Same(link, d.Host().LinkElement);
        // The link wall's nested elements are its door, wrapped with the same link, so the id
        // strings match.
        Assert.Equal(new[] { d.Id }, lw.ToMc(link).NestedElements().Select(e => e.Id));
        Assert.Equal(new Element[] { w20 }, l1.NestedElements());
        Assert.Contains(lw, link.NestedElements());
        Assert.True(d.GetLocationPoint().IsAlmostEqualTo(new XYZ(105, 0, 0)));
        Assert.True(d.GetTransform().Origin.IsAlmostEqualTo(new XYZ(105, 0, 0)));
        // A second instance of the same link is turned 90 degrees about Z and then moved 50 ft.
        // The door's local (5, 0, 0) turns to (0, 5, 0), then moves to (50, 5, 0).
        var turned = Host.Run(doc, () => { var t = RevitLinkInstance.Create(doc, link.GetTypeId()); ElementTransformUtils.RotateElement(doc, t.Id, Line.CreateBound(XYZ.Zero, XYZ.BasisZ), Math.PI / 2); ElementTransformUtils.MoveElement(doc, t.Id, new XYZ(50, 0, 0)); return t; });
        Assert.True(door.ToMc(turned).GetTransform().Origin.IsAlmostEqualTo(new XYZ(50, 5, 0)));
        Host.Run(doc, () => { hdoor.SetLocationPoint(new XYZ(6, 20, 0)); hdoor.SetLocationRotation(Math.PI / 2); });
        Assert.True(hdoor.GetLocationPoint().IsAlmostEqualTo(new XYZ(6, 20, 0)));
        Assert.Equal(Math.PI / 2, hdoor.GetLocationRotation(), 6);
        // Shifting w10 by 3 along X moves its start from (0, 20, 0) to (3, 20, 0).
        w10.TransformX(3, true);
        Assert.True(w10.BaseCurve().GetEndPoint(0).IsAlmostEqualTo(new XYZ(3, 20, 0)));
        Host.Run(doc, () => w10.SetLocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(0, 7, 0))));
        Assert.Equal(7, w10.BaseCurve().Length, 6);
        // The base loop length equals the new 7 ft location line.
        Assert.Equal(7, w10.BaseCurveLoop().GetExactLength(), 6);
    }

    // J6: the same member in every other copy of a group, in the model and in a link.
    [Fact]
    public void SimilarElementsInOtherGroupCopies()
    {
        Build();
        // Groups both host walls and places a copy of that group 100 ft along Y. The similar
        // element of w20 is the copy's 20 ft member.
        var copy = Host.Run(doc, () => doc.Create.PlaceGroup(new XYZ(0, 100, 0), doc.Create.NewGroup(new List<ElementId> { w10.Id, w20.Id }).GroupType));
        var similar = w20.ToMc().SimilarElementsInGroups().Single().Element;
        Assert.Contains(similar.Id, copy.GetMemberIds());
        Assert.Equal(20, similar.BaseCurve().Length, 6);
        var ldoc = link.GetLinkDocument();
        // The same is repeated inside the link document, where a group of lw is copied and the
        // expected similar ids are the copy's member ids.
        var lcopy = Host.Run(ldoc, () => ldoc.Create.PlaceGroup(new XYZ(0, 100, 0), ldoc.Create.NewGroup(new List<ElementId> { lw.Id }).GroupType));
        Assert.Equal(lcopy.GetMemberIds(), lw.ToMc(link).SimilarElementsInGroups().Select(e => e.Element.Id));
    }

    // J3 rule: each comparison symbol on a number (wall length 10 or 20 ft); '!' inverts.
    [Theory]
    [InlineData("=", "10", "A1")]
    [InlineData("<", "15", "A1")]
    [InlineData(">", "15", "B2")]
    [InlineData(">=", "20", "B2")]
    [InlineData("<=", "10", "A1")]
    [InlineData("!=", "10", "B2")]
    public void NumberConditions(string symbol, string value, string mark)
    {
        Build();
        // Only host walls are queried, with lengths of 10 ft for A1 and 20 ft for B2. For example,
        // "<" 15 keeps only the 10 ft wall.
        var cond = new List<McParameterValueProvider> { new() { ParameterName = "Length", MathSymbol = symbol, Value = value } };
        Assert.Equal(new[] { mark }, new McFilteredElementCollector(true, false, new List<BuiltInCategory> { BuiltInCategory.OST_Walls }, cond).GetElements().Select(e => e.Element.Mark()));
    }

    // J3 rule: in a document shown in imperial units, a length given in its display unit (inches) is compared in feet;
    // the step on a single source inverts on '!' too.
    [Fact]
    public void NumberConditionInDisplayUnit()
    {
        doc = new Application().NewProjectDocument(UnitSystem.Imperial);
        new McConnection(doc).Open(doc);
        Host.Run(doc, () =>
        {
            var units = doc.GetUnits();
            // The document shows length in inches, while the walls and model lines are 10 and 20
            // ft, that is 120 and 240 inches.
            units.SetFormatOptions(SpecTypeId.Length, new FormatOptions(UnitTypeId.Inches));
            doc.SetUnits(units);
            var level = Level.Create(doc, 0);
            var plane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero));
            foreach (var (x, mark) in new[] { (10.0, "A1"), (20.0, "B2") })
            {
                Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(x, 0, 0)), level.Id, false).get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set(mark);
                doc.Create.NewModelCurve(Line.CreateBound(XYZ.Zero, new XYZ(x, 0, 0)), plane);
            }
        });
        // A value of 150 inches is 12.5 ft, so "<" keeps only the 10 ft wall A1.
        var cond = new List<McParameterValueProvider> { new() { ParameterName = "Length", MathSymbol = "<", Value = "150" } };
        Assert.Equal(new[] { "A1" }, new McFilteredElementCollector(true, false, new List<BuiltInCategory> { BuiltInCategory.OST_Walls }, cond).GetElements().Select(e => e.Element.Mark()));
        // The second argument of FilteredElementCollectorUtil is null, so there is a single
        // source. The step narrows it through the ref parameter.
        var lines = new FilteredElementCollectorUtil(new FilteredElementCollector(doc).OfClass(typeof(CurveElement)), null);
        // A value of 120 inches is 10 ft, so "!=" drops the 10 ft line and leaves the 20 ft one.
        Assert.True(Mc_Collector.CollectParameterNumberRule(ref lines, "Length", "!=", "120"));
        Assert.Equal(20, ((CurveElement)lines.collector.Single()).GeometryCurve.Length, 6);
    }

    // J3 rule: each comparison symbol on text (marks A1, B2), in the parameter step and in the text-rule step.
    [Theory]
    [InlineData("=", "A1", "A1")]
    [InlineData("!=", "A1", "B2")]
    [InlineData("Contains", "2", "B2")]
    [InlineData("BeginsWith", "A", "A1")]
    [InlineData("EndsWith", "1", "A1")]
    [InlineData(">", "A1", "B2")]
    [InlineData(">=", "A5", "B2")]
    [InlineData("<", "B2", "A1")]
    [InlineData("<=", "B1", "A1")]
    public void TextConditions(string symbol, string value, string mark)
    {
        Build();
        var cond = new List<McParameterValueProvider> { new() { ParameterName = "Mark", MathSymbol = symbol, Value = value } };
        Assert.Equal(new[] { mark }, new McFilteredElementCollector(true, false, typeof(Wall), cond).GetElements().Select(e => e.Element.Mark()));
        // The text-rule step is checked only for "=", ">", ">=", "<" and "<=", which are the
        // symbols of at most two characters without '!'.
        if (symbol.Length > 2 || symbol.Contains("!")) return;
        var walls = new FilteredElementCollectorUtil(new FilteredElementCollector(doc).OfClass(typeof(Wall)), null);
        Mc_Collector.MathSymbolStringElements(ref walls, "Mark", value, symbol, out _);
        Assert.Equal(new[] { mark }, walls.collector.Select(e => e.Mark()));
    }

    // J3 rule: an id condition on a level parameter keeps the elements of that level; '!' inverts.
    [Theory]
    [InlineData("=", "B2")]
    [InlineData("!=", "A1")]
    public void LevelConditions(string symbol, string mark)
    {
        Build();
        // The value is l1's id number, so "=" keeps the wall based on l1 (B2) and "!=" keeps the
        // wall on l0 (A1).
        var cond = new List<McParameterValueProvider> { new() { ParameterName = "Base Constraint", MathSymbol = symbol, Value = l1.Id.IntegerValue.ToString() } };
        Assert.Equal(new[] { mark }, new McFilteredElementCollector(true, false, typeof(Wall), cond).GetElements().Select(e => e.Element.Mark()));
    }

    // J3 rule: the flags split host and link results; an outline is taken into the link's coordinates.
    [Fact]
    public void HostAndLinkSplit()
    {
        Build();
        var host = Ids(new McFilteredElementCollector(true, false, BuiltInCategory.OST_Walls).GetElements());
        var links = new McFilteredElementCollector(false, true, BuiltInCategory.OST_Walls).GetElements();
        Assert.Equal(Ids(new[] { w10.ToMc(), w20.ToMc() }), host);
        Assert.All(links, e => Assert.Same(link, e.LinkElement));
        Assert.Equal(new[] { lw }, links.Select(e => e.Element));
        Assert.Equal(new[] { lw }, new McFilteredElementCollector(true, true, BuiltInCategory.OST_Walls, Box(95, 120)).GetElements().Select(e => e.Element));
        // The outline is given in host coordinates, where lw lies at x 100 to 110, so nothing is
        // found. Checked in the link's own coordinates without the move, lw's x 0 to 10 would fall
        // inside -5 to 30.
        Assert.Empty(doc.GetLinkElementsBy(BuiltInCategory.OST_Walls, Box(-5, 30)));
        var marked = new List<McParameterValueProvider> { new() { ParameterName = "Mark", MathSymbol = "BeginsWith", Value = "L" } };
        // Box(-5, 120) covers all three walls, and the mark condition leaves only the link's wall
        // L1.
        Assert.Same(link, new McFilteredElementCollector(true, true, BuiltInCategory.OST_Walls, Box(-5, 120), marked).GetElements().Single().LinkElement);
        Assert.Equal(new[] { lw }, new McFilteredElementCollector(link).GetElements().Where(e => e.Element is Wall).Select(e => e.Element));
    }

    // J3 rule: a level step drops the sources that lack the level (the link has no second level), in either form.
    [Fact]
    public void LevelStepSkipsSourcesWithoutTheLevel()
    {
        Build();
        // The link has no level with l1's name, so the link source is dropped and only w20
        // remains, whether OfLevel or CollectLevelFilter is used.
        Assert.Equal(new[] { w20 }, doc.GetFilteredElementCollectors(true, true).OfCategory(BuiltInCategory.OST_Walls).OfLevel(l1.Name).CollectToElements().Select(e => e.Element));
        var walls = doc.GetFilteredElementCollectors(true, true).OfCategory(BuiltInCategory.OST_Walls);
        Mc_Collector.CollectLevelFilter(ref walls, l1.Name);
        Assert.Equal(new[] { w20 }, walls.CollectToElements().Select(e => e.Element));
    }

    // J3 rule: excluded ids drop out of every later read; they are the host's ids, so the link keeps its elements.
    [Fact]
    public void ExclusionAppliesToLaterReads()
    {
        Build();
        var q = new McFilteredElementCollector(true, true, BuiltInCategory.OST_Walls);
        // The ids are checked only against host elements, so lw stays even though its own id is in
        // the list.
        q.CollectExclude(new List<ElementId> { w10.Id, lw.Id });
        Assert.Equal(new Element[] { w20, lw }, q.GetElements().Select(e => e.Element));
    }

    // J3 rule: a query over given elements keeps to them and narrows by an outline.
    [Fact]
    public void GivenElementsNarrowByOutline()
    {
        Build();
        var given = new List<Element> { w10, w20, floor };
        Assert.Equal(given, new McFilteredElementCollector(given).GetElements().Select(e => e.Element));
        // The outline covers y 39 to 41, which contains only w20 at y 40.
        Assert.Equal(new[] { w20 }, new McFilteredElementCollector(given, new Outline(new XYZ(-1, 39, -1), new XYZ(25, 41, 20))).GetElements().Select(e => e.Element));
    }
}
