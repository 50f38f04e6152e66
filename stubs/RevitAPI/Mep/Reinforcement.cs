// Stand-in for the Revit 2022 host API: area reinforcement with its rebar in system, path reinforcement, fabric
// areas and sheets. Plain stand-in: an area reinforcement lays one layer of bars in the major and one in the minor
// direction over the bounding rectangle of its boundary (bars are not clipped to other boundary shapes), at the
// type's spacing. Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure;

public partial class AreaReinforcementType : ElementType
{
    internal double spacing = 1.0;
    public static ElementId CreateDefaultAreaReinforcementType(Document aDoc)
    {
        var t = aDoc.AddElement(new AreaReinforcementType(), BuiltInCategory.OST_AreaRein);
        t.Name = "Area Reinforcement " + aDoc.AllElements.OfType<AreaReinforcementType>().Count();
        return t.Id;
    }
}

public partial class AreaReinforcement : Element
{
    ElementId hostId = ElementId.InvalidElementId;
    public ElementId GetHostId() => hostId;
    public IList<ElementId> GetRebarInSystemIds() => Document.AllElements.OfType<RebarInSystem>().Where(r => r.SystemId == Id).Select(r => r.Id).ToList();
    internal override bool DependsOn(Element host) => host.Id == hostId;

    /// <summary>
    /// The rebarHookTypeId argument is ignored in this stub, so the bars it makes get no hooks,
    /// unlike Revit, which applies the given hook type to the bars it creates.
    /// </summary>
    public static AreaReinforcement Create(Document document, Element hostElement, IList<Curve> curveArray, XYZ majorDirection, ElementId areaReinforcementTypeId,
        ElementId rebarBarTypeId, ElementId rebarHookTypeId)
    {
        if (!RebarHostData.IsValidHost(hostElement)) throw new ArgumentException("The element can't host reinforcement.", nameof(hostElement));
        var type = document.GetElement(areaReinforcementTypeId) as AreaReinforcementType ?? throw new ArgumentException("Not an area reinforcement type.", nameof(areaReinforcementTypeId));
        var barType = document.GetElement(rebarBarTypeId) as RebarBarType ?? throw new ArgumentException("Not a rebar bar type.", nameof(rebarBarTypeId));
        var loop = CurveLoop.Create(curveArray);
        if (loop.IsOpen() || !loop.HasPlane()) throw new ArgumentException("The boundary must be a closed planar loop.", nameof(curveArray));
        var n = loop.GetPlane().Normal;
        var d = (majorDirection - n * majorDirection.DotProduct(n)).Normalize();
        var m = n.CrossProduct(d);
        var pts = curveArray.SelectMany(c => c.Tessellate()).ToList();
        var p0 = pts[0];
        double d0 = pts.Min(p => (p - p0).DotProduct(d)), d1 = pts.Max(p => (p - p0).DotProduct(d));
        double m0 = pts.Min(p => (p - p0).DotProduct(m)), m1 = pts.Max(p => (p - p0).DotProduct(m));
        var area = document.AddElement(new AreaReinforcement { hostId = hostElement.Id }, BuiltInCategory.OST_AreaRein);
        area.SetTypeId(type.Id);
        area.LevelId = hostElement.LevelId;
        area.Name = type.Name;
        XYZ At(double a, double b) => p0 + d * a + m * b;
        RebarInSystem.Make(area, barType, Line.CreateBound(At(d0, m0), At(d1, m0)), m, type.spacing, m1 - m0);
        RebarInSystem.Make(area, barType, Line.CreateBound(At(d0, m0), At(d0, m1)), d, type.spacing, d1 - d0);
        return area;
    }
}

public partial class RebarInSystem : Element
{
    internal BarSet bars;
    ElementId hostId = ElementId.InvalidElementId;
    public ElementId SystemId { get; private set; } = ElementId.InvalidElementId;

    internal static RebarInSystem Make(AreaReinforcement system, RebarBarType barType, Line bar, XYZ normal, double spacing, double arrayLength)
    {
        var doc = system.Document;
        var r = doc.AddElement(new RebarInSystem { hostId = system.GetHostId(), SystemId = system.Id }, BuiltInCategory.OST_Rebar);
        r.SetTypeId(barType.Id);
        r.LevelId = system.LevelId;
        r.Name = barType.Name;
        r.bars = new BarSet(r, new List<Curve> { bar }, normal, barType.BarDiameter);
        r.bars.SetLayout(RebarLayoutRule.MaximumSpacing, null, spacing, arrayLength, true, true, true);
        return r;
    }

    public ElementId GetHostId() => hostId;
    public XYZ Normal => bars.normal;
    public RebarLayoutRule LayoutRule => bars.rule;
    public int NumberOfBarPositions => bars.Positions;
    public int Quantity => bars.Quantity;
    public double MaxSpacing => bars.MaxSpacing;
    public Line GetDistributionPath() => bars.DistributionPath();
    public Transform GetBarPositionTransform(int barPositionIndex) => bars.PositionTransform(barPositionIndex);
    /// <summary>
    /// All three flags are ignored in this stub, unlike Revit, which leaves out hooks or bend arcs
    /// from the returned curves when asked.
    /// </summary>
    public IList<Curve> GetCenterlineCurves(bool adjustForSelfIntersection, bool suppressHooks, bool suppressBendRadius) { bars.Refresh(); return bars.Centerlines(0); }
    internal override bool DependsOn(Element host) => host.Id == SystemId || host.Id == hostId;
    internal override IEnumerable<GeometryObject> GetGeometryObjects(Options options) => bars.Geometry();
    internal override void RefreshComputed() => bars?.Refresh();
}

public partial class PathReinforcement : Element
{
    internal ElementId hostId = ElementId.InvalidElementId;
    public ElementId GetHostId() => hostId;
    internal override bool DependsOn(Element host) => host.Id == hostId;
}

public partial class FabricArea : Element
{
    public ElementId HostId { get; internal set; } = ElementId.InvalidElementId;
    public IList<ElementId> GetFabricSheetElementIds() => Document.AllElements.OfType<FabricSheet>().Where(s => s.FabricAreaOwnerId == Id).Select(s => s.Id).ToList();
    internal override bool DependsOn(Element host) => host.Id == HostId;
}

public partial class FabricSheet : Element
{
    internal readonly List<Curve> wires = new List<Curve>();
    public ElementId FabricAreaOwnerId { get; internal set; } = ElementId.InvalidElementId;
    public IList<Curve> GetWireCenterlines() => wires.ToList();
    internal override bool DependsOn(Element host) => host.Id == FabricAreaOwnerId;
}
