// Stand-in for the Revit 2022 host API: rebar (shape-driven bars from centreline curves, laid out along the
// normal by a layout rule), bar, hook and shape types, rebar in area reinforcement, and the host data.
// Plain stand-in: bends are sharp corners and hooks are not drawn; the geometry of a bar set is its centrelines.
// Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure;

public enum RebarStyle { Standard = 0, StirrupTie = 1 }
public enum RebarHookOrientation { Right = -1, Left = 1 }
public enum RebarLayoutRule { Single = 0, FixedNumber = 1, MaximumSpacing = 2, NumberWithSpacing = 3, MinimumClearSpacing = 4 }
public enum MultiplanarOption { IncludeOnlyPlanarCurves = 0, IncludeAllMultiplanarCurves = 1 }

public partial class RebarBarType : ElementType
{
    public static RebarBarType Create(Document doc)
    {
        var t = doc.AddElement(new RebarBarType(), BuiltInCategory.OST_Rebar);
        t.AddParameter(BuiltInParameter.REBAR_BAR_DIAMETER, StorageType.Double, 10 / 304.8);
        t.Name = "Rebar Bar " + doc.AllElements.OfType<RebarBarType>().Count();
        return t;
    }
    public double BarDiameter { get => get_Parameter(BuiltInParameter.REBAR_BAR_DIAMETER).AsDouble(); set => get_Parameter(BuiltInParameter.REBAR_BAR_DIAMETER).Set(value); }
}

public partial class RebarHookType : ElementType
{
    public static RebarHookType Create(Document doc, double angle, double multiplier)
    {
        var t = doc.AddElement(new RebarHookType { HookAngle = angle, StraightLineMultiplier = multiplier });
        t.Name = "Hook " + Math.Round(angle * 180 / Math.PI) + "°";
        return t;
    }
    public double HookAngle { get; set; }
    public double StraightLineMultiplier { get; set; }
}

public partial class RebarShape : ElementType
{
    internal string signature;
}

// The bars of a set: a chain of centreline curves (line lengths held in the segment parameters A, B, ...) repeated
// along the normal.
internal class BarSet
{
    internal readonly Element owner;
    internal List<Curve> curves;
    internal XYZ normal;
    internal RebarLayoutRule rule = RebarLayoutRule.Single;
    internal double arrayLength;
    internal bool onNormalSide = true, includeFirst = true, includeLast = true;
    internal double diameter;
    internal BarSet(Element owner, IList<Curve> curves, XYZ normal, double diameter)
    {
        this.owner = owner; this.curves = curves.ToList(); this.normal = normal.Normalize(); this.diameter = diameter;
        owner.AddParameter(BuiltInParameter.REBAR_ELEM_LAYOUT_RULE, StorageType.Integer, 0, true);
        owner.AddParameter(BuiltInParameter.REBAR_ELEM_QUANTITY_OF_BARS, StorageType.Integer, 1, true);
        owner.AddParameter(BuiltInParameter.REBAR_ELEM_BAR_SPACING, StorageType.Double, 0.0, true);
        owner.AddParameter(BuiltInParameter.REBAR_ELEM_LENGTH, StorageType.Double, 0.0, true);
        owner.AddParameter(BuiltInParameter.REBAR_ELEM_TOTAL_LENGTH, StorageType.Double, 0.0, true);
        var letter = 'A';
        foreach (var c in this.curves) if (c is Line) owner.AddParameter(new InternalDefinition((letter++).ToString(), SpecTypeId.ReinforcementLength), StorageType.Double, c.Length);
        Refresh();
    }

    Parameter P(BuiltInParameter bip) => owner.parameters.First(p => p.Definition is InternalDefinition d && d.BuiltInParameter == bip);
    Parameter Segment(char letter) => owner.parameters.FirstOrDefault(p => p.Definition.Name == letter.ToString() && p.Definition.GetDataType() == SpecTypeId.ReinforcementLength);
    double Spacing => P(BuiltInParameter.REBAR_ELEM_BAR_SPACING).AsDouble();

    internal int Positions => rule switch
    {
        RebarLayoutRule.Single => 1,
        RebarLayoutRule.FixedNumber or RebarLayoutRule.NumberWithSpacing => Math.Max(1, P(BuiltInParameter.REBAR_ELEM_QUANTITY_OF_BARS).AsInteger()),
        RebarLayoutRule.MaximumSpacing => Spacing > 0 ? (int)Math.Ceiling(arrayLength / Spacing - 1e-9) + 1 : 1,
        _ => Spacing + diameter > 0 ? (int)Math.Floor(arrayLength / (Spacing + diameter) + 1e-9) + 1 : 1,
    };
    internal double Length => rule == RebarLayoutRule.NumberWithSpacing ? Spacing * (Positions - 1) : rule == RebarLayoutRule.Single ? 0 : arrayLength;
    internal double Step => Positions > 1 ? Length / (Positions - 1) : 0;
    internal int Quantity => Positions - (Positions > 1 && !includeFirst ? 1 : 0) - (Positions > 1 && !includeLast ? 1 : 0);
    internal double MaxSpacing => rule is RebarLayoutRule.Single or RebarLayoutRule.FixedNumber
        ? throw new InvalidOperationException("The layout rule has no maximum spacing.") : Spacing;
    internal bool Exists(int i) => i >= 0 && i < Positions && (i != 0 || includeFirst || Positions == 1) && (i != Positions - 1 || includeLast || Positions == 1);
    internal Transform PositionTransform(int i) => Transform.CreateTranslation(normal * ((onNormalSide ? 1 : -1) * Step * i));

    // The chain with each line at the length of its segment parameter, the following curves moved along.
    internal List<Curve> Chain()
    {
        var result = new List<Curve>();
        var shift = XYZ.Zero;
        var letter = 'A';
        foreach (var c in curves)
        {
            var moved = c.CreateTransformed(Transform.CreateTranslation(shift));
            if (c is Line && Segment(letter++) is Parameter p && Math.Abs(p.AsDouble() - c.Length) > 1e-9 && p.AsDouble() > 0)
            {
                var a = moved.GetEndPoint(0);
                var end = a + (moved.GetEndPoint(1) - a).Normalize() * p.AsDouble();
                shift += end - moved.GetEndPoint(1);
                moved = Line.CreateBound(a, end);
            }
            result.Add(moved);
        }
        return result;
    }

    internal IList<Curve> Centerlines(int position) => Chain().Select(c => c.CreateTransformed(PositionTransform(position))).ToList();

    internal Line DistributionPath()
    {
        var start = Chain()[0].GetEndPoint(0);
        var dir = normal * (onNormalSide ? 1 : -1);
        // A single bar has no array; its path is one bar diameter long.
        return Line.CreateBound(start, start + dir * (Length > 0 ? Length : diameter));
    }

    // Writes the derived parameters (quantity, spacing, lengths) from the layout.
    internal void Refresh()
    {
        P(BuiltInParameter.REBAR_ELEM_LAYOUT_RULE).value = (int)rule;
        if (rule is RebarLayoutRule.Single or RebarLayoutRule.MaximumSpacing or RebarLayoutRule.MinimumClearSpacing) P(BuiltInParameter.REBAR_ELEM_QUANTITY_OF_BARS).value = Positions;
        if (rule is RebarLayoutRule.Single or RebarLayoutRule.FixedNumber) P(BuiltInParameter.REBAR_ELEM_BAR_SPACING).value = Step;
        P(BuiltInParameter.REBAR_ELEM_QUANTITY_OF_BARS).IsReadOnly = !(rule is RebarLayoutRule.FixedNumber or RebarLayoutRule.NumberWithSpacing);
        P(BuiltInParameter.REBAR_ELEM_BAR_SPACING).IsReadOnly = rule is RebarLayoutRule.Single or RebarLayoutRule.FixedNumber;
        var bar = Chain().Sum(c => c.Length);
        P(BuiltInParameter.REBAR_ELEM_LENGTH).value = bar;
        P(BuiltInParameter.REBAR_ELEM_TOTAL_LENGTH).value = bar * Quantity;
    }

    internal void SetLayout(RebarLayoutRule newRule, int? number, double? spacing, double length, bool normalSide, bool first, bool last)
    {
        owner.Change(() => (rule, arrayLength, onNormalSide, includeFirst, includeLast), v => (rule, arrayLength, onNormalSide, includeFirst, includeLast) = v, (newRule, length, normalSide, first, last));
        var q = P(BuiltInParameter.REBAR_ELEM_QUANTITY_OF_BARS); var s = P(BuiltInParameter.REBAR_ELEM_BAR_SPACING);
        if (number.HasValue) owner.Change(() => q.value, v => q.value = v, number.Value);
        if (spacing.HasValue) owner.Change(() => s.value, v => s.value = v, spacing.Value);
        Refresh();
    }

    internal void Move(Transform t)
    {
        owner.Change(() => (curves, normal), v => (curves, normal) = v, (curves.Select(c => c.CreateTransformed(t)).ToList(), t.OfVector(normal)));
        Refresh();
    }

    internal IEnumerable<GeometryObject> Geometry() =>
        Enumerable.Range(0, Positions).Where(Exists).SelectMany(i => Centerlines(i)).Cast<GeometryObject>().ToList();
}

// The location of a bar set: moving or rotating it moves its curves.
internal class RebarLocation : Location
{
    readonly BarSet bars;
    internal RebarLocation(BarSet bars) { this.bars = bars; }
    public override bool Move(XYZ translation) { bars.Move(Transform.CreateTranslation(translation)); return true; }
    public override bool Rotate(Line axis, double angle) { bars.Move(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin)); return true; }
}

public partial class Rebar : Element
{
    internal BarSet bars;
    ElementId hostId = ElementId.InvalidElementId, shapeId = ElementId.InvalidElementId;

    /// <summary>
    /// The startHook and endHook arguments and their two orientations are accepted but never stored
    /// or drawn. In Revit they set the hooks at the bar's start and end.
    /// </summary>
    public static Rebar CreateFromCurves(Document doc, RebarStyle style, RebarBarType barType, RebarHookType startHook, RebarHookType endHook, Element host, XYZ norm,
        IList<Curve> curves, RebarHookOrientation startHookOrient, RebarHookOrientation endHookOrient, bool useExistingShapeIfPossible, bool createNewShape)
    {
        if (!RebarHostData.IsValidHost(host)) throw new ArgumentException("The element can't host rebar.", nameof(host));
        if (curves == null || curves.Count == 0) throw new ArgumentException("No curves were given.", nameof(curves));
        for (int i = 1; i < curves.Count; i++)
            if (!curves[i - 1].GetEndPoint(1).IsAlmostEqualTo(curves[i].GetEndPoint(0))) throw new ArgumentException("The curves must form a connected chain.", nameof(curves));
        var dirs = curves.Select(c => c.GetEndPoint(1) - c.GetEndPoint(0)).ToList();
        if (dirs.Any(d => Math.Abs(d.DotProduct(norm)) > 1e-6 * d.GetLength())) throw new ArgumentException("The curves must lie in the plane normal to norm.", nameof(norm));
        // A shape is matched here only by the style and by the angles between consecutive
        // segments, each rounded to whole degrees. Chains that differ only in segment lengths or
        // hooks therefore share one shape, whereas in Revit a shape's definition also covers its
        // hooks.
        var signature = style + ":" + string.Join(",", dirs.Zip(dirs.Skip(1), (a, b) => Math.Round(a.AngleTo(b) * 180 / Math.PI).ToString()));
        var shape = useExistingShapeIfPossible ? doc.AllElements.OfType<RebarShape>().FirstOrDefault(s => s.signature == signature) : null;
        if (shape == null)
        {
            if (!createNewShape) return null;
            shape = doc.AddElement(new RebarShape { signature = signature });
            shape.Name = "Shape " + doc.AllElements.OfType<RebarShape>().Count().ToString("00");
        }
        var rebar = doc.AddElement(new Rebar { hostId = host.Id, shapeId = shape.Id }, BuiltInCategory.OST_Rebar);
        rebar.SetTypeId(barType.Id);
        rebar.LevelId = host.LevelId;
        rebar.Name = barType.Name;
        rebar.AddParameter(BuiltInParameter.REBAR_SHAPE, StorageType.ElementId, shape.Id, true);
        rebar.bars = new BarSet(rebar, curves, norm, barType.BarDiameter);
        rebar.Place(new RebarLocation(rebar.bars));
        return rebar;
    }

    public RebarLayoutRule LayoutRule => bars.rule;
    public int NumberOfBarPositions => bars.Positions;
    public int Quantity => bars.Quantity;
    public double MaxSpacing => bars.MaxSpacing;
    public ElementId GetHostId() => hostId;
    public ElementId GetShapeId() => shapeId;
    public RebarShapeDrivenAccessor GetShapeDrivenAccessor() => new RebarShapeDrivenAccessor(bars);
    public Transform GetBarPositionTransform(int barPositionIndex) => bars.PositionTransform(Check(barPositionIndex));
    public bool DoesBarExistAtPosition(int barPosition) => bars.Exists(Check(barPosition));
    /// <summary>
    /// The three flags and multiplanarOption have no effect in this stub: the result is always the
    /// sharp-cornered chain without hooks. Revit rounds the bends unless suppressBendRadius is set
    /// and adds the hooks unless suppressHooks is set.
    /// </summary>
    public IList<Curve> GetCenterlineCurves(bool adjustForSelfIntersection, bool suppressHooks, bool suppressBendRadius, MultiplanarOption multiplanarOption, int barPositionIndex)
    {
        bars.Refresh();
        return bars.Centerlines(Check(barPositionIndex));
    }
    public IList<Curve> GetCenterlineCurves(bool adjustForSelfIntersection, bool suppressHooks, bool suppressBendRadius) =>
        GetCenterlineCurves(adjustForSelfIntersection, suppressHooks, suppressBendRadius, MultiplanarOption.IncludeOnlyPlanarCurves, 0);
    int Check(int i) => i >= 0 && i < bars.Positions ? i : throw new ArgumentOutOfRangeException(nameof(i), "The bar position index is out of range.");
    internal override bool DependsOn(Element host) => host.Id == hostId;
    internal override IEnumerable<GeometryObject> GetGeometryObjects(Options options) => bars.Geometry();
    internal override void RefreshComputed() => bars?.Refresh();
}

public partial class RebarShapeDrivenAccessor
{
    readonly BarSet bars;
    internal RebarShapeDrivenAccessor(BarSet bars) { this.bars = bars; }
    public XYZ Normal => bars.normal;
    public Line GetDistributionPath() => bars.DistributionPath();
    public void SetLayoutAsSingle() => bars.SetLayout(RebarLayoutRule.Single, 1, null, 0, true, true, true);
    public void SetLayoutAsFixedNumber(int numberOfBarPositions, double arrayLength, bool barsOnNormalSide, bool includeFirstBar, bool includeLastBar) =>
        bars.SetLayout(RebarLayoutRule.FixedNumber, Positive(numberOfBarPositions), null, arrayLength, barsOnNormalSide, includeFirstBar, includeLastBar);
    public void SetLayoutAsMaximumSpacing(double spacing, double arrayLength, bool barsOnNormalSide, bool includeFirstBar, bool includeLastBar) =>
        bars.SetLayout(RebarLayoutRule.MaximumSpacing, null, Positive(spacing), arrayLength, barsOnNormalSide, includeFirstBar, includeLastBar);
    public void SetLayoutAsNumberWithSpacing(int numberOfBarPositions, double spacing, bool barsOnNormalSide, bool includeFirstBar, bool includeLastBar) =>
        bars.SetLayout(RebarLayoutRule.NumberWithSpacing, Positive(numberOfBarPositions), Positive(spacing), 0, barsOnNormalSide, includeFirstBar, includeLastBar);
    public void SetLayoutAsMinimumClearSpacing(double spacing, double arrayLength, bool barsOnNormalSide, bool includeFirstBar, bool includeLastBar) =>
        bars.SetLayout(RebarLayoutRule.MinimumClearSpacing, null, Positive(spacing), arrayLength, barsOnNormalSide, includeFirstBar, includeLastBar);
    static T Positive<T>(T v) where T : IComparable<T> => v.CompareTo(default) > 0 ? v : throw new ArgumentOutOfRangeException(nameof(v), "The value must be positive.");
}

public partial class RebarHostData
{
    static readonly BuiltInCategory[] hosts = { BuiltInCategory.OST_Walls, BuiltInCategory.OST_Floors, BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_StructuralFraming,
        BuiltInCategory.OST_StructuralFoundation, BuiltInCategory.OST_WallFoundation, BuiltInCategory.OST_SlabFoundation, BuiltInCategory.OST_Stairs, BuiltInCategory.OST_Parts };
    readonly Element host;
    RebarHostData(Element host) { this.host = host; }
    public static bool IsValidHost(Element element) => element?.Category != null && !(element is ElementType) && hosts.Contains(element.Category.BuiltInCategory);
    public static RebarHostData GetRebarHostData(Element host) => IsValidHost(host) ? new RebarHostData(host) : null;
    IList<T> Hosted<T>(Func<T, ElementId> hostOf) where T : Element => host.Document.AllElements.OfType<T>().Where(e => hostOf(e) == host.Id).ToList();
    public IList<Rebar> GetRebarsInHost() => Hosted<Rebar>(r => r.GetHostId());
    public IList<AreaReinforcement> GetAreaReinforcementsInHost() => Hosted<AreaReinforcement>(r => r.GetHostId());
    public IList<PathReinforcement> GetPathReinforcementsInHost() => Hosted<PathReinforcement>(r => r.GetHostId());
    public IList<FabricArea> GetFabricAreasInHost() => Hosted<FabricArea>(r => r.HostId);
}
