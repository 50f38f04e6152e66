// Stand-in for the Revit 2022 host API: MEP connectors, their managers and sets. A connector sits at an end of an
// MEP curve (or on a fitting), faces outward, and is connected to the connectors it was joined with.
// Written for this project; not the host's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }
public enum ConnectorType { Invalid = 0, End = 1, Curve = 2, Physical = 19, Logical = 32 }
public enum Domain { DomainUndefined = 0, DomainHvac = 1, DomainElectrical = 2, DomainPiping = 3, DomainCableTrayConduit = 4 }
public enum FlowDirectionType { Bidirectional = 0, In = 1, Out = 2 }

public partial class Connector
{
    readonly Func<Transform> frame;
    readonly Func<(ConnectorProfileType shape, double radius, double width, double height)> size;
    readonly HashSet<Connector> links = new HashSet<Connector>();

    internal Connector(Element owner, int id, Domain domain, Func<Transform> frame, Func<(ConnectorProfileType, double, double, double)> size)
    {
        Owner = owner; Id = id; Domain = domain; this.frame = frame; this.size = size;
    }

    public int Id { get; }
    public Element Owner { get; }
    public ConnectorManager ConnectorManager => Owner is MEPCurve c ? c.ConnectorManager : (Owner as FamilyInstance)?.MEPModel?.ConnectorManager;
    /// <summary>
    /// Always End in this stub, whereas Revit reports each connector's own type, which can also be
    /// Curve, Physical or Logical.
    /// </summary>
    public ConnectorType ConnectorType => ConnectorType.End;
    public Domain Domain { get; }
    /// <summary>
    /// Always Bidirectional in this stub, whereas Revit gives the flow direction set on each duct
    /// or pipe connector, which can be In or Out.
    /// </summary>
    public FlowDirectionType Direction => FlowDirectionType.Bidirectional;
    public Transform CoordinateSystem => frame();
    public XYZ Origin => frame().Origin;
    public ConnectorProfileType Shape => size().shape;
    public double Radius => size().radius;
    public double Width => size().width;
    public double Height => size().height;
    public bool IsConnected => Linked.Any();
    public ConnectorSet AllRefs => new ConnectorSet(Linked);
    public MEPSystem MEPSystem => (Owner as MEPCurve)?.MEPSystem ?? Linked.Select(c => (c.Owner as MEPCurve)?.MEPSystem).FirstOrDefault(s => s != null);

    IEnumerable<Connector> Linked => links.Where(c => c.Owner.IsValidObject).ToList();
    public bool IsConnectedTo(Connector other) => Linked.Contains(other);

    public void ConnectTo(Connector other)
    {
        if (other == this || other.Owner == Owner) throw new ArgumentException("A connector can't be connected to itself or to its own element.");
        if (IsConnectedTo(other)) return;
        Link(this, other, true);
        var doc = Owner.Document;
        doc?.Undo(() => Link(this, other, false));
        doc?.MarkModified(Owner);
        doc?.MarkModified(other.Owner);
    }

    public void DisconnectFrom(Connector other)
    {
        if (!links.Contains(other)) return;
        Link(this, other, false);
        var doc = Owner.Document;
        doc?.Undo(() => Link(this, other, true));
        doc?.MarkModified(Owner);
        doc?.MarkModified(other.Owner);
    }

    static void Link(Connector a, Connector b, bool on)
    {
        if (on) { a.links.Add(b); b.links.Add(a); }
        else { a.links.Remove(b); b.links.Remove(a); }
    }

    // Joins this connector with every free connector of other elements that sits at the same point.
    internal void ConnectCoincident(Document doc)
    {
        var tol = doc.Application.VertexTolerance;
        foreach (var e in doc.AllElements.Where(e => e != Owner))
        {
            var cm = e is MEPCurve c ? c.ConnectorManager : (e as FamilyInstance)?.MEPModel?.ConnectorManager;
            if (cm == null) continue;
            foreach (var other in cm.list.Where(o => !o.IsConnected && o.Domain == Domain && o.Origin.IsAlmostEqualTo(Origin, tol)))
                if (!IsConnected) ConnectTo(other);
        }
    }
}

public partial class ConnectorManager
{
    internal readonly List<Connector> list;
    internal ConnectorManager(Element owner, List<Connector> connectors) { Owner = owner; list = connectors; }
    public Element Owner { get; }
    public ConnectorSet Connectors => new ConnectorSet(list);
    public ConnectorSet UnusedConnectors => new ConnectorSet(list.Where(c => !c.IsConnected));
    public Connector Lookup(int index) => list.FirstOrDefault(c => c.Id == index);
}

public partial class ConnectorSet : IEnumerable
{
    readonly List<Connector> items;
    public ConnectorSet() { items = new List<Connector>(); }
    internal ConnectorSet(IEnumerable<Connector> connectors) { items = connectors.ToList(); }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public bool Contains(Connector item) => items.Contains(item);
    public bool Insert(Connector item) { if (items.Contains(item)) return false; items.Add(item); return true; }
    public ConnectorSetIterator ForwardIterator() => new ConnectorSetIterator(items);
    public ConnectorSetIterator ReverseIterator() => new ConnectorSetIterator(Enumerable.Reverse(items).ToList());
    public IEnumerator GetEnumerator() => ForwardIterator();
}

public partial class ConnectorSetIterator : IEnumerator
{
    readonly List<Connector> items;
    int index = -1;
    internal ConnectorSetIterator(List<Connector> connectors) { items = connectors; }
    public object Current => index >= 0 && index < items.Count ? items[index] : null;
    public bool MoveNext() => ++index < items.Count;
    public void Reset() => index = -1;
}
