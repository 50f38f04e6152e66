using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using Comment = Quavevia.Revit.DB.CaltatraComments.McComment;

namespace Quavevia.Revit.DB.Tests;

public class ModelFeatureTests
{
    static Wall NewWall(Document doc) => Host.Run(doc, () => Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), Level.Create(doc, 0).Id, false));

    // J22: comments written to a wall are read back with their status; the newest gives the element's status and its icon;
    // writing no comments clears them.
    [Fact]
    public void CommentsOnAWall()
    {
        var doc = Host.NewDocument();
        McDocument.ActiveUIControlledApplication = new UIControlledApplication(doc.Application);
        var wall = NewWall(doc);
        Host.Run(doc, () => wall.ReWriteComments(new List<Comment> {
            new(doc.Application.Username, "2024-05-01 10:00", "G", "iconBlue16", "Why?"), new("Ann", "2024-05-02 10:00", "G", "iconOrangeBright16", "Done") }));
        var comments = wall.GetComments().ToList();
        Assert.Equal(new[] { "Why?", "Done" }, comments.Select(c => c.Comment));
        Assert.Equal("Question,Resolved", string.Join(",", comments.Select(c => c.CommentStatus)));
        Assert.Equal("Ann", comments[1].UserOrYou);
        Assert.NotEqual(doc.Application.Username, comments[0].UserOrYou);
        Assert.Equal(CommentTagType.Resolved, wall.GetLastCommentStatus());
        Host.Run(doc, () => wall.ReWriteComments(new List<Comment>()));
        Assert.Empty(wall.GetComments());
        // The icons lie beside the library, whatever the working directory (the runner's is the build folder, the host's is not).
        var cwd = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(Path.GetTempPath());
        try { Assert.Equal(16, CommentTagType.Resolved.GetBitmap(false).Width); }
        finally { Directory.SetCurrentDirectory(cwd); }
    }

    // J22 rules: fields split at U+1160, else at '¦'; a '¦' in the text is kept as '|'; no comments is Missing.
    [Fact]
    public void CommentSeparators()
    {
        var doc = Host.NewDocument();
        McDocument.ActiveUIControlledApplication = new UIControlledApplication(doc.Application);
        var wall = NewWall(doc);
        Assert.Equal(CommentTagType.Missing, wall.GetLastCommentStatus());
        Host.Run(doc, () => wall.ReWriteComments(new List<Comment> { new("Ann", "", "G", "iconRed16", "a¦b") }));
        var param = wall.get_Parameter(McString.GetGuid("McCm_Comments", ParameterType.Text));
        Assert.Equal(new[] { "Ann", "G", "iconRed16", "a|b" }, param.AsString().Split('\u1160').Where((_, i) => i != 1));
        Host.Run(doc, () => param.Set(param.AsString() + "\nBob¦2024-05-03 10:00¦G¦iconGrenn16¦old form"));
        var comments = wall.GetComments().ToList();
        Assert.Equal(new[] { "a|b", "old form" }, comments.Select(c => c.Comment));
        Assert.Equal(CommentTagType.Request, comments[1].CommentStatus);
        Host.Run(doc, () => param.Set("typed by hand"));
        Assert.Empty(wall.GetComments());
        Assert.Equal(CommentTagType.Missing, wall.GetLastCommentStatus());
    }

    static Solid Box(double x, double h) => GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CaltatraBoundingBox.CurveLoop(new BoundingBoxXYZ { Min = new XYZ(x, 0, 0), Max = new XYZ(x + 2, 3, h) }) }, XYZ.BasisZ, h);

    // J23: a direct shape linked to a host wall as its hub takes the wall's solid and its geometry properties, and stays a hub.
    [Fact]
    public void HubFollowsItsHost()
    {
        var doc = Host.NewDocument();
        var wall = NewWall(doc);
        var ds = Host.Run(doc, () => McDocument.Create.ToDirectShape(Box(20, 1), BuiltInCategory.OST_GenericModel, false));
        Host.Run(doc, () => ds.SetHubId(wall));
        Assert.True(ds.IsHub());
        Assert.Same(wall, ((McElement)ds.GetHubId().Single()).Element);
        Host.Run(doc, () => ds.UpdateHub());
        Assert.Equal(wall.GetSolid().Volume, ds.GetSolid().Volume, 6);
        var volume = ds.get_Parameter(CaltatraHub.GetProperties().First(p => p.Name == "Volume")._Guid);
        Assert.Equal(wall.GetSolid().Volume, volume.AsDouble(), 6);
        var hubs = CaltatraHub.GetHubElements();
        Assert.Equal(new Element[] { ds }, hubs);
    }

    // J23: a direct shape made from a solid takes new solids and is painted on every face; a tessellated pyramid; a mass shape is found with its solid.
    [Fact]
    public void DirectShapeTakesSolidsAndPaint()
    {
        var doc = Host.NewDocument();
        var paint = Host.Run(doc, () => McMaterial.Create("Paint", new Color(0, 128, 0), false));
        var ds = McDocument.Create.ToDirectShape(Box(0, 1), BuiltInCategory.OST_Mass, true);
        Host.Run(doc, () => { ds.EditShapeGeometry(new List<Solid> { Box(0, 2), Box(5, 1) }); ds.SetMaterialPaint(paint.Id); });
        Assert.Equal(18, CaltatraSolid.GetSolids(ds).Sum(x => x.Volume), 6);
        Assert.All(ds.GetFaces(), f => Assert.True(doc.IsPainted(ds.Id, f)));
        Assert.Equal(18, doc.GetMasses().Single().Solid.Volume, 6);
        CaltatraDirectShape.CreateTessellatedShape(doc, paint.Id);
        Assert.Equal(4 * 4 * 5 / 3.0, CaltatraSolid.GetSolids(McDocument.GetElementsBy(doc, BuiltInCategory.OST_GenericModel).Single()).Sum(x => x.Volume), 6);
        Assert.Equal(4, McDocument.Create.CurveElementBy(CaltatraBoundingBox.CurveLoop(new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(1, 1, 1) }), true).Count);
    }

    // J23: a material is created once with its colour and transparency and found again by name; an element without one reads its category's.
    [Fact]
    public void MaterialIsCreatedAndFoundAgain()
    {
        var doc = Host.NewDocument();
        var red = McMaterial.Create("Red", new Color(255, 0, 0), 40, true);
        Assert.Same(red, McMaterial.Create("Red", new Color(0, 0, 255), true));
        Assert.Equal(new[] { 255, 40 }, new[] { (int)red.Color.Red, red.Transparency });
        Assert.Equal(60, Host.Run(doc, () => McMaterial.Create("Glass", new Color(0, 0, 255), 60, false)).Transparency);
        Assert.Contains(red, doc.GetMaterials());
        var wall = NewWall(doc);
        Host.Run(doc, () => doc.Settings.Categories[BuiltInCategory.OST_Walls].Material = red);
        Assert.Same(red, BuiltInCategory.OST_Walls.GetMaterialDefault());
        Assert.Same(red, new McElement(wall).GetMaterial(out _));
    }

    // J23 rules: hub ids "uid", "uid:n:SURFACE", "uid:n:LINEAR" give the element, a face and an edge; a face hub takes a slab of it; hub and host carry the whole hub parameter set.
    [Fact]
    public void HubIdForms()
    {
        var doc = Host.NewDocument();
        var wall = NewWall(doc);
        var ds = Host.Run(doc, () => McDocument.Create.ToDirectShape(Box(20, 1), BuiltInCategory.OST_GenericModel, false));
        var geometry = wall.get_Geometry(new Options { ComputeReferences = true }).GetFaces();
        var face = geometry.OrderByDescending(f => f.Area).First();
        var edge = face.EdgeLoops[0].Cast<Edge>().First();
        Host.Run(doc, () => ds.SetHubId(CaltatraMath.JoinList(new[] { wall.UniqueId, face.Reference.ConvertToStableRepresentation(doc), edge.Reference.ConvertToStableRepresentation(doc) })));
        var ids = ds.GetHubId().ToList();
        Assert.Same(wall, ((McElement)ids[0]).Element);
        Assert.Equal(face.Area, ((Reference)ids[1]).ToFace().Area, 9);
        Assert.Equal(edge.AsCurve().Length, ((Reference)ids[2]).ToEdge().AsCurve().Length, 9);
        Assert.All(CaltatraHub.GetProperties().Select(p => p._Guid).Append(CaltatraHub.HubGuid()), g => { Assert.NotNull(ds.get_Parameter(g)); Assert.NotNull(wall.get_Parameter(g)); });
        Host.Run(doc, () => ds.SetHubId(face.Reference.ConvertToStableRepresentation(doc)));
        Host.Run(doc, () => ds.UpdateHub());
        Assert.Equal(face.Area * 1 / 304.8, ds.GetSolid().Volume, 6);
    }

    // J23: masses of a link come with the link and their solid placed where the link stands.
    [Fact]
    public void LinkMassesArePlacedByTheLink()
    {
        var doc = Host.NewDocument();
        var linkDoc = doc.Application.NewProjectDocument(UnitSystem.Metric);
        Host.Run(linkDoc, () => DirectShape.CreateElement(linkDoc, new ElementId(BuiltInCategory.OST_Mass)).SetShape(new List<GeometryObject> { Box(0, 1) }));
        linkDoc.SaveAs(Path.Combine(Path.GetTempPath(), "Masses.rvt"));
        var link = Host.Run(doc, () => RevitLinkInstance.Create(doc, RevitLinkType.Create(doc, ModelPathUtils.ConvertUserVisiblePathToModelPath(Path.Combine(Path.GetTempPath(), "Masses.rvt")), new RevitLinkOptions(false)).ElementId));
        Host.Run(doc, () => ElementTransformUtils.MoveElement(doc, link.Id, new XYZ(0, 0, 10)));
        new McConnection(doc).Open(doc);
        Assert.Empty(doc.GetMasses());
        var mass = doc.GetLinkMasses().Single();
        Assert.Same(link, mass.McElement.LinkElement);
        Assert.Equal(10, mass.Solid.GetBoundingBox().Transform.OfPoint(mass.Solid.GetBoundingBox().Min).Z, 6);
    }

    // J23: a direct shape hubbed on three adaptive points becomes their triangle thickened along the Normal, moved by NormalOffset.
    [Fact]
    public void PointHubTakesItsTriangle()
    {
        var doc = Host.NewDocument();
        File.WriteAllText(Path.Combine(Path.GetTempPath(), "McRf_Point.rfa"), "Category: OST_GenericModel");
        var (ds, corner) = Host.Run(doc, () => {
            doc.LoadFamily(Path.Combine(Path.GetTempPath(), "McRf_Point.rfa"), out Family family);
            var symbol = (FamilySymbol)doc.GetElement(family.GetFamilySymbolIds().First());
            var points = new[] { XYZ.Zero, new XYZ(4, 0, 0), new XYZ(0, 3, 0) }.Select(p => {
                var point = (ReferencePoint)doc.GetElement(AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, symbol)).Single());
                point.Position = p;
                return point;
            }).ToList();
            var shape = McDocument.Create.ToDirectShape(Box(20, 1), BuiltInCategory.OST_GenericModel, false);
            shape.SetHubId(points);
            return (shape, points[1]);
        });
        var props = CaltatraHub.GetProperties();
        Host.Run(doc, () => {
            ds.get_Parameter(props.First(p => p.Name == "Normal")._Guid).Set("Z");
            ds.get_Parameter(props.First(p => p.Name == "Thickness")._Guid).Set(0.5);
            ds.get_Parameter(props.First(p => p.Name == "NormalOffset")._Guid).Set(2.0);
            ds.UpdateHub();
        });
        var box = ds.GetSolid().GetBoundingBox();
        Assert.Equal(3, ds.GetSolid().Volume, 6);
        Assert.Equal(2, box.Transform.OfPoint(box.Min).Z, 6);
        // A structural column hubbed on a point moves to it and keeps its height over its level.
        File.WriteAllText(Path.Combine(Path.GetTempPath(), "Column.rfa"), "Category: OST_StructuralColumns\nBox: 1 1 10");
        var column = Host.Run(doc, () => {
            doc.LoadFamily(Path.Combine(Path.GetTempPath(), "Column.rfa"), out Family family);
            var c = doc.Create.NewFamilyInstance(new XYZ(0, 0, 5), (FamilySymbol)doc.GetElement(family.GetFamilySymbolIds().First()), Level.Create(doc, 1), Autodesk.Revit.DB.Structure.StructuralType.Column);
            c.SetHubId(corner);
            c.UpdateHub();
            return c;
        });
        Assert.True(((LocationPoint)column.Location).Point.IsAlmostEqualTo(new XYZ(4, 0, 0)));
        Assert.Equal(new[] { -1.0, 9 }, new[] { BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM }.Select(p => column.get_Parameter(p).AsDouble()));
    }
}
