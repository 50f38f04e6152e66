/*
 * Tests of geometry helpers on points, curves, curve loops, faces, solids, outlines and bounding
 * boxes, built from small shapes whose lengths, areas and volumes can be checked by hand. Rect
 * gives a rectangle's corners, LShape an L of area 6 and Box a square prism; most expected values
 * follow from these by plain arithmetic. Each test opens a document through Host.NewDocument
 * first; tests that need walls, families, grids or links create them inside Host.Run. Numbers are
 * compared to 6 or 9 decimal places, and points through Near, which uses IsAlmostEqualTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class GeometryTests
{
    /// <summary>
    /// Corners in counter-clockwise order seen from +Z, starting at the origin: w along X, h along
    /// Y, all at height z.
    /// </summary>
    static List<XYZ> Rect(double w, double h, double z = 0) => new() { new XYZ(0, 0, z), new XYZ(w, 0, z), new XYZ(w, h, z), new XYZ(0, h, z) };
    /// <summary>
    /// A 4 × 1 bar along X plus a 1 × 2 upright on its left end, so area 4 + 2 = 6.
    /// </summary>
    static List<XYZ> LShape() => new() { XYZ.Zero, new XYZ(4, 0, 0), new XYZ(4, 1, 0), new XYZ(1, 1, 0), new XYZ(1, 3, 0), new XYZ(0, 3, 0) };
    /// <summary>
    /// A w × w square at height z shifted x0 along X and extruded h; Box(0, 4, 3) has volume 48.
    /// </summary>
    static Solid Box(double x0, double w, double h, double z = 0) => Rect(w, w, z).Select(p => p + new XYZ(x0, 0, 0)).ToList().ToCurveloop().ToSolid(h);
    /// <summary>
    /// The failure message shows both points.
    /// </summary>
    static void Near(XYZ a, XYZ b) => Assert.True(a.IsAlmostEqualTo(b), $"{a} != {b}");

    // J7: points of a rectangle give their extents, outline, middle, loop and plane; loops, circle and sphere from a point.
    [Fact]
    public void PointsOfARectangle()
    {
        Host.NewDocument();
        var pts = Rect(4, 2, 1);
        pts.Add(new XYZ(2, 1, 3));
        // Z runs from 1 (rectangle) to 3 (extra point), so the height is 2.
        Assert.Equal(2, pts.Height(), 9);
        var ol = pts.ToOutline();
        Near(new XYZ(0, 0, 1), ol.MinimumPoint);
        Near(new XYZ(4, 2, 3), ol.MaximumPoint);
        // The middle of the extents: z = (1 + 3) / 2 = 2, whereas the average of the five points
        // would give z = 1.4.
        Near(new XYZ(2, 1, 2), pts.MidPoint());
        var loop = Rect(4, 2).ToCurveloop();
        Assert.Equal(4, loop.Count());
        Assert.Equal(8, loop.Area(), 6);
        // Only the absolute Z is checked, so the normal may point up or down.
        Assert.Equal(1, Math.Abs(Rect(4, 2).GetPlane().Normal.Z), 9);
        Near(new XYZ(2, 5, 0), new XYZ(2, 5, 7).Project(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero)));
        Near(new XYZ(2, 0, 0), new XYZ(2, 5, 0).Project(Line.CreateBound(XYZ.Zero, new XYZ(4, 0, 0))));
        // The expected point is the average of the three points: (0 + 3 + 0) / 3 = 1 in X and in
        // Y.
        Near(new XYZ(1, 1, 0), new List<XYZ> { XYZ.Zero, new XYZ(3, 0, 0), new XYZ(0, 3, 0) }.Center3Points());
        // Half-size 0.5 around (1,1) gives a square with side 1: four curves, area 1.
        Assert.Equal(4, new XYZ(1, 1, 0).ToCurveloopXY(0.5).Count());
        Assert.Equal(1, new XYZ(1, 1, 0).ToCurveloopXY(0.5).Area(), 6);
        Assert.Equal(Math.PI, XYZ.Zero.ToCurveloop(1.0).Area(), 2);
        // A sphere of radius 1 has volume 4/3·π ≈ 4.18879, inside the range.
        Assert.InRange(XYZ.Zero.ToSolid(1).Volume, 4.1, 4.19);
    }

    // J7 rules: distinct keeps points farther apart than the tolerance; sorting by X, by nearest neighbour; extents.
    [Fact]
    public void DistinctAndSortingOrders()
    {
        Host.NewDocument();
        var pts = new List<XYZ> { new XYZ(3, 0, 0), new XYZ(3.05, 0, 0), new XYZ(1, 0, 0), new XYZ(2, 0, 0) };
        // With tolerance 0.1, x = 3 and 3.05 merge and three points remain; with 0.01 all four
        // stay.
        Assert.Equal(3, pts.Distinct(0.1).Count);
        Assert.Equal(4, pts.Distinct(0.01).Count);
        Assert.Equal(new[] { 1, 2, 3, 3.05 }, pts.Sorting().Select(p => p.X));
        Assert.Equal(new[] { 1, 2, 3, 3.05 }, pts.SortByDistance().Select(p => p.X));
        // None of the calls above removed a point from pts.
        Assert.Equal(4, pts.Count);
        // For X values 2, 0, 5 and 3 the result lists the maximum first, then the minimum.
        Assert.Equal(new[] { 5, 0.0 }, new List<XYZ> { new XYZ(2, 0, 0), XYZ.Zero, new XYZ(5, 0, 0), new XYZ(3, 0, 0) }.GetPointsExtents().Select(p => p.X));
    }

    // J7 rule: a point is in a solid when an inside segment of the ray starts at it, on both sides, convex or not.
    [Fact]
    public void PointInSolidByRayParity()
    {
        Host.NewDocument();
        var box = Box(0, 4, 3);
        // The box spans 0 to 4 in X and Y and 0 to 3 in Z; the next two points lie beyond Y = 4
        // and above Z = 3.
        Assert.True(new XYZ(2, 2, 1).InSolid(box));
        Assert.False(new XYZ(2, 6, 1).InSolid(box));
        Assert.False(new XYZ(2, 2, 5).InSolid(box));
        // A U shape: a 6 × 4 block with a notch from x 2 to 4, y 1 to 4. Points at x = 1 and x = 5
        // are in the arms; x = 3 is in the notch.
        var u = new List<XYZ> { XYZ.Zero, new XYZ(6, 0, 0), new XYZ(6, 4, 0), new XYZ(4, 4, 0), new XYZ(4, 1, 0), new XYZ(2, 1, 0), new XYZ(2, 4, 0), new XYZ(0, 4, 0) }.ToCurveloop().ToSolid(3);
        Assert.True(new XYZ(1, 3, 1).InSolid(u) && new XYZ(5, 3, 1).InSolid(u));
        Assert.False(new XYZ(3, 3, 1).InSolid(u));
    }

    // J8: a line is divided and tessellated by step and count; an L-shaped loop gives area, triangles and a solid.
    [Fact]
    public void CurvesAndAnLShapedLoop()
    {
        Host.NewDocument();
        var line = Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0));
        // Steps of 2 divide length 10 evenly; steps of 4 give 0, 4, 8 and then the end at 10, so
        // the last piece is shorter.
        Assert.Equal(new[] { 0, 2, 4, 6, 8, 10.0 }, line.Divide(2).Select(p => Math.Round(p.X, 6)));
        Assert.Equal(new[] { 0, 4, 8, 10.0 }, line.Divide(4).Select(p => Math.Round(p.X, 6)));
        // Five pieces of length 2 give six points.
        Assert.Equal(6, line.Tessellate(5).Count);
        Assert.Equal(5, line.SetLength(5).Length, 9);
        Near(new XYZ(5, 0, 0), line.MidPoint());
        // The start moves 1 back along the line's direction, to x = -1.
        Near(new XYZ(-1, 0, 0), line.Offset(1).GetEndPoint(0));
        // The line turns 90° counter-clockwise about its middle (5,0,0): the start, 5 to the left
        // of it, ends 5 below it, at (5,-5,0).
        Near(new XYZ(5, -5, 0), line.Rotate().GetEndPoint(0));
        // Direction (-1,-1) is 225°; the 180-based angle folds it to 225 − 180 = 45.
        Assert.Equal(225, Line.CreateBound(XYZ.Zero, new XYZ(-1, -1, 0)).AngleDegrees(), 6);
        Assert.Equal(45, Line.CreateBound(XYZ.Zero, new XYZ(-1, -1, 0)).AngleDegrees180(), 6);
        Near(new XYZ(4, 0, 0), Line.CreateBound(new XYZ(0, 0, 3), new XYZ(4, 0, 5)).ProjectXY().GetEndPoint(1));
        Near(new XYZ(2, 0, 0), line.IntersectWith(Line.CreateBound(new XYZ(2, -1, 0), new XYZ(2, 1, 0))).Single());
        // Lines running in opposite directions still count as parallel.
        Assert.True(line.IsParallel(Line.CreateBound(new XYZ(9, 3, 0), new XYZ(1, 3, 0))));
        Assert.True(Line.CreateBound(XYZ.Zero, XYZ.BasisZ).IsVertical() && line.IsHorizontalX() && !line.IsHorizontalY());
        var through = Line.CreateBound(new XYZ(-2, 2, 1), new XYZ(8, 2, 1));
        // The line runs from x = -2 to 8 through the box's 0 to 4: one inside piece of length 4,
        // two outside pieces (-2 to 0 and 4 to 8).
        Assert.Equal(4, through.Intersect(Box(0, 4, 3), SolidCurveIntersectionMode.CurveSegmentsInside).Single().Length, 6);
        Assert.Equal(2, through.Intersect(Box(0, 4, 3), SolidCurveIntersectionMode.CurveSegmentsOutside).Count);
        var l = LShape().ToCurveloop();
        Assert.Equal(6, l.Area(), 6);
        Assert.True(l.IsHorizontal());
        // A corner raised by 1e-9 still passes as horizontal.
        Assert.True(new List<XYZ> { XYZ.Zero, new XYZ(4, 0, 1e-9), new XYZ(4, 2, 0), new XYZ(0, 2, 0) }.ToCurveloop().IsHorizontal());
        // A simple loop of six corners splits into 6 − 2 = 4 triangles.
        Assert.Equal(4, l.Triangulate().Count());
        // Area 6 extruded 2 gives volume 12.
        Assert.Equal(12, l.ToSolid(2).Volume, 6);
        Assert.Equal(6, l.Project(5).Area(), 6);
        // Three joined lines cover x from 0 to 10. After EditWidth(-1) both the loop area and the
        // triangle sum are 10 × 1 = 10.
        var lo = new McLineOffset(Line.CreateBound(XYZ.Zero, new XYZ(3, 0, 0)), 1) { Line1 = Line.CreateBound(new XYZ(3, 0, 0), new XYZ(6, 0, 0)), Line2 = Line.CreateBound(new XYZ(6, 0, 0), new XYZ(10, 0, 0)) };
        lo.EditWidth(-1);
        Assert.Equal(10, lo.CurveLoop.Area(), 6);
        Assert.Equal(10, lo.Triangles.Sum(t => t.Area()), 6);
        // Neighbouring pairs of "abc" are "ab" and "bc".
        Assert.Equal(new[] { "ab", "bc" }, "abc".Grouping_abc_ab_bc().Select(g => string.Concat(g)));
        Assert.Equal(new[] { "abc", "bca" }, "abc".Grouping_abcd_abc_bcd().Select(g => string.Concat(g)));
    }

    // J8 rule: short lines are dropped from loops that hold an arc, the next line bridging from the arc's end.
    [Fact]
    public void ShortLinesDroppedPastAnArc()
    {
        Host.NewDocument();
        var arcLoop = new List<Curve> { Line.CreateBound(XYZ.Zero, new XYZ(4, 0, 0)), Line.CreateBound(new XYZ(4, 0, 0), new XYZ(4, 0.005, 0)),
            Line.CreateBound(new XYZ(4, 0.005, 0), new XYZ(4, 2, 0)), Arc.Create(new XYZ(4, 2, 0), new XYZ(0, 2, 0), new XYZ(2, 4, 0)), Line.CreateBound(new XYZ(0, 2, 0), XYZ.Zero) };
        // The 0.005 line is under the 0.01 tolerance, so five curves become four, the next line
        // bridging from the end of the first.
        Assert.Equal(4, arcLoop.ToCurveloop(0.01).Count());
        Assert.Equal(4, CurveLoop.Create(arcLoop).Approximation(0.01).Count());
    }

    // J8: loops are intersected, united, subtracted and split by a level through solids; grid points fall inside the loop; meshes give triangles.
    [Fact]
    public void LoopBooleansGridPointsAndMeshes()
    {
        Host.NewDocument();
        var a = Rect(4, 2).ToCurveloop();
        var b = Rect(4, 2).Select(p => p + new XYZ(2, 0, 0)).ToList().ToCurveloop();
        // a spans x 0 to 4 and b spans x 2 to 6, both 2 high: overlap 2 × 2 = 4, and a minus b
        // also leaves 4.
        Assert.Equal(4, a.Intersect(b).Area(), 6);
        // The small rectangle lies inside a, so the union keeps a's area of 8.
        Assert.Equal(8, a.Union(Rect(2, 1).Select(p => p + new XYZ(1, 0.5, 0)).ToList().ToCurveloop()).Area(), 6);
        Assert.Equal(4, a.Difference(b).Area(), 6);
        var nodes = LShape().ToCurveloop().Tessellate(0.5, 0.5);
        Assert.Equal(7, nodes.Count(p => Math.Abs(p.Y - 0.5) < 1e-9));
        // No node falls in the L's empty corner, where x > 1 and y > 1.
        Assert.All(nodes, p => Assert.False(p.X > 1.01 && p.Y > 1.01));
        var side = new List<XYZ> { XYZ.Zero, new XYZ(4, 0, 0), new XYZ(4, 0, 4), new XYZ(0, 0, 4) }.ToCurveloop();
        // A vertical 4 × 4 square in the XZ plane is split at the level of a loop at z = 2.
        var parts = side.GetCurveloopsSideDivideElev(Rect(4, 1, 2).ToCurveloop()).ToList();
        Assert.Equal(4, parts.Count);
        Assert.True(parts.Take(2).All(p => p.Tessellate().All(q => q.Z > 2 - 1e-6)) && parts.Skip(2).All(p => p.Tessellate().All(q => q.Z < 2 + 1e-6)));
        // The parts add up to the whole square, 4 × 4 = 16.
        Assert.Equal(16, parts.Sum(p => p.Area()), 6);
        // The 4 × 4 top face gives two triangles of area 8 each.
        var tris = Box(0, 4, 3).GetFaces(SubfaceType.Top)[0].Triangulate().Triangulate();
        Assert.Equal(2, tris.Count);
        Assert.Equal(16, tris.Sum(t => t.Area()), 6);
        Assert.Equal(new SubfaceType?[] { SubfaceType.Top, SubfaceType.Bottom, SubfaceType.Side }, Box(0, 4, 3).GetFaces().Select(f => f.SubfaceType()).Distinct().OrderBy(t => t));
    }

    // J8 rule: the offset sign decides growing or shrinking whatever the loop direction (the area decides).
    [Fact]
    public void OffsetSignGrowsOrShrinksByArea()
    {
        Host.NewDocument();
        foreach (var loop in new[] { Rect(4, 2).ToCurveloop(), Rect(4, 2).ToCurveloop().CreateReversed() })
        {
            // Offset 1 grows 4 × 2 to 6 × 4 = 24, and −0.5 shrinks it to 3 × 1 = 3, for either
            // loop direction.
            Assert.Equal(6 * 4, loop.Offset(1).Area(), 6);
            Assert.Equal(3, loop.Offset(-0.5).Area(), 6);
        }
        // −1.5 would leave a height of 2 − 3 = −1, and the result is null.
        Assert.Null(Rect(4, 2).ToCurveloop().Offset(-1.5));
    }

    // J9: a box solid made by extrusion and a wall's solid give faces by side, booleans, edges, transform, scale and
    // offset shell (none for a solid of revolved faces only).
    [Fact]
    public void FacesAndSolidsOfABoxAndAWall()
    {
        var doc = Host.NewDocument();
        var box = Box(0, 4, 3);
        Assert.Single(box.GetFaces(SubfaceType.Top));
        Assert.True(box.GetFaces(SubfaceType.Top)[0].IsTop());
        Assert.True(box.GetFaces(SubfaceType.Bottom)[0].IsBottom());
        Assert.Equal(4, box.GetFaces(SubfaceType.Side).Count);
        // A box has 12 edges.
        Assert.Equal(12, box.GetEdges().Count);
        Assert.Equal(3, box.Height(), 9);
        // The second box, at x 10 to 14, does not touch the first: 48 + 48 = 96.
        Assert.Equal(96, box.Union(Box(10, 4, 3)).Volume, 6);
        // Box(2, 4, 3) overlaps half of the box (x 2 to 4), so the difference and the intersection
        // are both 2 × 4 × 3 = 24.
        Assert.Equal(24, box.Difference(Box(2, 4, 3)).Volume, 6);
        Assert.Equal(24, box.Intersect(Box(2, 4, 3)).Volume, 6);
        Assert.True(box.IsIntersecting(Box(2, 4, 3)) && !box.IsIntersecting(Box(5, 4, 3)));
        // Six faces of two triangles each give 12.
        Assert.Equal(12, box.TriangulatedSolidOrShell().Count);
        // Box(4, 2, 3) starts at x = 4, on the box's face; Box(5, 4, 3) leaves a gap of 1, well
        // over 0.01.
        Assert.True(box.IsContactFaces(Box(4, 2, 3), 0.01, true));
        Assert.False(box.IsContactFaces(Box(5, 4, 3), 0.01, true));
        // Scaling by 2 multiplies volume by 2³ = 8.
        Assert.Equal(8 * 48, box.ScaleBy(ScaleType.Centroid, 2).Volume, 6);
        // Expected volume is total face area times 1: top and bottom 16 each plus four sides of 4
        // × 3 = 12.
        Assert.Equal(2 * 16 + 4 * 12, box.OffsetShell(1).Volume, 6);
        var ring = new List<XYZ> { new XYZ(5, 0, 0), new XYZ(6, 0, 0), new XYZ(6, 0, 1), new XYZ(5, 0, 1) }.ToCurveloop();
        Assert.Null(GeometryCreationUtilities.CreateRevolvedGeometry(new Frame(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ), new List<CurveLoop> { ring }, 0, 2 * Math.PI).OffsetShell(1));
        // Raising by 5 moves the centroid from z 1.5 to 6.5.
        Near(new XYZ(2, 2, 6.5), box.TransformZ(5).ComputeCentroid());
        var top = box.GetFaces(SubfaceType.Top)[0];
        Assert.Equal(16, top.CurveloopBase().Area(), 6);
        // Face area 16 extruded 2 gives 32.
        Assert.Equal(32, top.ToSolid(2).Volume, 6);
        Wall wall = null;
        Host.Run(doc, () => wall = Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), Level.Create(doc, 0).Id, false));
        var ws = wall.GetSolid();
        // The expected volume takes the wall as 10 long and 10 high.
        Assert.Equal(10 * 10 * wall.Width, ws.Volume, 6);
        Assert.Equal(10 * wall.Width, ws.GetFaces(SubfaceType.Top).Sum(f => f.Area), 6);
        Assert.NotEmpty(wall.GetFaces());
        var edges = ws.GetEdges();
        Assert.Equal(4, edges.Count(e => e.IsVertical()));
        // Every edge stays inside the wall's outline grown by 0.01.
        Assert.All(edges, e => Assert.True(e.GetCurve().InOutLine(wall.ToOutline().Offset(0.01))));
        var wf = ws.GetFaces(SubfaceType.Top)[0];
        // The face's reference resolves to a face of the same area, and to the wall itself.
        Assert.Equal(wf.Area, wf.Reference.ToFace().Area, 6);
        Assert.Equal(wall.Id, wf.Reference.ToMc().Element.Id);
        // All of the wall's solids together have the volume of its single solid.
        Assert.Equal(ws.Volume, wall.GetSolids().Sum(s => s.Volume), 6);
    }

    // J9: a family instance's geometry instance gives its placed solid and faces, in a view too; line and arc grids give faces.
    [Fact]
    public void InstanceGeometryAndGrids()
    {
        var doc = Host.NewDocument();
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GeoBlock.rfa");
        // The family file describes a 2 × 2 × 3 box, volume 12, in the generic model category.
        System.IO.File.WriteAllLines(path, new[] { "Category: OST_GenericModel", "Box: 2 2 3" });
        var (fi, g, a, plan) = Host.Run(doc, () =>
        {
            doc.LoadFamily(path, out Family f);
            var s = (FamilySymbol)doc.GetElement(f.GetFamilySymbolIds().First());
            var level = Level.Create(doc, 0);
            return (doc.Create.NewFamilyInstance(new XYZ(5, 0, 0), s, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural),
                Grid.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0))), Grid.Create(doc, Arc.Create(XYZ.Zero, new XYZ(10, 0, 0), new XYZ(5, 5, 0))),
                ViewPlan.Create(doc, new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).First(t => t.Name == "Floor Plan").Id, level.Id));
        });
        var objs = fi.GetGeometryElement().GetGeometryObjects();
        // The instance's geometry yields one Solid, already placed, rather than a geometry
        // instance.
        var solid = Assert.IsType<Solid>(Assert.Single(objs));
        Assert.Single(fi.GetGeometryElement(plan, ViewDetailLevel.Coarse).GetGeometryObjects());
        Assert.Single(fi.ToMc().GetGeometryElement(plan, ViewDetailLevel.Coarse).GetGeometryObjects());
        Assert.Single(fi.ToMc().GetGeometryElement(plan, ViewDetailLevel.Coarse, true).GetGeometryObjects());
        Assert.Equal(12, solid.Volume, 6);
        // Placed at (5,0,0), the box's centroid sits at half its height of 3.
        Near(new XYZ(5, 0, 1.5), solid.ComputeCentroid());
        Assert.Equal(6, fi.GetFaces().Count);
        // The instance's own geometry element holds exactly one geometry instance.
        Assert.Single(fi.GetGeometryElement().GetGeometryInstances());
        Assert.True(fi.GetSolid().GetEdges().All(e => e.IsHorizontal() || e.IsVertical()));
        Assert.NotNull(CaltatraGrid.GetFace(g));
        Assert.Equal(10, g.GetCurves().Single().Length, 6);
        // The arc grid's face is expected to measure 100, checked through both McGrid and
        // CaltatraGrid.
        Assert.Equal(100, McGrid.GetFace(a).Area, 3);
        Assert.Equal(100, CaltatraGrid.GetFace(a).Area, 3);
    }

    // J9/J10 rule: a linked wall's solid and box are moved by the link's transform.
    [Fact]
    public void LinkedWallSolidAndBox()
    {
        var linked = Host.NewDocument();
        var wall = Host.Run(linked, () => Wall.Create(linked, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), Level.Create(linked, 0).Id, false));
        linked.SaveAs(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GeoLinked.rvt"));
        var doc = linked.Application.NewProjectDocument(UnitSystem.Metric);
        new McConnection(doc).Open(doc);
        var link = Host.Run(doc, () =>
        {
            var li = RevitLinkInstance.Create(doc, RevitLinkType.Create(doc, ModelPathUtils.ConvertUserVisiblePathToModelPath(linked.PathName), new RevitLinkOptions(false)).ElementId);
            // The link is moved 20 along Y, which the expected points below carry.
            ElementTransformUtils.MoveElement(doc, li.Id, new XYZ(0, 20, 0));
            return li;
        });
        // Middle of the 10 × 10 wall is (5, 0, 5); through the link it becomes (5, 20, 5).
        Near(new XYZ(5, 20, 5), wall.GetSolid(link).ComputeCentroid());
        Near(new XYZ(5, 20, 5), wall.GetBoundingBoxXYZ(link).MidPoint());
        // Without the link the box stays at the wall's own position.
        Near(new XYZ(5, 0, 5), wall.GetBoundingBoxXYZ().MidPoint());
    }

    // J9 rule: a face with a hole gives its outer and inner loops apart; a face moves along its normal or against it.
    [Fact]
    public void FaceLoopsByKindAndMoves()
    {
        Host.NewDocument();
        // The inner square is reversed so it runs opposite the outer loop and forms a hole.
        var hole = Rect(2, 2).Select(p => p + new XYZ(1, 1, 0)).Reverse().ToList().ToCurveloop();
        var plate = GeometryCreationUtilities.CreateExtrusionGeometry(new[] { Rect(4, 4).ToCurveloop(), hole }, XYZ.BasisZ, 1);
        var top = plate.GetFaces(SubfaceType.Top).Single();
        // The outer loop encloses 4 × 4 = 16 and the hole 2 × 2 = 4.
        Assert.Equal(16, top.CurveLoopsBy(CaltatraFace.CurveLoopType.Outer).Single().Area(), 6);
        Assert.Equal(4, top.CurveLoopsBy(CaltatraFace.CurveLoopType.Inner).Single().Area(), 6);
        Assert.Equal(2, top.CurveLoopsBy(CaltatraFace.CurveLoopType.All).Count);
        // The top face sits at z = 1: moving 2 along its normal gives 3, against it gives −1.
        Assert.Equal(3, top.Transform(2, false).Middle().Z, 6);
        Assert.Equal(-1, top.Transform(2, true).Middle().Z, 6);
        Assert.Equal(4, top.ToOutline().MaximumPoint.X, 6);
        // A side face's height equals the plate thickness of 1.
        Assert.Equal(1, plate.GetFaces(SubfaceType.Side).First().Height(), 6);
    }

    // J10: transforms move points and loops; outlines and boxes come from points, loops, solids and elements.
    [Fact]
    public void TransformsOutlinesAndBoxes()
    {
        Host.NewDocument();
        Near(new XYZ(1, 2, 5), new XYZ(1, 2, 3).TransformZ(ZType.Add, 2));
        // Add shifts Z by the value; MoveTo sets Z to it.
        Near(new XYZ(1, 2, 0), new XYZ(1, 2, 3).TransformZ(ZType.MoveTo, 0));
        Near(new XYZ(3, 2, 3), new XYZ(1, 2, 3).Transform(XYZ.BasisX, 2));
        Near(new XYZ(1, 5, 0), XYZ.Zero.Transform(Transform.CreateTranslation(new XYZ(1, 5, 0))));
        var loop = Rect(4, 2).ToCurveloop();
        Near(new XYZ(3, 0, 0), loop.Transform(MoveType.X, 3).Tessellate()[0]);
        Near(new XYZ(0, 3, 0), loop.Transform(MoveType.Y, 3).Tessellate()[0]);
        Near(new XYZ(3, 0, 0), Line.CreateBound(XYZ.Zero, XYZ.BasisY).Transform(MoveType.X, 3).GetEndPoint(0));
        // The counter-clockwise rectangle's normal is +Z, so its negation moves the loop down by
        // 2.
        Near(new XYZ(0, 0, -2), loop.Transform(MoveType.NormalNegate, 2).Tessellate()[0]);
        var ol = loop.ToOutline();
        Assert.True(ol.IsPointIn(new XYZ(2, 1, 0)));
        Assert.False(ol.IsPointIn(new XYZ(5, 1, 0)));
        Near(new XYZ(2, 1, 0), ol.MidPoint());
        Assert.True(ol.IsIntersectOrContains(Rect(1, 1).ToCurveloop().ToOutline()));
        var bb = loop.GetBoundingBoxXYZ();
        Assert.Equal(8, bb.CurveLoop(FaceType.Bottom).Area(), 6);
        Assert.Equal(8, bb.CurveLoop(FaceType.Top).Area(), 6);
        // The outline box is 4 × 2 × 1.
        Assert.Equal(4 * 2 * 1, new Outline(XYZ.Zero, new XYZ(4, 2, 1)).ToSolid().Volume, 6);
        Assert.Equal(2, new Outline(XYZ.Zero, new XYZ(4, 2, 1)).Project().Count);
        // The point is grown by 1 in X and Y and by 2 in Z: (0,0,-1) to (2,2,3).
        var around = new XYZ(1, 1, 1).ToOutline(1, 2);
        Near(new XYZ(0, 0, -1), around.MinimumPoint);
        Near(new XYZ(2, 2, 3), around.MaximumPoint);
        // The loop's box, 0 to 4 by 0 to 2 at z = 0, grows by 1 in X and Y and by 2 in Z.
        var grown = bb.Offset(1, 2);
        Near(new XYZ(-1, -1, -2), grown.Min);
        Near(new XYZ(5, 3, 2), grown.Max);
    }

    // J10 rule: the outline of a rotated box covers its turned corners.
    [Fact]
    public void OutlineFromARotatedBox()
    {
        Host.NewDocument();
        // A 2 × 2 × 1 box turned 45° about Z around the origin.
        var bb = new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(2, 2, 1), Transform = Transform.CreateRotation(XYZ.BasisZ, Math.PI / 4) };
        var ol = bb.GetSolid().ToOutline();
        // Corners (2,0), (0,2) and (2,2) turn to (√2,√2), (−√2,√2) and (0,2√2), so X spans −√2 to
        // √2 and Y spans 0 to 2√2.
        var r = Math.Sqrt(2);
        Near(new XYZ(-r, 0, 0), ol.MinimumPoint);
        Near(new XYZ(r, 2 * r, 1), ol.MaximumPoint);
    }
}
