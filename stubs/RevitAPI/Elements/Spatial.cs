// Stand-in for the Revit 2022 host API: spatial elements (rooms, spaces, areas), their boundaries, the spatial
// geometry calculator, rooms of family instances and rooms at a point. Written for this project; not the host's code.
// Plain stand-in: a room's boundary is the smallest loop of wall centre lines (walls on the room's level) around the
// room's point, whatever the boundary location asked for; arcs are followed as chords; no islands; the room's solid
// is that loop extruded from the level by the room's height. Floors and ceilings do not bound rooms.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum SubfaceType { Top = 0, Bottom = 1, Side = 2 }
public enum SpatialElementBoundaryLocation { Finish = 0, Center = 1, CoreBoundary = 2, CoreCenter = 3 }

public partial class SpatialElementBoundaryOptions
{
    public bool StoreFreeBoundaryFaces { get; set; }
    public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; } = SpatialElementBoundaryLocation.Finish;
}

public partial class LinkElementId
{
    public LinkElementId(ElementId hostElementId) { HostElementId = hostElementId; }
    public LinkElementId(ElementId linkInstanceId, ElementId linkedElementId) { LinkInstanceId = linkInstanceId; LinkedElementId = linkedElementId; }
    public ElementId HostElementId { get; } = ElementId.InvalidElementId;
    public ElementId LinkInstanceId { get; } = ElementId.InvalidElementId;
    public ElementId LinkedElementId { get; } = ElementId.InvalidElementId;
}

public partial class BoundarySegment
{
    readonly Curve curve;
    internal BoundarySegment(Curve c, ElementId id) { curve = c; ElementId = id; }
    public Curve GetCurve() => curve;
    public ElementId ElementId { get; }
    public ElementId LinkElementId => ElementId.InvalidElementId;
}

public partial class SpatialElement : Element
{
    internal XYZ point;
    public Level Level => Document.GetElement(LevelId) as Level;
    public string Number { get => get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString(); set => get_Parameter(BuiltInParameter.ROOM_NUMBER).Set(value); }
    public override string Name { get => get_Parameter(BuiltInParameter.ROOM_NAME).AsString() + " " + Number; set => get_Parameter(BuiltInParameter.ROOM_NAME).Set(value); }
    public double Area => Polygon.Area(Loop);
    public double Perimeter => Loop.Sum(s => s.GetCurve().Length);
    internal double BaseZ => (Level?.Elevation ?? 0) + get_Parameter(BuiltInParameter.ROOM_LOWER_OFFSET).AsDouble();
    public double UnboundedHeight => get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).AsDouble() - get_Parameter(BuiltInParameter.ROOM_LOWER_OFFSET).AsDouble();
    public double Volume => Area * UnboundedHeight;
    internal List<BoundarySegment> Loop => point == null ? new List<BoundarySegment>() : RoomFinder.Find(Document, LevelId, point, BaseZ);
    public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
    {
        var loop = Loop;
        return loop.Count == 0 ? new List<IList<BoundarySegment>>() : new List<IList<BoundarySegment>> { loop };
    }
    internal bool Contains(XYZ p)
    {
        var loop = Loop;
        return loop.Count > 0 && p.Z >= BaseZ - 1e-9 && p.Z <= BaseZ + UnboundedHeight + 1e-9 && Polygon.Inside(loop, p);
    }
    internal Solid Shell()
    {
        var loop = Loop;
        if (loop.Count == 0 || UnboundedHeight <= 0) return null;
        return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(loop.Select(s => s.GetCurve()).ToList()) }, XYZ.BasisZ, UnboundedHeight);
    }
    public GeometryElement ClosedShell => GeometryElement.Create(Shell() is Solid s ? new GeometryObject[] { s } : new GeometryObject[0], this);
    internal override void RefreshComputed()
    {
        geometry.Clear();
        if (Shell() is Solid s) geometry.Add(s);
        SetComputed(BuiltInParameter.ROOM_AREA, Area);
        SetComputed(BuiltInParameter.ROOM_PERIMETER, Perimeter);
        SetComputed(BuiltInParameter.ROOM_VOLUME, Volume);
        SetComputed(BuiltInParameter.ROOM_HEIGHT, UnboundedHeight);
    }
    internal override IEnumerable<GeometryObject> GetGeometryObjects(Options options) { RefreshComputed(); return geometry; }

    internal static T Make<T>(Document doc, T e, BuiltInCategory bic, Level level, UV point, string name) where T : SpatialElement
    {
        doc.AddElement(e, bic);
        e.LevelId = level.Id;
        e.point = new XYZ(point.U, point.V, level.Elevation);
        e.Place(new LocationPoint(e.point));
        e.AddParameter(BuiltInParameter.ROOM_NAME, StorageType.String, name);
        e.AddParameter(BuiltInParameter.ROOM_NUMBER, StorageType.String, (doc.AllElements.OfType<T>().Count()).ToString());
        e.AddParameter(BuiltInParameter.ROOM_LEVEL_ID, StorageType.ElementId, level.Id, true);
        e.AddParameter(BuiltInParameter.ROOM_UPPER_OFFSET, StorageType.Double, 8.0);
        e.AddParameter(BuiltInParameter.ROOM_LOWER_OFFSET, StorageType.Double, 0.0);
        e.RefreshComputed();
        return e;
    }
}

public partial class Area : SpatialElement { }

public partial class Document
{
    public Architecture.Room GetRoomAtPoint(XYZ point) => AllElements.OfType<Architecture.Room>().FirstOrDefault(r => r.Contains(point));
    public Mechanical.Space GetSpaceAtPoint(XYZ point) => AllElements.OfType<Mechanical.Space>().FirstOrDefault(r => r.Contains(point));
}

public partial class FamilyInstance
{
    // The room holding the instance's point; for an insert in a wall, the rooms on either side of the wall.
    XYZ Point => (Location as LocationPoint)?.Point;
    public Architecture.Room Room => Point == null ? null : Document.GetRoomAtPoint(Point + new XYZ(0, 0, 1e-6));
    public Architecture.Room FromRoom => Beside(-1);
    public Architecture.Room ToRoom => Beside(1);
    Architecture.Room Beside(int side)
    {
        if (!(Host is Wall w) || Point == null) return null;
        var facing = FacingOrientation;
        return Document.GetRoomAtPoint(Point + facing * side * (w.Width / 2 + 0.1) + new XYZ(0, 0, 1e-6));
    }
}

public partial class SpatialElementGeometryCalculator
{
    readonly SpatialElementBoundaryOptions options;
    public SpatialElementGeometryCalculator(Document document) : this(document, new SpatialElementBoundaryOptions()) { }
    public SpatialElementGeometryCalculator(Document document, SpatialElementBoundaryOptions options) { this.options = options; }
    public SpatialElementGeometryResults CalculateSpatialElementGeometry(SpatialElement spatialElement)
    {
        var solid = spatialElement.Shell() ?? throw new InvalidOperationException("The spatial element is not enclosed.");
        return new SpatialElementGeometryResults(solid, spatialElement.Loop, options.StoreFreeBoundaryFaces);
    }
}

public partial class SpatialElementGeometryResults
{
    readonly Solid solid;
    readonly List<BoundarySegment> loop;
    readonly bool storeFree;
    internal SpatialElementGeometryResults(Solid s, List<BoundarySegment> l, bool free) { solid = s; loop = l; storeFree = free; }
    public Solid GetGeometry() => solid;
    // A side face is bounded by the wall whose centre-line piece lies under the face's centre; top and bottom faces are free.
    public IList<SpatialElementBoundarySubface> GetBoundaryFaceInfo(Face face)
    {
        var pts = face.GetEdgesAsCurveLoops().SelectMany(l => l).SelectMany(c => c.Tessellate()).ToList();
        var n = face is PlanarFace pf ? pf.FaceNormal : XYZ.Zero;
        var type = n.Z > 0.5 ? SubfaceType.Top : n.Z < -0.5 ? SubfaceType.Bottom : SubfaceType.Side;
        var bounding = ElementId.InvalidElementId;
        if (type == SubfaceType.Side && pts.Count > 0)
        {
            var c = new XYZ(pts.Average(p => p.X), pts.Average(p => p.Y), 0);
            var seg = loop.OrderBy(s => { var m = s.GetCurve().Evaluate(0.5, true); return new XYZ(m.X, m.Y, 0).DistanceTo(c); }).FirstOrDefault();
            bounding = seg?.ElementId ?? ElementId.InvalidElementId;
        }
        if (bounding == ElementId.InvalidElementId && !storeFree) return new List<SpatialElementBoundarySubface>();
        return new List<SpatialElementBoundarySubface> { new SpatialElementBoundarySubface(face, type, new LinkElementId(bounding)) };
    }
}

public partial class SpatialElementBoundarySubface
{
    readonly Face face;
    internal SpatialElementBoundarySubface(Face f, SubfaceType t, LinkElementId e) { face = f; SubfaceType = t; SpatialBoundaryElement = e; }
    public SubfaceType SubfaceType { get; }
    public LinkElementId SpatialBoundaryElement { get; }
    public bool Valid => face != null;
    public Face GetSubface() => face;
    public Face GetSpatialElementFace() => face;
}

// Finds the smallest loop of wall centre lines around a point: splits the lines where they meet, then walks the
// faces of the planar graph they make and keeps the smallest counterclockwise one holding the point.
static class RoomFinder
{
    const double Tol = 1e-6;
    internal static List<BoundarySegment> Find(Document doc, ElementId levelId, XYZ at, double z)
    {
        var segs = new List<(XYZ a, XYZ b, ElementId id)>();
        foreach (var w in doc.AllElements.OfType<Wall>().Where(w => w.LevelId == levelId && w.Location is LocationCurve))
        {
            var pts = w.BaseLine is Line l ? new List<XYZ> { l.GetEndPoint(0), l.GetEndPoint(1) } : w.BaseLine.Tessellate().ToList();
            for (int i = 0; i + 1 < pts.Count; i++) segs.Add((Flat(pts[i]), Flat(pts[i + 1]), w.Id));
        }
        var nodes = new List<XYZ>();
        int Node(XYZ p) { int k = nodes.FindIndex(n => n.DistanceTo(p) < 1e-5); if (k < 0) { nodes.Add(p); k = nodes.Count - 1; } return k; }
        var edges = new List<(int u, int v, ElementId id)>();
        foreach (var s in segs)
        {
            var ts = new List<double> { 0, 1 };
            foreach (var o in segs) if (Cross(s.a, s.b, o.a, o.b) is double t) ts.Add(t);
            ts = ts.Distinct().OrderBy(t => t).ToList();
            for (int i = 0; i + 1 < ts.Count; i++)
            {
                int u = Node(s.a + (s.b - s.a) * ts[i]), v = Node(s.a + (s.b - s.a) * ts[i + 1]);
                if (u != v && !edges.Any(e => (e.u == u && e.v == v) || (e.u == v && e.v == u))) edges.Add((u, v, s.id));
            }
        }
        var half = edges.SelectMany(e => new[] { (e.u, e.v, e.id), (u: e.v, v: e.u, e.id) }).ToList();
        double Angle((int u, int v, ElementId id) h) { var d = nodes[h.v] - nodes[h.u]; return Math.Atan2(d.Y, d.X); }
        var outgoing = half.GroupBy(h => h.u).ToDictionary(g => g.Key, g => g.OrderBy(Angle).ToList());
        var used = new HashSet<(int, int)>();
        List<(int u, int v, ElementId id)> best = null;
        double bestArea = double.MaxValue;
        foreach (var start in half)
        {
            if (used.Contains((start.u, start.v))) continue;
            var cycle = new List<(int u, int v, ElementId id)>();
            var h = start;
            while (used.Add((h.u, h.v)) && cycle.Count <= half.Count)
            {
                cycle.Add(h);
                var around = outgoing[h.v];
                int k = around.FindIndex(x => x.v == h.u);
                h = around[(k - 1 + around.Count) % around.Count];
            }
            if (h.u != start.u || h.v != start.v) continue;
            var poly = cycle.Select(c => nodes[c.u]).ToList();
            double area = Polygon.Signed(poly);
            if (area > Tol && area < bestArea && Polygon.Inside(poly, Flat(at))) { best = cycle; bestArea = area; }
        }
        if (best == null) return new List<BoundarySegment>();
        var lift = new XYZ(0, 0, z);
        return best.Select(c => new BoundarySegment(Line.CreateBound(nodes[c.u] + lift, nodes[c.v] + lift), c.id)).ToList();
    }
    static XYZ Flat(XYZ p) => new XYZ(p.X, p.Y, 0);
    // Parameter along a-b where it meets c-d (touching included), or null.
    static double? Cross(XYZ a, XYZ b, XYZ c, XYZ d)
    {
        XYZ r = b - a, s = d - c;
        double den = r.X * s.Y - r.Y * s.X;
        if (Math.Abs(den) < 1e-12) return null;
        XYZ q = c - a;
        double t = (q.X * s.Y - q.Y * s.X) / den, u = (q.X * r.Y - q.Y * r.X) / den;
        return t > Tol && t < 1 - Tol && u > -Tol && u < 1 + Tol ? t : (double?)null;
    }
}

static class Polygon
{
    internal static double Signed(IList<XYZ> p) => Enumerable.Range(0, p.Count).Sum(i => p[i].X * p[(i + 1) % p.Count].Y - p[(i + 1) % p.Count].X * p[i].Y) / 2;
    internal static double Area(List<BoundarySegment> loop) => loop.Count == 0 ? 0 : Math.Abs(Signed(loop.SelectMany(s => s.GetCurve().Tessellate().Take(s.GetCurve().Tessellate().Count - 1)).ToList()));
    internal static bool Inside(List<BoundarySegment> loop, XYZ p) => Inside(loop.Select(s => s.GetCurve().GetEndPoint(0)).ToList(), p);
    internal static bool Inside(IList<XYZ> poly, XYZ p)
    {
        bool inside = false;
        for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X) inside = !inside;
        return inside;
    }
}
