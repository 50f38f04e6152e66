// Stand-in for the Revit 2022 host API: dimensions and their segments and types, text notes and their types, grids,
// reference planes, revisions and revision clouds. Written for this project; not the host's code.
// Plain stand-in: a dimension measures the distances between its references' points projected on its line (a face
// by its origin, a curve or edge by its start, an element by its location); text positions start at the segment's
// origin; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB;

public partial class DimensionType : ElementType { }
public partial class TextNoteType : ElementType { }

static class AnnotationTypes
{
    internal static void AddTextParameters(ElementType t)
    {
        t.AddParameter(BuiltInParameter.TEXT_FONT, StorageType.String, "Arial");
        t.AddParameter(BuiltInParameter.TEXT_SIZE, StorageType.Double, 2.5 / 304.8);
        foreach (var b in new[] { BuiltInParameter.TEXT_STYLE_BOLD, BuiltInParameter.TEXT_STYLE_ITALIC, BuiltInParameter.TEXT_STYLE_UNDERLINE })
            t.AddParameter(b, StorageType.Integer, 0);
    }
}

public partial class TextNote : Element
{
    string text;
    public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, ElementId typeId)
    {
        var t = document.AddElement(new TextNote { text = text }, BuiltInCategory.OST_TextNotes);
        t.OwnerViewId = viewId;
        t.SetTypeId(typeId);
        t.Coord = position;
        return t;
    }
    public string Text { get => text; set => Change(() => text, v => text = v, value); }
    public XYZ Coord { get; private set; }
    public TextNoteType TextNoteType => Document.GetElement(GetTypeId()) as TextNoteType;
}

// The text settings of one measured span: a whole single dimension or one segment of a chain.
public partial class DimensionSegment
{
    internal Element owner;
    string prefix = "", suffix = "", above = "", below = "", valueOverride = "";
    XYZ textPosition, leaderEnd;
    internal DimensionSegment(Element owner, double value, XYZ origin) { this.owner = owner; Value = value; Origin = origin; textPosition = leaderEnd = origin; }
    public double? Value { get; }
    // The value in the document's length units, rounded to their accuracy.
    public string ValueString
    {
        get
        {
            var units = owner.Document.GetUnits();
            var format = units.GetFormatOptions(SpecTypeId.Length);
            // Prints a bare decimal in the length unit, with no symbol. Imperial accuracy 1/256
            // gives decimals = Round(2.41) = 2, so 10 feet reads "10.00", whereas Revit shows the
            // unit symbol and, for its imperial default, feet and inches.
            int decimals = format.Accuracy >= 1 ? 0 : (int)Math.Round(-Math.Log10(format.Accuracy));
            var text = Math.Round(UnitUtils.ConvertFromInternalUnits(Value ?? 0, format.GetUnitTypeId()), decimals).ToString("F" + decimals, CultureInfo.InvariantCulture);
            return units.DecimalSymbol == DecimalSymbol.Comma ? text.Replace('.', ',') : text;
        }
    }
    public XYZ Origin { get; }
    public string Prefix { get => prefix; set => owner.Change(() => prefix, v => prefix = v, value ?? ""); }
    public string Suffix { get => suffix; set => owner.Change(() => suffix, v => suffix = v, value ?? ""); }
    public string Above { get => above; set => owner.Change(() => above, v => above = v, value ?? ""); }
    public string Below { get => below; set => owner.Change(() => below, v => below = v, value ?? ""); }
    public string ValueOverride { get => valueOverride; set => owner.Change(() => valueOverride, v => valueOverride = v, value ?? ""); }
    public XYZ TextPosition { get => textPosition; set => owner.Change(() => textPosition, v => textPosition = v, value); }
    public XYZ LeaderEndPosition { get => leaderEnd; set => owner.Change(() => leaderEnd, v => leaderEnd = v, value); }
    public void ResetTextPosition() => TextPosition = Origin;
}

public partial class DimensionSegmentArray : IEnumerable
{
    readonly List<DimensionSegment> items;
    internal DimensionSegmentArray(List<DimensionSegment> s) { items = s; }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public DimensionSegment this[int index] => items[index];
    public IEnumerator GetEnumerator() => items.GetEnumerator();
}

public partial class Dimension : Element
{
    Line line;
    ReferenceArray references;
    DimensionSegment whole;
    List<DimensionSegment> segments;
    internal static Dimension Make(Document doc, View view, Line line, ReferenceArray refs, DimensionType type)
    {
        if (refs.Size < 2) throw new ArgumentException("A dimension needs at least two references.");
        var dir = line.Direction;
        var o = line.GetEndPoint(0);
        var at = refs.Cast<Reference>().Select(r => (r, t: (PointOf(doc, r) - o).DotProduct(dir))).OrderBy(x => x.t).ToList();
        var d = doc.AddElement(new Dimension { line = line, references = new ReferenceArray() }, BuiltInCategory.OST_Dimensions);
        foreach (var x in at) d.references.Append(x.r);
        // A null view is accepted here and leaves the dimension with no owner view, whereas Revit
        // throws for a null view.
        d.OwnerViewId = view?.Id ?? ElementId.InvalidElementId;
        d.SetTypeId((type ?? doc.DefaultType(ElementTypeGroup.LinearDimensionType)).Id);
        XYZ P(double t) => o + dir * t;
        d.segments = Enumerable.Range(0, at.Count - 1).Select(i => new DimensionSegment(d, at[i + 1].t - at[i].t, P((at[i].t + at[i + 1].t) / 2))).ToList();
        d.whole = new DimensionSegment(d, at.Last().t - at[0].t, P((at[0].t + at.Last().t) / 2));
        return d;
    }
    static XYZ PointOf(Document doc, Reference r)
    {
        if (r.GlobalPoint != null) return r.GlobalPoint;
        var e = doc.GetElement(r.ElementId);
        switch (e?.GetGeometryObjectFromReference(r))
        {
            case PlanarFace pf: return pf.Origin;
            case Face f: return f.GetEdgesAsCurveLoops()[0].First().GetEndPoint(0);
            case Curve c: return c.GetEndPoint(0);
            case Edge ed: return ed.AsCurve().GetEndPoint(0);
        }
        switch (e)
        {
            case Grid g: return g.Curve.GetEndPoint(0);
            case ReferencePlane p: return p.BubbleEnd;
            case Level l: return new XYZ(0, 0, l.Elevation);
        }
        return e?.Location is LocationPoint lp ? lp.Point : e?.Location is LocationCurve lc ? lc.Curve.GetEndPoint(0)
            : throw new ArgumentException("The reference does not give a point to measure.");
    }
    public View View => Document.GetElement(OwnerViewId) as View;
    public DimensionType DimensionType { get => Document.GetElement(GetTypeId()) as DimensionType; set => ChangeTypeId(value.Id); }
    public ReferenceArray References => references;
    public Curve Curve => Line.CreateUnbound(line.GetEndPoint(0), line.Direction);
    public int NumberOfSegments => segments.Count > 1 ? segments.Count : 0;
    public DimensionSegmentArray Segments => new DimensionSegmentArray(NumberOfSegments == 0 ? new List<DimensionSegment>() : segments);
    public double? Value => NumberOfSegments == 0 ? whole.Value : null;
    public string ValueString => NumberOfSegments == 0 ? whole.ValueString : null;
    public XYZ Origin => whole.Origin;
    public string Prefix { get => whole.Prefix; set => whole.Prefix = value; }
    public string Suffix { get => whole.Suffix; set => whole.Suffix = value; }
    public string Above { get => whole.Above; set => whole.Above = value; }
    public string Below { get => whole.Below; set => whole.Below = value; }
    public string ValueOverride { get => whole.ValueOverride; set => whole.ValueOverride = value; }
    public XYZ TextPosition { get => whole.TextPosition; set => whole.TextPosition = value; }
    public XYZ LeaderEndPosition { get => whole.LeaderEndPosition; set => whole.LeaderEndPosition = value; }
    public void ResetTextPosition() => whole.ResetTextPosition();
}

public partial class Grid : Element
{
    Curve curve;
    public static Grid Create(Document document, Line line) => Make(document, line);
    public static Grid Create(Document document, Arc arc) => Make(document, arc);
    static Grid Make(Document doc, Curve c)
    {
        var g = doc.AddElement(new Grid { curve = c }, BuiltInCategory.OST_Grids);
        // Names the grid after the count of grids, so the first is "1", and a name can repeat
        // after a grid is deleted; Revit keeps grid names unique.
        g.Name = (doc.AllElements.OfType<Grid>().Count()).ToString(CultureInfo.InvariantCulture);
        g.geometry.Add(c);
        return g;
    }
    public Curve Curve => curve;
    public bool IsCurved => !(curve is Line);
    // Extents: the curve's box, from the lowest level of the document to the highest (at least 10 feet tall).
    public Outline GetExtents()
    {
        var pts = curve.Tessellate();
        var zs = Document.AllElements.OfType<Level>().Select(l => l.Elevation).Concat(pts.Select(p => p.Z)).ToList();
        double lo = zs.Min(), hi = Math.Max(zs.Max(), lo + 10);
        return new Outline(new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), lo), new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), hi));
    }
}

public partial class ReferencePlane : Element
{
    public XYZ BubbleEnd { get; internal set; }
    public XYZ FreeEnd { get; internal set; }
    public XYZ Normal { get; internal set; }
    public Plane GetPlane() => Plane.CreateByNormalAndOrigin(Normal, BubbleEnd);
}

public partial class Revision : Element
{
    public static Revision Create(Document document)
    {
        var r = document.AddElement(new Revision(), BuiltInCategory.OST_Revisions);
        r.SequenceNumber = document.AllElements.OfType<Revision>().Count();
        r.Name = "Seq. " + r.SequenceNumber;
        return r;
    }
    public int SequenceNumber { get; private set; }
    public string Description { get; set; } = "";
}

public partial class RevisionCloud : Element
{
    public static RevisionCloud Create(Document document, View view, ElementId revisionId, IList<Curve> curves)
    {
        var c = document.AddElement(new RevisionCloud(), BuiltInCategory.OST_RevisionClouds);
        c.OwnerViewId = view.Id;
        c.AddParameter(BuiltInParameter.REVISION_CLOUD_REVISION, StorageType.ElementId, revisionId);
        c.geometry.AddRange(curves);
        return c;
    }
    public ElementId RevisionId => get_Parameter(BuiltInParameter.REVISION_CLOUD_REVISION).AsElementId();
    internal override bool DependsOn(Element host) => host.Id == RevisionId;
}

public partial class SpotDimension : Dimension { }

public partial class IndependentTag : Element
{
    public ElementId TaggedLocalElementId { get; internal set; } = ElementId.InvalidElementId;
    /// <summary>
    /// addLeader, tagMode and tagOrientation are ignored here, so the tag gets no leader or
    /// orientation, whereas Revit applies all three; the tag records only the tagged element's id
    /// and its head point.
    /// </summary>
    public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
    {
        var tagged = document.GetElement(referenceToTag.ElementId);
        var t = document.AddElement(new IndependentTag { TaggedLocalElementId = tagged.Id }, BuiltInCategory.OST_MultiCategoryTags);
        t.OwnerViewId = ownerDBViewId;
        t.TagHeadPosition = pnt;
        return t;
    }
    public XYZ TagHeadPosition { get; set; }
    internal override bool DependsOn(Element host) => host.Id == TaggedLocalElementId;
}
public enum TagMode { TM_ADDBY_CATEGORY = 0, TM_ADDBY_MULTICATEGORY = 1, TM_ADDBY_MATERIAL = 2 }
public enum TagOrientation { Horizontal = 0, Vertical = 1, AnyModelDirection = 2 }
