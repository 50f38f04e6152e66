// Stand-in for the Revit 2022 host API: rooms, stairs with their runs, landings and railings (Autodesk.Revit.DB.Architecture).
// Written for this project; not the host's code.
// Plain stand-in: stairs hold the ids of their parts; a run's or landing's path is the one it was made with.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture;

public partial class Room : SpatialElement
{
    public bool IsPointInRoom(XYZ point) => Contains(point);
}

public partial class Stairs : Element
{
    public ElementId MultistoryStairsId { get; internal set; } = ElementId.InvalidElementId;
    IEnumerable<Element> Parts => Document.AllElements.Where(e => e.DependsOn(this));
    public ICollection<ElementId> GetStairsRuns() => Parts.OfType<StairsRun>().Select(e => e.Id).ToList();
    public ICollection<ElementId> GetStairsLandings() => Parts.OfType<StairsLanding>().Select(e => e.Id).ToList();
    public ICollection<ElementId> GetStairsSupports() => Parts.Where(e => e.Category?.BuiltInCategory == BuiltInCategory.OST_StairsStringerCarriage).Select(e => e.Id).ToList();
    public ICollection<ElementId> GetAssociatedRailings() => Document.AllElements.OfType<Railing>().Where(r => r.HostId == Id).Select(e => e.Id).ToList();
}

public partial class StairsRun : Element
{
    internal Stairs stairs;
    internal CurveLoop path;
    public Stairs GetStairs() => stairs;
    public CurveLoop GetStairsPath() => path;
    internal override bool DependsOn(Element host) => host == stairs;
}

public partial class StairsLanding : Element
{
    internal Stairs stairs;
    internal CurveLoop path;
    public Stairs GetStairs() => stairs;
    public CurveLoop GetStairsPath() => path;
    internal override bool DependsOn(Element host) => host == stairs;
}

public partial class Railing : Element
{
    internal List<Curve> path = new List<Curve>();
    public ElementId HostId { get; internal set; } = ElementId.InvalidElementId;
    public IList<Curve> GetPath() => path.ToList();
    internal override bool DependsOn(Element host) => host.Id == HostId;
}

public partial class ContinuousRail : Element
{
    internal List<Curve> path = new List<Curve>();
    public IList<Curve> GetPath() => path.ToList();
}

// Element kinds src only tells apart by type.
public partial class Fascia : HostedSweep { }
public partial class Gutter : HostedSweep { }
public partial class TopographySurface : Element { }
public partial class BuildingPad : HostObject { }
