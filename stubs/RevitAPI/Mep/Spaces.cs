// Stand-in for the Revit 2022 host API: MEP spaces and HVAC zones (the zone a space belongs to, the spaces of a
// zone).
// Written for this project; not the host's code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Mechanical;

public partial class Space : SpatialElement
{
    internal Zone zone;
    public Zone Zone => zone != null && zone.IsValidObject ? zone : null;
}

public partial class Zone : Element
{
    public SpaceSet Spaces => new SpaceSet(Document.AllElements.OfType<Space>().Where(s => s.Zone == this));
    public bool AddSpaces(SpaceSet spaces)
    {
        foreach (Space s in spaces) s.Change(() => s.zone, v => s.zone = v, this);
        return true;
    }
}

public partial class SpaceSet : IEnumerable
{
    readonly List<Space> items;
    public SpaceSet() { items = new List<Space>(); }
    internal SpaceSet(IEnumerable<Space> spaces) { items = spaces.ToList(); }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public bool Insert(Space item) { if (items.Contains(item)) return false; items.Add(item); return true; }
    public IEnumerator GetEnumerator() => items.GetEnumerator();
}
