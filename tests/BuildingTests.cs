using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class BuildingTests
{
    /// <summary>
    /// Builds a closed loop of four bound lines at z = 0, running counter-clockwise for x0 &lt; x1
    /// and y0 &lt; y1. For example, Rect(0, 0, 10, 20) gives (0,0) → (10,0) → (10,20) → (0,20) →
    /// (0,0). Callers rely on this order: in JoinedAndConnectedElements, index 0 is the wall along
    /// y = 0 and index 2 is the one along y = 10.
    /// </summary>
    static CurveLoop Rect(double x0, double y0, double x1, double y1) => CurveLoop.Create(new List<Curve> {
        Line.CreateBound(new XYZ(x0, y0, 0), new XYZ(x1, y0, 0)), Line.CreateBound(new XYZ(x1, y0, 0), new XYZ(x1, y1, 0)),
        Line.CreateBound(new XYZ(x1, y1, 0), new XYZ(x0, y1, 0)), Line.CreateBound(new XYZ(x0, y1, 0), new XYZ(x0, y0, 0)) });

    /// <summary>
    /// Takes the first element of class T that the collector yields. It throws
    /// InvalidOperationException when the document holds none. The tests use it to pick default
    /// system, duct, pipe, conduit and insulation types.
    /// </summary>
    static T First<T>(Document doc) where T : Element => new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().First();

    // A 10 x 20 ft box of walls split by a wall at y = 10, a room on each side and a door in the middle wall.
    static (Level level, Wall middle, Room a, Room b, FamilyInstance door) TwoRooms(Document doc)
    {
        // The door family is written as a text file in the temp folder and rewritten on every
        // call, so each test loads the same content. Its Category line names OST_Doors. Its Box
        // line (3 0.5 7) is what the door's mid-height of 3.5 in
        // OpeningNormalWidthAndWallOffsetPoints comes from.
        var file = Path.Combine(Path.GetTempPath(), "Door 900.rfa");
        File.WriteAllText(file, "Category: OST_Doors\nBox: 3 0.5 7\n");
        // Everything that changes the document runs inside Host.Run, which hands back the lambda's
        // value. Here that value is a tuple, so the caller gets the level, walls, rooms and door
        // in one step.
        return Host.Run(doc, () =>
        {
            var level = Level.Create(doc, 0);
            foreach (Curve c in Rect(0, 0, 10, 20)) Wall.Create(doc, c, level.Id, false);
            // Splits the 10 x 20 box into two 10 x 10 halves. Room a is placed at (5,5) in the
            // lower half and room b at (5,15) in the upper half.
            var middle = Wall.Create(doc, Line.CreateBound(new XYZ(0, 10, 0), new XYZ(10, 10, 0)), level.Id, false);
            var a = doc.Create.NewRoom(level, new UV(5, 5));
            var b = doc.Create.NewRoom(level, new UV(5, 15));
            doc.LoadFamily(file, out Family family);
            var symbol = (FamilySymbol)doc.GetElement(family.GetFamilySymbolIds().First());
            // Hosts the door in the middle wall at the wall's midpoint (5,10). This makes the door
            // the one opening between rooms a and b.
            var door = doc.Create.NewFamilyInstance(new XYZ(5, 10, 0), symbol, middle, level, StructuralType.NonStructural);
            return (level, middle, a, b, door);
        });
    }

    // J24: a door in the wall between two rooms leads from one into the other; each room is bounded by four walls.
    [Fact]
    public void DoorLiesBetweenTwoRooms()
    {
        var doc = Host.NewDocument();
        var (_, middle, a, b, door) = TwoRooms(doc);
        // GetSpatialElements reports ids as text. The expected pair is therefore built from
        // IntegerValue.ToString(), and both sides are compared as an ordered sequence.
        Assert.Equal(new[] { a.Id.IntegerValue.ToString(), b.Id.IntegerValue.ToString() }, door.GetSpatialElements().Select(x => x.Id).OrderBy(x => x));
        Assert.Equal(4, a.GetBoundaryWalls().Count());
        Assert.Contains(b.GetBoundaryWalls(), x => x.Element.Id == middle.Id);
        // Room a spans x 0..10 and y 0..10, so its base loop encloses 10 × 10 = 100 square feet.
        Assert.Equal(100, CaltatraCurveLoop.Area(a.BaseCurveLoop(null)), 6);
        // The list overload is expected to pass even though only (5,15,1) lies in room b and
        // (5,5,1) lies in room a. So one point inside is enough for it to return true.
        Assert.True(b.IsInside(new List<XYZ> { new XYZ(5, 5, 1), new XYZ(5, 15, 1) }));
        Assert.False(a.IsInside(new XYZ(5, 15, 1)));
    }

    // J24 rules: a curtain wall's panels follow its grid and it has no mullions until some are added; wall kinds,
    // length and arc centre.
    [Fact]
    public void CurtainWallPanelsAndWallShapes()
    {
        var doc = Host.NewDocument();
        var (wall, arc, basic) = Host.Run(doc, () =>
        {
            var level = Level.Create(doc, 0);
            // A 12 ft long, 10 ft high wall made with the default curtain system type. This is why
            // wall.CurtainGrid can be used on the next lines.
            var w = Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(12, 0, 0)), doc.GetDefaultElementTypeId(ElementTypeGroup.CurtainSystemType), level.Id, 10, 0, false, false);
            // With false as the first argument, the grid lines are vertical, placed at x = 4 and x
            // = 8. They cut the 12 ft length into three columns.
            w.CurtainGrid.AddGridLine(false, new XYZ(4, 0, 0), false);
            w.CurtainGrid.AddGridLine(false, new XYZ(8, 0, 0), false);
            // A single horizontal line at z = 5 halves the 10 ft height. Three columns times two
            // rows gives the 6 panels asserted below.
            w.CurtainGrid.AddGridLine(true, new XYZ(0, 0, 5), false);
            var a = Wall.Create(doc, Arc.Create(new XYZ(25, 0, 0), new XYZ(15, 0, 0), new XYZ(20, 5, 0)), level.Id, false);
            return (w, a, Wall.Create(doc, Line.CreateBound(new XYZ(0, 30, 0), new XYZ(6, 30, 0)), level.Id, false));
        });
        Assert.Equal(6, wall.CurtainPanels().Count(x => x is Panel));
        Assert.Equal(6, wall.CurtainGrid.CurtainPanels(doc).Count);
        Assert.Empty(wall.CurtainMullions());
        Assert.Empty(basic.CurtainPanels());
        Assert.True(wall.IsCurtain() && !wall.IsBasic() && !wall.IsStacked() && basic.IsBasic() && !basic.IsEmbedded());
        Assert.Equal(12, wall.Length(), 9);
        Assert.True(arc.IsArc() && !basic.IsArc());
        // The arc runs from (25,0,0) to (15,0,0) through (20,5,0). That makes it a half circle of
        // radius 5 centred at (20,0,0).
        Assert.True(arc.ArcCenter(null).IsAlmostEqualTo(new XYZ(20, 0, 0)));
        // For a straight wall, ArcCenter is expected to give the midpoint of its line. Here that
        // is (3,30,0), halfway along (0,30,0)–(6,30,0).
        Assert.True(basic.ArcCenter(null).IsAlmostEqualTo(new XYZ(3, 30, 0)));
    }

    // J24 rules: a floor's sketch gives its profile and model curves; thickness and layers come from its type,
    // the area from the host; elements that have no compound structure give none.
    [Fact]
    public void FloorSketchThicknessAndLayers()
    {
        var doc = Host.NewDocument();
        var (level, floor) = Host.Run(doc, () =>
        {
            var l = Level.Create(doc, 0);
            return (l, Floor.Create(doc, new List<CurveLoop> { Rect(0, 0, 4, 5) }, doc.GetDefaultElementTypeId(ElementTypeGroup.FloorType), l.Id));
        });
        Assert.Equal(floor.SketchId, floor.GetSketch().Id);
        var profile = floor.GetProfile();
        // The floor was made from one rectangular loop, so the profile holds a single loop of four
        // curves.
        Assert.Equal(4, profile.Single().Size);
        var curves = floor.GetBaseModelCurves();
        Assert.Equal(profile[0].Cast<Curve>().Select(c => c.Length), curves.Select(c => c.GeometryCurve.Length));
        Assert.Equal(curves.Select(c => c.Id), floor.GetSketchModelCurves().Select(c => c.Id));
        // 300 / 304.8 is 300 mm expressed in feet. The default floor type is expected to have one
        // layer of that width, as the layer assertion below checks.
        Assert.Equal(300 / 304.8, floor.GetThickness(), 9);
        Assert.Equal(300 / 304.8, floor.FloorType.GetThickness(), 9);
        // The sketch is 4 × 5, so the area is 20 square feet.
        Assert.Equal(20, floor.GetArea(), 9);
        Assert.Equal(300 / 304.8, floor.GetCompoundStructureLayers().Single().Width, 9);
        Assert.Same(floor.FloorType.GetCompoundStructure(), floor.GetCompoundStructure());
        // A level has no compound structure. GetCompoundStructureLayers gives an empty list for
        // it, while GetCompoundStructure gives null.
        Assert.Empty(level.GetCompoundStructureLayers());
        Assert.Null(level.GetCompoundStructure());
    }

    // J24 rules: the normal of a door and a wall's points on a location line lie across the wall; a rectangular
    // wall opening's width and area.
    [Fact]
    public void OpeningNormalWidthAndWallOffsetPoints()
    {
        var doc = Host.NewDocument();
        var (_, middle, _, b, door) = TwoRooms(doc);
        // The normal line of the door is expected to run across the middle wall. Since the wall
        // lies along y = 10, the line's direction is ±Y; which sign is not fixed, so both are
        // accepted.
        var normal = door.GetLineNormal(null, 2);
        Assert.True(normal.Direction.IsAlmostEqualTo(XYZ.BasisY) || normal.Direction.IsAlmostEqualTo(-XYZ.BasisY));
        // The midpoint of the normal sits at the door's location (5,10). Its height is 3.5, half
        // of the 7 in the family's Box line.
        Assert.True(normal.Evaluate(0.5, true).IsAlmostEqualTo(new XYZ(5, 10, 3.5)));
        var pts = middle.GetPointsOffset(null, WallLocationLine.FinishFaceExterior);
        // 100 / 304.8 ft is half the thickness of a 200 mm wall. The exterior finish line is
        // therefore the wall line moved that far along the wall's Orientation.
        var side = middle.Orientation * 100 / 304.8;
        Assert.True(pts[0].IsAlmostEqualTo(new XYZ(0, 10, 0) + side) && pts[1].IsAlmostEqualTo(new XYZ(10, 10, 0) + side));
        var opening = Host.Run(doc, () => doc.Create.NewOpening(middle, new XYZ(1, 10, 1), new XYZ(3, 10, 4)));
        // The opening runs from x = 1 to x = 3 and from z = 1 to z = 4. That gives a width of 2
        // and an area of 2 × 3 = 6.
        Assert.Equal(2, opening.Width(), 9);
        Assert.Equal(6, opening.Area(), 9);
        // The opening's normal passes through the opening's centre, (2, 10, 2.5).
        Assert.True(opening.GetLineNormal(null, 2).Evaluate(0.5, true).IsAlmostEqualTo(new XYZ(2, 10, 2.5)));
        Assert.Equal(new[] { door.Id, opening.Id }, b.GetBoundaryOpenings().Select(x => x.Element.Id).OrderBy(x => x.IntegerValue));
    }

    // J24 rules: a part's host is the element it was made from; a revision's clouds.
    [Fact]
    public void PartHostAndRevisionClouds()
    {
        var doc = Host.NewDocument();
        var (wall, part, rev) = Host.Run(doc, () =>
        {
            var level = Level.Create(doc, 0);
            var w = Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), level.Id, false);
            // The wall is split into parts here. The part is fetched at the end of the lambda with
            // GetAssociatedParts, and Single expects exactly one part made from this wall.
            PartUtils.CreateParts(doc, new List<ElementId> { w.Id });
            var r = Revision.Create(doc);
            var view = ViewPlan.Create(doc, new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().First(t => t.ViewFamily == ViewFamily.FloorPlan).Id, level.Id);
            RevisionCloud.Create(doc, view, r.Id, new List<Curve> { Line.CreateBound(XYZ.Zero, XYZ.BasisX) });
            // A second cloud is made on a second revision. Clouds() on r must therefore return
            // only the cloud that points at r.
            RevisionCloud.Create(doc, view, Revision.Create(doc).Id, new List<Curve> { Line.CreateBound(XYZ.Zero, XYZ.BasisY) });
            return (w, (Part)doc.GetElement(PartUtils.GetAssociatedParts(doc, w.Id, true, true).Single()), r);
        });
        Assert.Equal(wall.Id, part.PartHost().Element.Id);
        // The assertion also proves that Clouds() returns the cloud's RevisionId, not just any
        // cloud in the view.
        Assert.Equal(rev.Id, rev.Clouds().Single().RevisionId);
    }

    // J25: a duct joined to another, with insulation; its connectors, the element across the joint, the
    // insulation thickness; a conduit's sizes come from its standard.
    [Fact]
    public void DuctWithInsulation()
    {
        var doc = Host.NewDocument();
        var (d1, d2, ins, conduit) = Host.Run(doc, () =>
        {
            var level = Level.Create(doc, 0);
            var sys = First<MechanicalSystemType>(doc).Id;
            var type = First<DuctType>(doc).Id;
            var a = Duct.Create(doc, sys, type, level.Id, new XYZ(0, 0, 10), new XYZ(10, 0, 10));
            var b = Duct.Create(doc, sys, type, level.Id, new XYZ(10, 0, 10), new XYZ(10, 8, 10));
            // Joins duct a's end at x = 10 to duct b's start at (10,0,10). These are the only
            // connectors picked by the X > 5 and Y < 1 tests.
            a.GetConnectors().First(c => c.Origin.X > 5).ConnectTo(b.GetConnectors().First(c => c.Origin.Y < 1));
            var i = DuctInsulation.Create(doc, a.Id, First<DuctInsulationType>(doc).Id, 0.1);
            var c = Autodesk.Revit.DB.Electrical.Conduit.Create(doc, First<Autodesk.Revit.DB.Electrical.ConduitType>(doc).Id, XYZ.Zero, new XYZ(5, 0, 0), level.Id);
            return (a, b, i, c);
        });
        Assert.Equal(ins.Id, d1.Insulation().Id);
        Assert.Null(d1.Lining());
        Assert.Equal(0.1, d1.InsulationThickness());
        // A duct without insulation gives a thickness of 0, not null or an exception.
        Assert.Equal(0, d2.InsulationThickness());
        var lining = Host.Run(doc, () => DuctLining.Create(doc, d2.Id, First<DuctLiningType>(doc).Id, 0.05));
        Assert.Equal(lining.Id, d2.Lining().Id);
        Assert.Equal(ConnectorProfileType.Rectangular, d1.GetShape());
        // The cast makes the call use the GetConnectors taking an Element. It returns the duct's
        // two end connectors: the one at x = 10 leads to d2, and the one at x = 0 is open.
        var joint = ((Element)d1).GetConnectors();
        Assert.Equal(2, joint.Count);
        Assert.Equal(d2.Id, joint.Single(c => c.Origin.X > 5).GetElements().Single().Id);
        Assert.Empty(joint.Single(c => c.Origin.X < 5).GetElements());
        // Conduit sizes come back in feet, and multiplying by 12 turns them into inches. For
        // example, a NominalDiameter of 0.0625 ft gives 0.75 in.
        Assert.Equal(new[] { 0.5, 0.75, 1, 1.25, 1.5, 2 }, CaltatraConduit.GetSizes(conduit).Select(s => s.NominalDiameter * 12));
    }

    // J25: a rebar set of five bars two feet apart: count, spacing, one loop per bar position, lengthening.
    [Fact]
    public void RebarSet()
    {
        var doc = Host.NewDocument();
        var rebar = Host.Run(doc, () =>
        {
            var level = Level.Create(doc, 0);
            var wall = Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), level.Id, true);
            var curves = new List<Curve> { Line.CreateBound(new XYZ(1, 0, 1), new XYZ(1, 0, 8)), Line.CreateBound(new XYZ(1, 0, 8), new XYZ(1, 0.2, 8)) };
            var r = Rebar.CreateFromCurves(doc, RebarStyle.Standard, RebarBarType.Create(doc), null, null, wall, XYZ.BasisX, curves, RebarHookOrientation.Right, RebarHookOrientation.Right, true, true);
            // Lays out 5 bars 2 ft apart along the wall direction, starting from the bar drawn at
            // x = 1. The bars sit at x = 1, 3, 5, 7 and 9, so the last loop starts at (9,0,1).
            r.GetShapeDrivenAccessor().SetLayoutAsNumberWithSpacing(5, 2, true, true, true);
            return r;
        });
        Assert.Equal(5, rebar.Count());
        Assert.Equal(2, rebar.Spacing(), 9);
        Assert.False(rebar.IsSingleLine());
        var loops = rebar.CurveLoops();
        Assert.Equal(5, loops.Count);
        Assert.True(loops[4].First().GetEndPoint(0).IsAlmostEqualTo(new XYZ(9, 0, 1)));
        // Offsetting the end point by 1 stretches the first segment from z 1..8 to z 1..9, so its
        // length goes from 7 to 8.
        Host.Run(doc, () => rebar.Offset(XYZType.EndPoint, 1));
        Assert.Equal(8, rebar.GetCenterlineCurves(true, true, true)[0].Length, 9);
        // Offsetting the start point by 1 then moves the bar's start down to z = 0. The end stays
        // at z = 9 from the previous step.
        Host.Run(doc, () => rebar.Offset(XYZType.StartPoint, 1));
        var bar = rebar.GetCenterlineCurves(true, true, true)[0];
        Assert.True(bar.GetEndPoint(0).IsAlmostEqualTo(new XYZ(1, 0, 0)) && bar.GetEndPoint(1).IsAlmostEqualTo(new XYZ(1, 0, 9)));
    }

    /// <summary>
    /// Each call makes a fresh document with one 10 ft wall along x at each given y, plus a floor
    /// plan made active. For example, ParallelWalls(0, 6) gives walls on y = 0 and y = 6. The
    /// dimension tests need the plan view.
    /// </summary>
    static (Document doc, View view, Wall[] walls) ParallelWalls(params double[] ys)
    {
        var doc = Host.NewDocument();
        var (view, walls) = Host.Run(doc, () =>
        {
            var level = Level.Create(doc, 0);
            var v = ViewPlan.Create(doc, new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().First(t => t.ViewFamily == ViewFamily.FloorPlan).Id, level.Id);
            doc.ActiveView = v;
            return (v, ys.Select(y => Wall.Create(doc, Line.CreateBound(new XYZ(0, y, 0), new XYZ(10, y, 0)), level.Id, false)).ToArray());
        });
        return (doc, view, walls);
    }

    /// <summary>
    /// Takes the first side face reference of the given shell layer and resolves it to the wall's
    /// Face. The dimension tests measure between these faces.
    /// </summary>
    static Face Side(Wall w, ShellLayerType side) { var r = HostObjectUtils.GetSideFaces(w, side)[0]; return (Face)w.GetGeometryObjectFromReference(r); }

    // J26: a dimension between the facing sides of two walls measures the gap between them.
    [Fact]
    public void DimensionBetweenTwoWalls()
    {
        var (doc, view, w) = ParallelWalls(0, 6);
        var line = Line.CreateBound(new XYZ(5, -2, 0), new XYZ(5, 8, 0));
        var dim = Host.Run(doc, () => CaltatraDimension.Create(line, new List<Face> { Side(w[0], ShellLayerType.Exterior), Side(w[1], ShellLayerType.Interior) }, view, null));
        // The wall centre lines are 6 ft apart. Each facing side lies half of a 200 mm wall inside
        // that span, so the gap is 6 − 200 / 304.8 ft.
        Assert.Equal(6 - 200 / 304.8, dim.Value.Value, 9);
        Assert.Equal(2, dim.GetReferences().Count);
        // The dimension line runs along Y in the plan. For this helper that counts as horizontal,
        // of the Y kind rather than the X kind.
        Assert.True(dim.IsHorizontal() && !dim.IsVertical() && dim.IsHorizontalY() && !dim.IsHorizontalX());
        // The curve's midpoint is expected to coincide with the dimension's Origin.
        Assert.True(dim.GetCurve().Evaluate(0.5, true).IsAlmostEqualTo(dim.Origin));
    }

    // J26 rules: joining two dimensions that share a wall side gives one chain keeping each segment's texts and
    // deletes the two; a text wider than its end segment moves out past the chain's end, one that fits stays; two
    // dimensions on the same sides join into one without segments that keeps the texts.
    [Fact]
    public void JoinedDimensionKeepsTextsAndMovesLeaders()
    {
        var (doc, view, w) = ParallelWalls(0, 6, 12);
        var line = Line.CreateBound(new XYZ(5, -2, 0), new XYZ(5, 14, 0));
        // Walls on y = 0, 6 and 12. The interior side of the middle wall is the face that d1 and
        // d2 both measure to, which is what lets them be joined.
        var shared = Side(w[1], ShellLayerType.Interior);
        var (d1, d2) = Host.Run(doc, () => (CaltatraDimension.Create(line, new List<Face> { Side(w[0], ShellLayerType.Exterior), shared }, view, null),
            CaltatraDimension.Create(line, new List<Face> { shared, Side(w[2], ShellLayerType.Interior) }, view, null)));
        Host.Run(doc, () => d2.Prefix = "P");
        // JoinDimension replaces the two dimensions, so both old ids resolve to null afterwards.
        // EditLeaders runs on the joined chain within the same Host.Run.
        var joined = Host.Run(doc, () => { var j = new List<Dimension> { d1, d2 }.JoinDimension(); j.EditLeaders(); return j; });
        Assert.Null(doc.GetElement(d1.Id));
        Assert.Null(doc.GetElement(d2.Id));
        var segs = joined.GetSegments();
        DimensionSegment p = segs.Single(s => s.Prefix == "P"), o = segs.Single(s => s.Prefix == "");
        // Segment P comes from d2. It spans two interior faces, each shifted by the same half
        // thickness, so it measures exactly 6. Segment O comes from d1 and spans exterior to
        // interior, giving 6 − 200 / 304.8.
        Assert.Equal(6, p.Value.Value, 9);
        Assert.Equal(6 - 200 / 304.8, o.Value.Value, 9);
        // O is the segment at the chain's low-y end. Its text is expected to sit more than 1 ft
        // below its origin, past that end, while P's text stays on its origin.
        Assert.True(o.TextPosition.Y < o.Origin.Y - 1 && p.TextPosition.IsAlmostEqualTo(p.Origin));
        var ends = new[] { 0, 1 }.Select(i => joined.GetCurve().GetEndPoint(i).Y).OrderBy(y => y).ToList();
        // The chain runs from wall 0's exterior face at y = 100 / 304.8 to wall 2's interior face
        // at 12 − 100 / 304.8.
        Assert.Equal(100 / 304.8, ends[0], 9);
        Assert.Equal(12 - 100 / 304.8, ends[1], 9);
        // Two dimensions on the very same two faces. Joining them must give one dimension with no
        // segments that still carries e1's prefix Q.
        var (e1, e2) = Host.Run(doc, () => (CaltatraDimension.Create(line, new List<Face> { Side(w[0], ShellLayerType.Exterior), shared }, view, null),
            CaltatraDimension.Create(line, new List<Face> { Side(w[0], ShellLayerType.Exterior), shared }, view, null)));
        Host.Run(doc, () => e1.Prefix = "Q");
        Assert.Equal("Q", Host.Run(doc, () => new List<Dimension> { e1, e2 }.JoinDimension()).Prefix);
    }

    // J26 rules: a middle segment of a vertical chain whose text is too wide moves its text aside, across the chain.
    [Fact]
    public void VerticalDimensionMovesNarrowSegmentText()
    {
        var doc = Host.NewDocument();
        var (view, dim) = Host.Run(doc, () =>
        {
            var refs = new ReferenceArray();
            // Four levels at z = 0, 1, 2 and 3 serve as references. The chain therefore has three
            // 1 ft segments, and index 1 below is the middle one.
            foreach (var z in new[] { 0.0, 1, 2, 3 }) refs.Append(new Reference(Level.Create(doc, z)));
            var box = new BoundingBoxXYZ { Min = new XYZ(-20, -5, 0), Max = new XYZ(20, 20, 10) };
            var vft = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().First(t => t.ViewFamily == ViewFamily.Section);
            var v = ViewSection.CreateSection(doc, vft.Id, box);
            doc.ActiveView = v;
            return (v, doc.Create.NewDimension(v, Line.CreateBound(new XYZ(0, 0, -1), new XYZ(0, 0, 5)), refs));
        });
        Host.Run(doc, () => dim.EditLeaders());
        var seg = dim.GetSegments()[1];
        var moved = seg.TextPosition - seg.Origin;
        // The middle segment's text is expected to move a non-zero distance along the section
        // view's RightDirection, across the vertical chain.
        Assert.True(dim.IsVertical() && moved.GetLength() > 0 && moved.Normalize().IsAlmostEqualTo(view.RightDirection));
    }

    // J26 rules: text measured in a type's font grows with the text and with bold.
    [Fact]
    public void TextSizeFollowsTextAndFont()
    {
        var doc = Host.NewDocument();
        var type = (TextNoteType)doc.GetElement(doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
        double one = "1".GetWidth(type), four = "1000".GetWidth(type), h = "1000".GetHeight(type);
        Assert.True(four > one && h > 0);
        // Sets the type's text size to 10 mm, given in feet. The 1000 width is then measured
        // again, so the bold step is compared at the same size.
        Host.Run(doc, () => type.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(10 / 304.8));
        four = "1000".GetWidth(type);
        Host.Run(doc, () => type.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD).Set(1));
        Assert.True("1000".GetWidth(type) > four);
    }

    // J24 rules: a room and the space at its point find each other; the shell of a room, and of an area (neither
    // room nor space) from its own geometry; a room's side faces are bounded by its walls.
    [Fact]
    public void RoomAndAreaShells()
    {
        var doc = Host.NewDocument();
        var (level, _, a, _, _) = TwoRooms(doc);
        var area = Host.Run(doc, () => doc.Create.NewArea(ViewPlan.Create(doc, new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().First(t => t.ViewFamily == ViewFamily.FloorPlan).Id, level.Id), new UV(5, 15)));
        var space = Host.Run(doc, () => doc.Create.NewSpace(level, new UV(5, 5)));
        Assert.Equal(space.Id.IntegerValue.ToString(), a.GetSpace().Id);
        Assert.Equal(a.Id, space.GetRoom().Element.Id);
        // Room a has a 100 square foot floor. A shell volume of 800 means the room is expected to
        // be 8 ft high. The area at (5,15), over room b, gives the same 800 from its own geometry.
        Assert.Equal(800, a.GetSolidShell(null).Volume, 6);
        Assert.Equal(800, area.GetSolidShell(null).Volume, 6);
        // A box-shaped room has 6 faces: floor, ceiling and four sides. Only the four side faces
        // are kept when SubfaceType.Side is asked for on the next line.
        Assert.Equal(6, a.GetFaces(new SpatialElementGeometryCalculator(doc), out _).Count);
        Assert.Equal(4, a.FacesGeometryCalculator(null, SubfaceType.Side).Count());
    }

    // J24/J25 rules: a wall's joined elements are the walls at its ends and the elements joined to it; a pipe's are
    // those across its connectors; a structural connection gives the elements it connects.
    [Fact]
    public void JoinedAndConnectedElements()
    {
        var doc = Host.NewDocument();
        var (walls, floor, a, b) = Host.Run(doc, () =>
        {
            var level = Level.Create(doc, 0);
            var w = Rect(0, 0, 10, 10).Select(c => Wall.Create(doc, c, level.Id, false)).ToList();
            var f = Floor.Create(doc, new List<CurveLoop> { Rect(0, 0, 10, 10) }, doc.GetDefaultElementTypeId(ElementTypeGroup.FloorType), level.Id);
            // The floor is joined only to w[0], the wall along y = 0. It is also the only wall
            // given a structural connection with it.
            JoinGeometryUtils.JoinGeometry(doc, w[0], f);
            StructuralConnectionHandler.Create(doc, new List<ElementId> { w[0].Id, f.Id });
            ElementId sys = First<Autodesk.Revit.DB.Plumbing.PipingSystemType>(doc).Id, type = First<Autodesk.Revit.DB.Plumbing.PipeType>(doc).Id;
            var p1 = Autodesk.Revit.DB.Plumbing.Pipe.Create(doc, sys, type, level.Id, new XYZ(0, 0, 5), new XYZ(5, 0, 5));
            var p2 = Autodesk.Revit.DB.Plumbing.Pipe.Create(doc, sys, type, level.Id, new XYZ(5, 0, 5), new XYZ(5, 5, 5));
            p1.GetConnectors().First(c => c.Origin.X > 1).ConnectTo(p2.GetConnectors().First(c => c.Origin.Y < 1));
            return (w, f, p1, p2);
        });
        // w[0] meets w[1] and w[3] at its two ends and is joined to the floor. The three ids are
        // compared as sorted integers. w[2], opposite w[0], is not among them.
        Assert.Equal(new[] { walls[1].Id, walls[3].Id, floor.Id }.Select(x => x.IntegerValue).OrderBy(x => x), walls[0].GetJoinedElements().Select(e => e.Id.IntegerValue).OrderBy(x => x));
        Assert.Equal(b.Id, a.GetJoinedElements().Single().Id);
        Assert.Contains(walls[0].GetStructuralConnections(), e => e.Id == floor.Id);
        // w[2] takes part in no structural connection, so it gives an empty result rather than
        // null.
        Assert.Empty(walls[2].GetStructuralConnections());
    }

    // J24: stairs of two runs joined by a landing, with railings built on them: runs, landings, railings and a railing's host.
    [Fact]
    public void StairsPartsAndRailingHost()
    {
        var doc = Host.NewDocument();
        var (b, t) = Host.Run(doc, () => (Level.Create(doc, 0), Level.Create(doc, 10)));
        ElementId id;
        // The stairs id is only known once scope.Start runs. The runs and the landing are created
        // inside the scope, and Commit ends it before the railings are added.
        using (var scope = new StairsEditScope(doc, "stairs"))
        {
            id = scope.Start(b.Id, t.Id);
            Host.Run(doc, () =>
            {
                var r1 = StairsRun.CreateStraightRun(doc, id, Line.CreateBound(XYZ.Zero, new XYZ(8, 0, 0)), StairsRunJustification.Center);
                // The two runs are 4 ft apart along x, from 8 to 12. CreateAutomaticLanding fills
                // that gap with the single landing asserted below.
                var r2 = StairsRun.CreateStraightRun(doc, id, Line.CreateBound(new XYZ(12, 0, 0), new XYZ(20, 0, 0)), StairsRunJustification.Left);
                StairsLanding.CreateAutomaticLanding(doc, r1.Id, r2.Id);
            });
            scope.Commit(null);
        }
        var type = new FilteredElementCollector(doc).OfClass(typeof(RailingType)).First().Id;
        // Railings are placed on the treads of the finished stairs. The test expects two of them,
        // each hosted by the stairs.
        Host.Run(doc, () => Railing.Create(doc, id, type, RailPlacementPosition.Treads));
        var stairs = (Stairs)doc.GetElement(id);
        Assert.Equal(2, stairs.GetRuns().Count);
        Assert.Single(stairs.GetLandings());
        Assert.Empty(stairs.GetSupports());
        var railings = stairs.GetRailings();
        Assert.Equal(2, railings.Count);
        Assert.Equal(id, railings[0].GetHost().Id);
    }
}
