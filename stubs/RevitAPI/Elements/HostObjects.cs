// Stand-in for the Revit 2022 host API: host objects (walls, floors, ceilings, roofs), their types and compound
// structures, sketches and sketch curves, openings, curtain grids, HostObjectUtils, the document's default types.
// Written for this project; not the host's code.
// Plain stand-in: a wall's solid is its location line thickened by its width and extruded by its height (no joins,
// no cuts by inserts); a floor's or ceiling's is its sketch extruded down by its thickness; a roof's is its footprint
// extruded up by its thickness (no slopes). Computed parameters (area, volume, length) are refreshed from that
// geometry whenever the element's geometry or parameters are read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public partial class Element
{
    // Derived state (geometry, computed parameters) is rebuilt here; elements with derived state override it.
    internal virtual void RefreshComputed() { }
    internal void SetComputed(BuiltInParameter bip, double v) => (get_Parameter(bip) ?? AddParameter(bip, StorageType.Double, v, true)).value = v;
}

public enum WallKind { Unknown = -1, Basic = 0, Curtain = 1, Stacked = 2 }
public enum WallLocationLine { WallCenterline = 0, CoreCenterline = 1, FinishFaceExterior = 2, FinishFaceInterior = 3, CoreExterior = 4, CoreInterior = 5 }
public enum ShellLayerType { Exterior = 0, Interior = 1 }
public enum MaterialFunctionAssignment { None = 0, Structure = 1, Substrate = 2, Insulation = 3, Finish1 = 4, Finish2 = 5, Membrane = 100, StructuralDeck = 200 }
public enum ElementTypeGroup { WallType, FloorType, CeilingType, RoofType, CurtainSystemType, TextNoteType, LinearDimensionType, ModelTextType }

public partial class CompoundStructureLayer
{
    public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId) { Width = width; Function = function; MaterialId = materialId; }
    public double Width { get; set; }
    public MaterialFunctionAssignment Function { get; set; }
    public ElementId MaterialId { get; set; }
}

public partial class CompoundStructure
{
    List<CompoundStructureLayer> layers = new List<CompoundStructureLayer>();
    public static CompoundStructure CreateSingleLayerCompoundStructure(MaterialFunctionAssignment function, double width, ElementId materialId) =>
        new CompoundStructure { layers = { new CompoundStructureLayer(width, function, materialId) } };
    internal CompoundStructure Copy() => new CompoundStructure { layers = GetLayers().ToList() };
    public bool IsEmpty => layers.Count == 0;
    public IList<CompoundStructureLayer> GetLayers() => layers.Select(l => new CompoundStructureLayer(l.Width, l.Function, l.MaterialId)).ToList();
    public double GetWidth() => layers.Sum(l => l.Width);
    // Offset from the wall centre line to a location line, positive towards the exterior (layer 0 is the exterior one).
    public double GetOffsetForLocationLine(WallLocationLine line)
    {
        double w = GetWidth(), half = w / 2;
        int first = layers.FindIndex(l => l.Function == MaterialFunctionAssignment.Structure), last = layers.FindLastIndex(l => l.Function == MaterialFunctionAssignment.Structure);
        if (first < 0) { first = 0; last = layers.Count - 1; }
        double coreExt = half - layers.Take(first).Sum(l => l.Width), coreInt = -half + layers.Skip(last + 1).Sum(l => l.Width);
        return line switch
        {
            WallLocationLine.FinishFaceExterior => half,
            WallLocationLine.FinishFaceInterior => -half,
            WallLocationLine.CoreExterior => coreExt,
            WallLocationLine.CoreInterior => coreInt,
            WallLocationLine.CoreCenterline => (coreExt + coreInt) / 2,
            _ => 0,
        };
    }
}

public partial class HostObjAttributes : ElementType
{
    internal CompoundStructure structure;
    public CompoundStructure GetCompoundStructure() => structure;
    public void SetCompoundStructure(CompoundStructure cs) => Change(() => structure, v => structure = v, cs);
    internal double Thickness => structure?.GetWidth() ?? 0;
    public virtual ElementType Duplicate(string name)
    {
        // Unlike the host, which throws ArgumentException when the name is already used by a type
        // of the same kind, this stub makes the copy under any name, duplicates included.
        var copy = (HostObjAttributes)Activator.CreateInstance(GetType(), true);
        Document.AddElement(copy, Category.BuiltInCategory);
        copy.Name = name;
        copy.FamilyName = FamilyName;
        copy.structure = structure?.Copy();
        if (copy is WallType w) w.Kind = ((WallType)this).Kind;
        foreach (var p in parameters.Where(p => copy.get_Parameter(p.Definition) == null)) copy.AddParameter(p.Definition, p.StorageType, p.value, p.IsReadOnly);
        return copy;
    }
}

public partial class WallType : HostObjAttributes
{
    public WallKind Kind { get; internal set; } = WallKind.Basic;
    public double Width => Thickness;
}
public partial class FloorType : HostObjAttributes { }
public partial class CeilingType : HostObjAttributes { }
public partial class RoofType : HostObjAttributes { }

public partial class Document
{
    // The project template's types: created the first time a default type is asked for.
    public ElementId GetDefaultElementTypeId(ElementTypeGroup group) => DefaultType(group)?.Id ?? ElementId.InvalidElementId;
    internal ElementType DefaultType(ElementTypeGroup group)
    {
        switch (group)
        {
            case ElementTypeGroup.WallType: return FirstOrNew(t => t is WallType w && w.Kind == WallKind.Basic, () => new WallType(), BuiltInCategory.OST_Walls, "Basic Wall", "Generic - 200mm", 200);
            case ElementTypeGroup.FloorType: return FirstOrNew(t => t is FloorType, () => new FloorType(), BuiltInCategory.OST_Floors, "Floor", "Generic 300mm", 300);
            case ElementTypeGroup.CeilingType: return FirstOrNew(t => t is CeilingType, () => new CeilingType(), BuiltInCategory.OST_Ceilings, "Compound Ceiling", "Generic", 50);
            case ElementTypeGroup.RoofType: return FirstOrNew(t => t is RoofType, () => new RoofType(), BuiltInCategory.OST_Roofs, "Basic Roof", "Generic - 400mm", 400);
            case ElementTypeGroup.CurtainSystemType:
                return FirstOrNew(t => t is WallType w && w.Kind == WallKind.Curtain, () => new WallType { Kind = WallKind.Curtain }, BuiltInCategory.OST_Walls, "Curtain Wall", "Curtain Wall 1", 0);
            case ElementTypeGroup.TextNoteType: return FirstOrNew(t => t is TextNoteType, () => new TextNoteType(), BuiltInCategory.OST_TextNotes, "Text", "2.5mm Arial", 0);
            case ElementTypeGroup.LinearDimensionType: return FirstOrNew(t => t is DimensionType, () => new DimensionType(), BuiltInCategory.OST_Dimensions, "Linear Dimension Style", "Linear - 2.5mm Arial", 0);
        }
        return null;
    }
    ElementType FirstOrNew(Func<Element, bool> match, Func<ElementType> make, BuiltInCategory bic, string family, string name, double mm)
    {
        var found = AllElements.FirstOrDefault(match);
        if (found != null) return (ElementType)found;
        var t = AddElement(make(), bic);
        t.Name = name;
        t.FamilyName = family;
        if (t is HostObjAttributes h && mm > 0) h.structure = CompoundStructure.CreateSingleLayerCompoundStructure(MaterialFunctionAssignment.Structure, mm / 304.8, ElementId.InvalidElementId);
        if (t is TextNoteType || t is DimensionType) AnnotationTypes.AddTextParameters(t);
        return t;
    }
}

public partial class HostObject : Element
{
    // Inserts: family instances and openings hosted by this element.
    public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
        Document.AllElements.Where(e => (e is FamilyInstance fi && fi.Host == this) || (addRectOpenings && e is Opening o && o.Host == this)).Select(e => e.Id).ToList();
    internal Solid solid;
    internal virtual Solid BuildSolid() => null;
    internal override void RefreshComputed()
    {
        solid = BuildSolid();
        geometry.Clear();
        if (solid != null) geometry.Add(solid);
        if (solid == null) return;
        SetComputed(BuiltInParameter.HOST_VOLUME_COMPUTED, solid.Volume);
        SetComputed(BuiltInParameter.HOST_AREA_COMPUTED, ComputedArea());
    }
    internal virtual double ComputedArea() => solid.Faces.Cast<Face>().Where(f => f is PlanarFace p && p.FaceNormal.Z > 0.5).Sum(f => f.Area);
    internal override IEnumerable<GeometryObject> GetGeometryObjects(Options options) { RefreshComputed(); return geometry; }
    internal double LevelElevation => (Document.GetElement(LevelId) as Level)?.Elevation ?? 0;
    internal HostObjAttributes HostType => Document.GetElement(GetTypeId()) as HostObjAttributes;
    // Registers a new host element of the given type at a level.
    internal static T Make<T>(Document doc, T e, BuiltInCategory bic, ElementId typeId, ElementId levelId) where T : HostObject
    {
        doc.AddElement(e, bic);
        e.SetTypeId(typeId);
        e.LevelId = levelId;
        e.Name = doc.GetElement(typeId)?.Name ?? "";
        e.AddParameter(BuiltInParameter.ELEM_TYPE_PARAM, StorageType.ElementId, typeId);
        e.AddParameter(BuiltInParameter.HOST_AREA_COMPUTED, StorageType.Double, 0.0, true);
        e.AddParameter(BuiltInParameter.HOST_VOLUME_COMPUTED, StorageType.Double, 0.0, true);
        return e;
    }
}

public partial class Wall : HostObject
{
    public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural) =>
        Create(document, curve, document.GetDefaultElementTypeId(ElementTypeGroup.WallType), levelId, 10, 0, false, structural);
    public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
    {
        if (!(document.GetElement(wallTypeId) is WallType)) throw new ArgumentException("wallTypeId is not a wall type.");
        if (!(document.GetElement(levelId) is Level)) throw new ArgumentException("levelId is not a level.");
        var w = Make(document, new Wall { flipped = flip }, BuiltInCategory.OST_Walls, wallTypeId, levelId);
        w.Place(new LocationCurve(curve));
        w.AddParameter(BuiltInParameter.WALL_BASE_CONSTRAINT, StorageType.ElementId, levelId);
        w.AddParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, StorageType.Double, height);
        w.AddParameter(BuiltInParameter.WALL_BASE_OFFSET, StorageType.Double, offset);
        w.AddParameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT, StorageType.Integer, structural ? 1 : 0);
        w.AddParameter(BuiltInParameter.WALL_IS_STACK_EMBEDDED, StorageType.ElementId, null, true);
        w.AddParameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM, StorageType.Double, 0.0, true);
        w.AddParameter(BuiltInParameter.CURVE_ELEM_LENGTH, StorageType.Double, curve.Length, true);
        if (w.WallType.Kind == WallKind.Curtain) { w.CurtainGrid = new CurtainGrid { wall = w }; w.CurtainGrid.Layout(); }
        w.RefreshComputed();
        return w;
    }
    bool flipped;
    public WallType WallType { get => (WallType)Document.GetElement(GetTypeId()); set => ChangeTypeId(value.Id); }
    public double Width => WallType.Width;
    public bool Flipped => flipped;
    public CurtainGrid CurtainGrid { get; internal set; }
    /// <summary>
    /// A wall here never has a sketch, so this is always InvalidElementId; in the host, a wall
    /// whose profile has been edited reports the id of that sketch.
    /// </summary>
    public ElementId SketchId => ElementId.InvalidElementId;
    internal Curve BaseLine => ((LocationCurve)Location).Curve;
    internal double Height => get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
    internal double BaseZ => LevelElevation + get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
    // Normal of the exterior face at the middle of the location line: to the left of the line's direction, so walls
    // drawn clockwise face outwards.
    public XYZ Orientation
    {
        get
        {
            var d = BaseLine.ComputeDerivatives(0.5, true).BasisX.Normalize();
            var n = new XYZ(-d.Y, d.X, 0).Normalize();
            return flipped ? n.Negate() : n;
        }
    }
    public override ElementId ChangeTypeId(ElementId id) { var r = base.ChangeTypeId(id); get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).value = id; return r; }
    internal override Solid BuildSolid()
    {
        if (Width <= 0) return null;
        var c = BaseLine;
        var lift = Transform.CreateTranslation(new XYZ(0, 0, BaseZ - c.GetEndPoint(0).Z));
        var loop = CurveLoop.CreateViaThicken(c.CreateTransformed(lift), Width, XYZ.BasisZ);
        return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, Height);
    }
    internal override void RefreshComputed()
    {
        SetComputed(BuiltInParameter.WALL_ATTR_WIDTH_PARAM, Width);
        SetComputed(BuiltInParameter.CURVE_ELEM_LENGTH, BaseLine.Length);
        base.RefreshComputed();
    }
    // Area of one side: length by height.
    internal override double ComputedArea() => BaseLine.Length * Height;
}

// Host elements drawn by a sketch (floors, ceilings, footprint roofs): the sketch and its model curves depend on them.
public partial class HostObject
{
    internal Sketch sketch;
    internal void MakeSketch(IList<CurveLoop> loops, double z)
    {
        var doc = Document;
        sketch = doc.AddElement(new Sketch { Owner = this }, BuiltInCategory.OST_SketchLines);
        sketch.Name = "Sketch";
        var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, z));
        var sp = SketchPlane.Create(doc, plane);
        foreach (var loop in loops)
        {
            var arr = new CurveArray();
            foreach (var c in loop)
            {
                var flat = c.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, z - c.GetEndPoint(0).Z)));
                arr.Append(flat);
                var mc = CurveElement.Make(doc, flat, sp, flat is Line ? new ModelLine() : new ModelCurve());
                mc.OwnerSketch = sketch;
            }
            sketch.Profile.Append(arr);
        }
        sp.OwnerSketch = sketch;
    }
    internal IList<CurveLoop> SketchLoops(double dz) => sketch.Profile.Cast<CurveArray>()
        .Select(a => CurveLoop.Create(a.Cast<Curve>().Select(c => c.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, dz)))).ToList())).ToList();
    internal Solid Extrude(double offset, double depth, bool down)
    {
        if (sketch == null || depth <= 0) return null;
        var z0 = sketch.Profile.get_Item(0).get_Item(0).GetEndPoint(0).Z;
        return GeometryCreationUtilities.CreateExtrusionGeometry(SketchLoops(LevelElevation + offset - z0), down ? -XYZ.BasisZ : XYZ.BasisZ, depth);
    }
    internal void AddPerimeter() => SetComputed(BuiltInParameter.HOST_PERIMETER_COMPUTED, sketch.Profile.Cast<CurveArray>().SelectMany(a => a.Cast<Curve>()).Sum(c => c.Length));
}

public partial class Floor : HostObject
{
    public static Floor Create(Document document, IList<CurveLoop> profile, ElementId floorTypeId, ElementId levelId)
    {
        if (!(document.GetElement(floorTypeId) is FloorType)) throw new ArgumentException("floorTypeId is not a floor type.");
        var f = Make(document, new Floor(), BuiltInCategory.OST_Floors, floorTypeId, levelId);
        f.AddParameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, StorageType.Double, 0.0);
        f.AddParameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM, StorageType.Double, 0.0, true);
        f.AddParameter(BuiltInParameter.HOST_PERIMETER_COMPUTED, StorageType.Double, 0.0, true);
        f.MakeSketch(profile, f.LevelElevation);
        f.RefreshComputed();
        return f;
    }
    public FloorType FloorType { get => (FloorType)Document.GetElement(GetTypeId()); set => ChangeTypeId(value.Id); }
    public ElementId SketchId => sketch?.Id ?? ElementId.InvalidElementId;
    public SlabShapeEditor SlabShapeEditor => new SlabShapeEditor();
    internal override Solid BuildSolid() => Extrude(get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble(), HostType?.Thickness ?? 0, true);
    internal override void RefreshComputed()
    {
        SetComputed(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM, HostType?.Thickness ?? 0);
        AddPerimeter();
        base.RefreshComputed();
    }
}

public partial class Ceiling : HostObject
{
    public static Ceiling Create(Document document, IList<CurveLoop> profile, ElementId ceilingTypeId, ElementId levelId)
    {
        // Unlike Floor.Create above and unlike the host, this stub does not check that
        // ceilingTypeId is a ceiling type before creating the element.
        var c = Make(document, new Ceiling(), BuiltInCategory.OST_Ceilings, ceilingTypeId, levelId);
        c.AddParameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM, StorageType.Double, 8.0);
        c.AddParameter(BuiltInParameter.HOST_PERIMETER_COMPUTED, StorageType.Double, 0.0, true);
        c.MakeSketch(profile, c.LevelElevation);
        c.RefreshComputed();
        return c;
    }
    public ElementId SketchId => sketch?.Id ?? ElementId.InvalidElementId;
    internal override Solid BuildSolid() => Extrude(get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM).AsDouble(), HostType?.Thickness ?? 0, false);
    internal override void RefreshComputed() { AddPerimeter(); base.RefreshComputed(); }
}

public partial class RoofBase : HostObject
{
    public RoofType RoofType { get => (RoofType)Document.GetElement(GetTypeId()); set => ChangeTypeId(value.Id); }
    internal override Solid BuildSolid() => Extrude(0, HostType?.Thickness ?? 0, false);
}

public partial class FootPrintRoof : RoofBase { }
public partial class ExtrusionRoof : RoofBase { public CurtainGridSet CurtainGrids => new CurtainGridSet(); }

public partial class SlabShapeEditor
{
    /// <summary>
    /// Shape editing is always reported as disabled and the vertex array is always empty, whatever
    /// the floor; in the host, these reflect the points and edits added to the slab.
    /// </summary>
    public bool IsEnabled => false;
    public SlabShapeVertexArray SlabShapeVertices => new SlabShapeVertexArray();
}
public partial class SlabShapeVertex { }
public partial class SlabShapeVertexArray : IEnumerable<SlabShapeVertex>
{
    readonly List<SlabShapeVertex> items = new List<SlabShapeVertex>();
    public int Size => items.Count;
    public IEnumerator<SlabShapeVertex> GetEnumerator() => items.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

public partial class Sketch : Element
{
    internal HostObject Owner;
    public CurveArrArray Profile { get; } = new CurveArrArray();
    public IList<ElementId> GetAllElements() => Document.AllElements.Where(e => e is CurveElement c && c.OwnerSketch == this).Select(e => e.Id).ToList();
    internal override bool DependsOn(Element host) => host == Owner;
}

public partial class SketchPlane : Element
{
    internal Sketch OwnerSketch;
    Plane plane;
    public static SketchPlane Create(Document doc, Plane plane)
    {
        var sp = doc.AddElement(new SketchPlane { plane = plane });
        sp.Name = "Sketch Plane";
        return sp;
    }
    public Plane GetPlane() => plane;
    internal override bool DependsOn(Element host) => OwnerSketch != null && host == OwnerSketch;
}

public partial class CurveElement : Element
{
    internal Sketch OwnerSketch;
    Curve curve;
    public Curve GeometryCurve => curve;
    public SketchPlane SketchPlane { get; internal set; }
    internal static T Make<T>(Document doc, Curve c, SketchPlane sp, T e, BuiltInCategory bic = BuiltInCategory.OST_Lines) where T : CurveElement
    {
        doc.AddElement(e, bic);
        e.curve = c;
        e.SketchPlane = sp;
        e.Place(new LocationCurve(c));
        e.AddParameter(BuiltInParameter.CURVE_ELEM_LENGTH, StorageType.Double, c.Length, true);
        e.AddParameter(BuiltInParameter.PHASE_CREATED, StorageType.ElementId, ElementId.InvalidElementId);
        e.geometry.Add(c);
        return e;
    }
    // each read gives new geometry objects, as the host's does
    internal override void RefreshComputed() { curve = ((LocationCurve)Location).Curve; geometry.Clear(); geometry.Add(curve.Clone()); SetComputed(BuiltInParameter.CURVE_ELEM_LENGTH, curve.Length); }
    internal override IEnumerable<GeometryObject> GetGeometryObjects(Options options) { RefreshComputed(); return geometry; }
    internal override bool DependsOn(Element host) => OwnerSketch != null && (host == OwnerSketch || host == OwnerSketch.Owner);
}
public partial class ModelCurve : CurveElement { }
public partial class ModelLine : ModelCurve { }
public partial class DetailCurve : CurveElement { }
public partial class DetailLine : DetailCurve { }
public partial class ModelCurveArray : IEnumerable<ModelCurve>
{
    readonly List<ModelCurve> items = new List<ModelCurve>();
    public int Size => items.Count;
    public void Append(ModelCurve c) => items.Add(c);
    public IEnumerator<ModelCurve> GetEnumerator() => items.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

public static partial class HostObjectUtils
{
    // Face references of the host's solid, picked by the direction of their normals.
    static IList<Reference> Faces(HostObject host, Func<PlanarFace, bool> pick) =>
        host.get_Geometry(new Options { ComputeReferences = true })?.OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>()).OfType<PlanarFace>()
            .Where(pick).Select(f => f.Reference).ToList() ?? new List<Reference>();
    public static IList<Reference> GetTopFaces(HostObject host) => Faces(host, f => f.FaceNormal.Z > 1e-6);
    public static IList<Reference> GetBottomFaces(HostObject host) => Faces(host, f => f.FaceNormal.Z < -1e-6);
    public static IList<Reference> GetSideFaces(HostObject host, ShellLayerType side)
    {
        if (!(host is Wall w)) throw new ArgumentException("The host is not a wall.");
        var o = w.Orientation;
        return Faces(host, f => Math.Abs(f.FaceNormal.Z) < 1e-6 && (side == ShellLayerType.Exterior ? f.FaceNormal.DotProduct(o) > 0.5 : f.FaceNormal.DotProduct(o) < -0.5));
    }
}

public partial class Opening : Element
{
    public Element Host { get; internal set; }
    public bool IsRectBoundary { get; internal set; }
    public IList<XYZ> BoundaryRect { get; internal set; }
    public CurveArray BoundaryCurves { get; internal set; }
    internal override bool DependsOn(Element host) => host == Host;
    // The box of its boundary: the rectangle's two corners or the profile's curves.
    public override BoundingBoxXYZ get_BoundingBox(View view) => BoxOf(BoundaryRect ?? BoundaryCurves.Cast<Curve>().SelectMany(c => c.Tessellate()).ToList());
}

// A curtain wall's grid: U lines at heights above the wall's base, V lines at distances along its (straight) line;
// one panel fills each cell and is rebuilt when a line is added.
public partial class CurtainGrid
{
    internal Wall wall;
    List<double> us = new List<double>(), vs = new List<double>();
    internal List<ElementId> panels = new List<ElementId>(), mullions = new List<ElementId>();
    /// <summary>
    /// oneSegmentOnly is ignored: every line spans the whole grid, whereas the host adds only one
    /// segment when it is true; mullions are never created, so GetMullionIds stays empty.
    /// </summary>
    public CurtainGridLine AddGridLine(bool isUGridLine, XYZ position, bool oneSegmentOnly)
    {
        var c = wall.BaseLine;
        double t = isUGridLine ? position.Z - wall.BaseZ : (position - c.GetEndPoint(0)).DotProduct((c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize());
        if (t <= 1e-6 || t >= (isUGridLine ? wall.Height : c.Length) - 1e-6) throw new ArgumentException("The position is not inside the curtain grid.");
        var doc = wall.Document;
        var old = (us, vs);
        doc.Undo(() => (us, vs) = old);
        (us, vs) = isUGridLine ? (us.Append(t).OrderBy(x => x).ToList(), vs) : (us, vs.Append(t).OrderBy(x => x).ToList());
        var line = doc.AddElement(new CurtainGridLine { IsUGridLine = isUGridLine, grid = this }, BuiltInCategory.OST_CurtainGrids);
        Layout();
        return line;
    }
    internal void Layout()
    {
        var doc = wall.Document;
        doc.Delete(panels);
        var old = panels;
        doc.Undo(() => panels = old);
        int n = (us.Count + 1) * (vs.Count + 1);
        panels = Enumerable.Range(0, n).Select(i => { var p = doc.AddElement(new Panel { Host = wall }, BuiltInCategory.OST_CurtainWallPanels); p.Name = "System Panel"; p.LevelId = wall.LevelId; return p.Id; }).ToList();
    }
    public ICollection<ElementId> GetPanelIds() => panels.ToList();
    /// <summary>
    /// Both unlocked lists are always empty here, unlike the host, which lists the panels and
    /// mullions of the grid that are not locked.
    /// </summary>
    public ICollection<ElementId> GetUnlockedPanelIds() => new List<ElementId>();
    public ICollection<ElementId> GetMullionIds() => mullions.ToList();
    public ICollection<ElementId> GetUnlockedMullionIds() => new List<ElementId>();
}
public partial class CurtainGridLine : Element
{
    internal CurtainGrid grid;
    public bool IsUGridLine { get; internal set; }
    internal override bool DependsOn(Element host) => host == grid.wall;
}
public partial class CurtainGridSet : IEnumerable<CurtainGrid>
{
    readonly List<CurtainGrid> items = new List<CurtainGrid>();
    public int Size => items.Count;
    public IEnumerator<CurtainGrid> GetEnumerator() => items.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
public partial class CurtainSystem : HostObject { public CurtainGridSet CurtainGrids => new CurtainGridSet(); }
public partial class Panel : FamilyInstance { public ElementType PanelType => Document.GetElement(GetTypeId()) as ElementType; }
public partial class PanelType : FamilySymbol { }
public partial class Mullion : FamilyInstance { }
public partial class WallFoundation : HostObject { public ElementId WallId { get; internal set; } = ElementId.InvalidElementId; }

public partial class LocationCurve
{
    // Walls whose location lines end where this one's end lies (the wall itself excluded).
    public ElementArray get_ElementsAtJoin(int end)
    {
        var p = Curve.GetEndPoint(end);
        var arr = new ElementArray();
        // A wall is listed when one of its end points lies at this end, whether or not the two
        // walls are joined; the host lists the elements actually joined at that end.
        foreach (var w in Owner.Document.AllElements.OfType<Wall>().Where(w => w != Owner && w.Location is LocationCurve))
            if (w.BaseLine.GetEndPoint(0).IsAlmostEqualTo(p) || w.BaseLine.GetEndPoint(1).IsAlmostEqualTo(p)) arr.Append(w);
        return arr;
    }
}

public partial class ElementArray : IEnumerable<Element>
{
    readonly List<Element> items = new List<Element>();
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public void Append(Element e) => items.Add(e);
    public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

// Element kinds src only tells apart by type.
public partial class HostedSweep : HostObject { }
public partial class SlabEdge : HostedSweep { }
public partial class PropertyLine : Element { }
