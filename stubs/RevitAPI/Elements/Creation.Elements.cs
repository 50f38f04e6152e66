// Stand-in for the Revit 2022 host API: the document's creation factories for building elements (rooms, spaces,
// model and detail curves, dimensions, roofs, openings, groups, reference planes). Written for this project; not the host's code.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation;

public partial class Document
{
    public DB.Architecture.Room NewRoom(Level level, UV point) => SpatialElement.Make(Doc, new DB.Architecture.Room(), BuiltInCategory.OST_Rooms, level, point, "Room");
    // Plain stand-in: an area is bounded as a room is (by wall centre lines), not by area boundary lines.
    public Area NewArea(ViewPlan areaView, UV point) => SpatialElement.Make(Doc, new Area(), BuiltInCategory.OST_Areas, areaView.GenLevel, point, "Area");
    public DB.Mechanical.Space NewSpace(Level level, UV point) => SpatialElement.Make(Doc, new DB.Mechanical.Space(), BuiltInCategory.OST_MEPSpaces, level, point, "Space");
    public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane) =>
        CurveElement.Make(Doc, geometryCurve, sketchPlane, geometryCurve is Line ? new ModelLine() : new ModelCurve());
    public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
    {
        var d = CurveElement.Make(Doc, geometryCurve, null, geometryCurve is Line ? new DetailLine() : new DetailCurve());
        d.OwnerViewId = view.Id;
        return d;
    }
    public Dimension NewDimension(View view, Line line, ReferenceArray references) => Dimension.Make(Doc, view, line, references, null);
    public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType) => Dimension.Make(Doc, view, line, references, dimensionType);
    public Group NewGroup(ICollection<ElementId> elementIds)
    {
        var type = Doc.AddElement(new GroupType(), BuiltInCategory.OST_IOSModelGroups);
        type.Name = "Group " + Doc.AllElements.OfType<GroupType>().Count();
        var g = Doc.AddElement(new Group { members = elementIds.ToList() }, BuiltInCategory.OST_IOSModelGroups);
        g.SetTypeId(type.Id);
        g.Name = type.Name;
        g.Place(new LocationPoint(Group.Origin(Doc, elementIds)));
        foreach (var id in elementIds) Doc.GetElement(id).GroupId = g.Id;
        return g;
    }
    public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView)
    {
        // pView is not used here, whereas Revit creates the plane in that view.
        var p = Doc.AddElement(new ReferencePlane { BubbleEnd = bubbleEnd, FreeEnd = freeEnd, Normal = (freeEnd - bubbleEnd).CrossProduct(cutVec).Normalize() }, BuiltInCategory.OST_CLines);
        p.Name = "Reference Plane";
        return p;
    }
}

public partial class Document
{
    public FootPrintRoof NewFootPrintRoof(CurveArray footPrint, Level level, RoofType roofType, out ModelCurveArray footPrintToModelCurvesMapping)
    {
        var r = HostObject.Make(Doc, new FootPrintRoof(), BuiltInCategory.OST_Roofs, roofType.Id, level.Id);
        r.MakeSketch(new List<CurveLoop> { CurveLoop.Create(footPrint.Cast<Curve>().ToList()) }, level.Elevation);
        footPrintToModelCurvesMapping = new ModelCurveArray();
        foreach (var mc in r.sketch.GetAllElements().Select(Doc.GetElement).OfType<ModelCurve>()) footPrintToModelCurvesMapping.Append(mc);
        r.RefreshComputed();
        return r;
    }
}

public partial class Document
{
    // A rectangular opening in a wall between two corner points.
    public Opening NewOpening(Wall wall, XYZ pntStart, XYZ pntEnd)
    {
        var o = Doc.AddElement(new Opening { Host = wall, IsRectBoundary = true, BoundaryRect = new List<XYZ> { pntStart, pntEnd } }, BuiltInCategory.OST_SWallRectOpening);
        o.Name = "Rectangular Opening";
        o.LevelId = wall.LevelId;
        return o;
    }
    // An opening cut in a floor, ceiling or roof by a profile.
    public Opening NewOpening(Element hostElement, CurveArray profile, bool bPerpendicularFace)
    {
        // bPerpendicularFace is ignored, and every profile opening gets the floor-opening
        // category, even in a roof or ceiling. Revit uses the flag to choose between a cut
        // perpendicular to the face and a vertical cut, and gives roof openings their own
        // category.
        var o = Doc.AddElement(new Opening { Host = hostElement, BoundaryCurves = profile }, BuiltInCategory.OST_FloorOpening);
        o.Name = "Opening Cut";
        o.LevelId = hostElement.LevelId;
        return o;
    }
}

