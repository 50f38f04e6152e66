// Stand-in for the Revit 2022 host API: views (plans, 3D, sections, drafting, sheets and what is placed on them),
// view family types and each view's graphics state (filters with their overrides, hidden categories and elements).
// Written for this project; not the host's code. Plain stand-in: a view shows the model elements not hidden in it
// plus the elements it owns; there is no crop or depth clipping and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

/// <summary>
/// Each view keeps its graphics state in private fields: applied filters with their overrides and
/// flags, hidden categories and elements, per-element overrides, scale, detail level, display style
/// and template. Setters replace those fields through Change, passing a new value or an edited
/// copy. Hides combines that state, and ElementsInView uses it to choose which document elements a
/// view shows. 3D views also keep only elements whose bounding box meets an active section box,
/// while drafting views and sheets show only the elements they own. Views are made through Make,
/// which adds the view to the document and gives every type except schedules, sheets and drafting
/// views a phase parameter set to the phase with the highest sequence number. The Create methods
/// then give the view a name made unique within its view type, sheets take the first free number
/// from A101 upward, and viewports and schedule instances belong to the sheet that owns them.
/// </summary>
public enum ViewType
{
    Undefined = 0, FloorPlan = 1, CeilingPlan = 2, Elevation = 3, ThreeD = 4, Schedule = 5, DrawingSheet = 6, ProjectBrowser = 7,
    Report = 8, DraftingView = 10, Legend = 11, SystemBrowser = 12, EngineeringPlan = 115, AreaPlan = 116, Section = 117, Detail = 118, Internal = 214,
}

public enum DisplayStyle { Undefined = 0, Wireframe = 1, HLR = 2, Shading = 3, ShadingWithEdges = 4, Rendering = 5, Realistic = 6, FlatColors = 7, RealisticWithEdges = 8 }

public enum ViewFamily { Invalid = 0, ThreeDimensional, Walkthrough, ImageView, Drafting, Legend, StructuralPlan, FloorPlan, CeilingPlan, AreaPlan, Elevation, Section, Detail, Schedule, Sheet }

public partial class ViewFamilyType : ElementType
{
    public ViewFamily ViewFamily { get; internal set; }
    public ElementId DefaultTemplateId { get; set; } = ElementId.InvalidElementId;
}

public partial class View : Element
{
    sealed class FilterState { internal OverrideGraphicSettings Overrides = new OverrideGraphicSettings(); internal bool Visible = true, Enabled = true; }
    List<(ElementId Id, FilterState State)> filters = new List<(ElementId, FilterState)>();
    HashSet<ElementId> hiddenCategories = new HashSet<ElementId>(), hiddenElements = new HashSet<ElementId>();
    Dictionary<ElementId, OverrideGraphicSettings> elementOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
    int scale = 100;
    ViewDetailLevel detailLevel = ViewDetailLevel.Coarse;
    ElementId templateId = ElementId.InvalidElementId;
    DisplayStyle displayStyle = DisplayStyle.HLR;

    public ViewType ViewType { get; internal set; }
    /// <summary>
    /// This stub stores any integer, while Revit rejects a scale outside 1 to 24000 with an
    /// exception.
    /// </summary>
    public int Scale { get => scale; set => Change(() => scale, v => scale = v, value); }
    public ViewDetailLevel DetailLevel { get => detailLevel; set => Change(() => detailLevel, v => detailLevel = v, value); }
    public DisplayStyle DisplayStyle { get => displayStyle; set => Change(() => displayStyle, v => displayStyle = v, value); }
    public XYZ ViewDirection { get; internal set; } = XYZ.BasisZ;
    public XYZ RightDirection { get; internal set; } = XYZ.BasisX;
    public XYZ UpDirection { get; internal set; } = XYZ.BasisY;
    public XYZ Origin { get; internal set; } = XYZ.Zero;
    public BoundingBoxXYZ CropBox { get; set; }
    public bool CropBoxActive { get; set; }
    public bool IsTemplate { get; internal set; }
    public ElementId ViewTemplateId { get => templateId; set => Change(() => templateId, v => templateId = v, value); }

    // View names are unique among the views of one view type and may not hold the characters Revit forbids.
    public override string Name
    {
        get => base.Name;
        set
        {
            if (string.IsNullOrEmpty(value) || value.IndexOfAny("{}[]|;<>?`~:\\".ToCharArray()) >= 0) throw new ArgumentException("The name contains prohibited characters or is empty.");
            if (Document != null && Document.AllElements.OfType<View>().Any(v => v != this && v.ViewType == ViewType && v.Name == value))
                throw new ArgumentException("The name \"" + value + "\" is already in use.");
            base.Name = value;
        }
    }
    internal void NameUnique(string name)
    {
        var taken = new HashSet<string>(Document.AllElements.OfType<View>().Where(v => v != this && v.ViewType == ViewType).Select(v => v.Name));
        var n = name;
        for (int i = 1; taken.Contains(n); i++) n = name + "(" + i + ")";
        Name = n;
    }
    internal static T Make<T>(Document doc, T view, ViewType type, BuiltInCategory category = BuiltInCategory.OST_Views) where T : View
    {
        view.ViewType = type;
        doc.AddElement(view, category);
        var phase = doc.AllElements.OfType<Phase>().OrderBy(p => p.SequenceNumber).LastOrDefault();
        if (type is not (ViewType.Schedule or ViewType.DrawingSheet or ViewType.DraftingView))
            view.AddParameter(BuiltInParameter.VIEW_PHASE, StorageType.ElementId, phase?.Id ?? ElementId.InvalidElementId);
        return view;
    }

    // Filters applied to the view, in the order they were added.
    public ICollection<ElementId> GetFilters() => filters.Select(f => f.Id).ToList();
    public bool IsFilterApplied(ElementId filterId) => filters.Any(f => f.Id == filterId);
    public void AddFilter(ElementId filterId)
    {
        if (!(Document.GetElement(filterId) is ParameterFilterElement)) throw new ArgumentException("The element is not a filter.");
        if (!IsFilterApplied(filterId)) EditFilters(l => l.Add((filterId, new FilterState())));
    }
    public void RemoveFilter(ElementId filterId)
    {
        if (!IsFilterApplied(filterId)) throw new ArgumentException("The filter is not applied to this view.");
        EditFilters(l => l.RemoveAll(f => f.Id == filterId));
    }
    public OverrideGraphicSettings GetFilterOverrides(ElementId filterId) => new OverrideGraphicSettings(State(filterId).Overrides);
    public void SetFilterOverrides(ElementId filterId, OverrideGraphicSettings settings)
    {
        if (!IsFilterApplied(filterId)) AddFilter(filterId);
        EditState(filterId, s => s.Overrides = new OverrideGraphicSettings(settings));
    }
    public bool GetFilterVisibility(ElementId filterId) => State(filterId).Visible;
    public void SetFilterVisibility(ElementId filterId, bool visible) => EditState(filterId, s => s.Visible = visible);
    public bool GetIsFilterEnabled(ElementId filterId) => State(filterId).Enabled;
    public void SetIsFilterEnabled(ElementId filterId, bool enable) => EditState(filterId, s => s.Enabled = enable);
    FilterState State(ElementId id) => filters.FirstOrDefault(f => f.Id == id).State ?? throw new ArgumentException("The filter is not applied to this view.");
    void EditFilters(Action<List<(ElementId Id, FilterState State)>> edit)
    {
        var copy = filters.Select(f => (Id: f.Id, State: new FilterState { Overrides = f.State.Overrides, Visible = f.State.Visible, Enabled = f.State.Enabled })).ToList();
        edit(copy);
        Change(() => filters, v => filters = v, copy);
    }
    void EditState(ElementId id, Action<FilterState> edit) { State(id); EditFilters(l => edit(l.First(f => f.Id == id).State)); }

    public bool CanCategoryBeHidden(ElementId categoryId) => Category.GetCategory(Document, categoryId) != null;
    public bool GetCategoryHidden(ElementId categoryId) => hiddenCategories.Contains(categoryId);
    public void SetCategoryHidden(ElementId categoryId, bool hide)
    {
        var copy = new HashSet<ElementId>(hiddenCategories);
        if (hide) copy.Add(categoryId); else copy.Remove(categoryId);
        Change(() => hiddenCategories, v => hiddenCategories = v, copy);
    }
    public void HideElements(ICollection<ElementId> ids) => Change(() => hiddenElements, v => hiddenElements = v, new HashSet<ElementId>(hiddenElements.Concat(ids)));
    public void UnhideElements(ICollection<ElementId> ids) => Change(() => hiddenElements, v => hiddenElements = v, new HashSet<ElementId>(hiddenElements.Except(ids)));
    public OverrideGraphicSettings GetElementOverrides(ElementId id) => new OverrideGraphicSettings(elementOverrides.TryGetValue(id, out var o) ? o : new OverrideGraphicSettings());
    public void SetElementOverrides(ElementId id, OverrideGraphicSettings settings) =>
        Change(() => elementOverrides, v => elementOverrides = v, new Dictionary<ElementId, OverrideGraphicSettings>(elementOverrides) { [id] = new OverrideGraphicSettings(settings) });

    internal bool Hides(Element e) =>
        hiddenElements.Contains(e.Id) || e.Category != null && hiddenCategories.Contains(e.Category.Id) ||
        filters.Any(f => !f.State.Visible && f.State.Enabled && Document.GetElement(f.Id) is ParameterFilterElement pf && PassesFilter(pf, e));
    static bool PassesFilter(ParameterFilterElement pf, Element e) =>
        e.Category != null && (pf.GetCategories()?.Contains(e.Category.Id) ?? false) && (pf.GetElementFilter()?.PassesFilter(e) ?? true);

    // What FilteredElementCollector(doc, viewId) sees: the model elements shown in the view and the elements it owns.
    internal virtual IEnumerable<Element> ElementsInView() =>
        Document.AllElements.Where(e => e.OwnerViewId == Id || !(e is ElementType) && !(e is View) && e.OwnerViewId == ElementId.InvalidElementId
            && e.Category?.CategoryType == CategoryType.Model && !Hides(e));
}

public partial class Element
{
    public bool IsHidden(View view) => view.Hides(this);
}

public partial class ViewPlan : View
{
    public Level GenLevel => Document.GetElement(LevelId) as Level;
    public static ViewPlan Create(Document doc, ElementId viewFamilyTypeId, ElementId levelId)
    {
        var vft = doc.GetElement(viewFamilyTypeId) as ViewFamilyType;
        var type = vft?.ViewFamily switch
        {
            ViewFamily.FloorPlan => ViewType.FloorPlan, ViewFamily.CeilingPlan => ViewType.CeilingPlan, ViewFamily.StructuralPlan => ViewType.EngineeringPlan,
            _ => throw new ArgumentException("The view family type is not a plan type."),
        };
        var level = doc.GetElement(levelId) as Level ?? throw new ArgumentException("The level does not exist.");
        var view = Make(doc, new ViewPlan { LevelId = levelId, Origin = new XYZ(0, 0, level.Elevation) }, type);
        view.SetTypeId(viewFamilyTypeId);
        view.NameUnique(level.Name);
        if (type == ViewType.CeilingPlan) { view.ViewDirection = -XYZ.BasisZ; view.RightDirection = XYZ.BasisX; view.UpDirection = -XYZ.BasisY; }
        return view;
    }
}

public partial class View3D : View
{
    BoundingBoxXYZ sectionBox;
    public bool IsPerspective { get; internal set; }
    /// <summary>
    /// Setting true is ignored in this stub, unlike Revit, where it turns the section box on.
    /// </summary>
    public bool IsSectionBoxActive { get => sectionBox != null && sectionBox.Enabled; set { if (!value) SetSectionBox(null); } }
    public BoundingBoxXYZ GetSectionBox() => sectionBox;
    public void SetSectionBox(BoundingBoxXYZ box) => Change(() => sectionBox, v => sectionBox = v, box);
    public static View3D CreateIsometric(Document doc, ElementId viewFamilyTypeId)
    {
        if ((doc.GetElement(viewFamilyTypeId) as ViewFamilyType)?.ViewFamily != ViewFamily.ThreeDimensional) throw new ArgumentException("The view family type is not a 3D type.");
        var view = Make(doc, new View3D
        {
            ViewDirection = new XYZ(1, -1, 1).Normalize(), UpDirection = new XYZ(-1, 1, 2).Normalize(), RightDirection = new XYZ(1, 1, 0).Normalize(),
        }, ViewType.ThreeD);
        view.SetTypeId(viewFamilyTypeId);
        view.NameUnique("3D View 1");
        return view;
    }
    internal override IEnumerable<Element> ElementsInView() =>
        base.ElementsInView().Where(e => !IsSectionBoxActive || e.OwnerViewId == Id || Inside(e.get_BoundingBox(null)));
    bool Inside(BoundingBoxXYZ b)
    {
        if (b == null) return true;
        var inv = sectionBox.Transform.Inverse;
        XYZ lo = inv.OfPoint(b.Min), hi = inv.OfPoint(b.Max);
        return Math.Max(lo.X, hi.X) >= sectionBox.Min.X && Math.Min(lo.X, hi.X) <= sectionBox.Max.X && Math.Max(lo.Y, hi.Y) >= sectionBox.Min.Y
            && Math.Min(lo.Y, hi.Y) <= sectionBox.Max.Y && Math.Max(lo.Z, hi.Z) >= sectionBox.Min.Z && Math.Min(lo.Z, hi.Z) <= sectionBox.Max.Z;
    }
}

public partial class ViewSection : View
{
    // The box's transform gives the view's axes: BasisX right, BasisY up, BasisZ towards the viewer.
    public static ViewSection CreateSection(Document doc, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox)
    {
        if ((doc.GetElement(viewFamilyTypeId) as ViewFamilyType)?.ViewFamily != ViewFamily.Section) throw new ArgumentException("The view family type is not a section type.");
        var t = sectionBox.Transform;
        var view = Make(doc, new ViewSection { RightDirection = t.BasisX, UpDirection = t.BasisY, ViewDirection = t.BasisZ, Origin = t.Origin, CropBox = sectionBox, CropBoxActive = true }, ViewType.Section);
        view.SetTypeId(viewFamilyTypeId);
        view.NameUnique("Section 1");
        return view;
    }
}

public partial class ViewDrafting : View
{
    /// <summary>
    /// This stub does not check that the type is a drafting view type, while Revit's
    /// ViewDrafting.Create throws an ArgumentException for any other type.
    /// </summary>
    public static ViewDrafting Create(Document doc, ElementId viewFamilyTypeId)
    {
        var view = Make(doc, new ViewDrafting(), ViewType.DraftingView);
        view.SetTypeId(viewFamilyTypeId);
        view.NameUnique("Drafting 1");
        return view;
    }
    internal override IEnumerable<Element> ElementsInView() => Document.AllElements.Where(e => e.OwnerViewId == Id);
}

public partial class ViewSheet : View
{
    public string SheetNumber
    {
        get => get_Parameter(BuiltInParameter.SHEET_NUMBER).AsString();
        set
        {
            if (Document.AllElements.OfType<ViewSheet>().Any(s => s != this && s.SheetNumber == value)) throw new ArgumentException("The sheet number is already in use.");
            get_Parameter(BuiltInParameter.SHEET_NUMBER).Set(value);
        }
    }
    public override string Name { get => base.Name; set { base.Name = value; get_Parameter(BuiltInParameter.SHEET_NAME)?.Set(value); } }
    public static ViewSheet Create(Document doc, ElementId titleBlockTypeId)
    {
        var sheet = Make(doc, new ViewSheet(), ViewType.DrawingSheet, BuiltInCategory.OST_Sheets);
        sheet.AddParameter(BuiltInParameter.SHEET_NUMBER, StorageType.String, "");
        sheet.AddParameter(BuiltInParameter.SHEET_NAME, StorageType.String, "");
        int n = 101;
        while (doc.AllElements.OfType<ViewSheet>().Any(s => s.SheetNumber == "A" + n)) n++;
        sheet.SheetNumber = "A" + n;
        sheet.NameUnique("Unnamed");
        if (titleBlockTypeId != ElementId.InvalidElementId && doc.GetElement(titleBlockTypeId) is FamilySymbol tb)
            doc.AddElement(new FamilyInstance { Symbol = tb, OwnerViewId = sheet.Id, Name = tb.Name }, BuiltInCategory.OST_TitleBlocks);
        return sheet;
    }
    public ISet<ElementId> GetAllPlacedViews() => new HashSet<ElementId>(Document.AllElements.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.ViewId));
    public ICollection<ElementId> GetAllViewports() => Document.AllElements.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.Id).ToList();
    internal override IEnumerable<Element> ElementsInView() => Document.AllElements.Where(e => e.OwnerViewId == Id);
}

public partial class Viewport : Element
{
    XYZ center;
    public ElementId SheetId => OwnerViewId;
    public ElementId ViewId { get; internal set; }
    public XYZ GetBoxCenter() => center;
    public void SetBoxCenter(XYZ point) => Change(() => center, v => center = v, point);
    public static bool CanAddViewToSheet(Document doc, ElementId viewSheetId, ElementId viewId) =>
        doc.GetElement(viewSheetId) is ViewSheet && doc.GetElement(viewId) is View v && !(v is ViewSheet) && !(v is ViewSchedule)
        && (v.ViewType == ViewType.Legend || !doc.AllElements.OfType<Viewport>().Any(p => p.ViewId == viewId));
    public static Viewport Create(Document doc, ElementId viewSheetId, ElementId viewId, XYZ point)
    {
        if (!CanAddViewToSheet(doc, viewSheetId, viewId)) throw new ArgumentException("The view cannot be added to the sheet.");
        var vp = doc.AddElement(new Viewport { OwnerViewId = viewSheetId, ViewId = viewId, center = point }, BuiltInCategory.OST_Viewports);
        vp.Name = doc.GetElement(viewId).Name;
        return vp;
    }
    internal override bool DependsOn(Element host) => host.Id == ViewId || host.Id == SheetId;
}

public partial class ScheduleSheetInstance : Element
{
    public ElementId ScheduleId { get; internal set; }
    public XYZ Point { get; set; }
    public bool IsTitleblockRevisionSchedule { get; internal set; }
    public static ScheduleSheetInstance Create(Document doc, ElementId viewSheetId, ElementId scheduleId, XYZ origin)
    {
        if (!(doc.GetElement(viewSheetId) is ViewSheet) || !(doc.GetElement(scheduleId) is ViewSchedule vs)) throw new ArgumentException("A sheet and a schedule are needed.");
        var ssi = doc.AddElement(new ScheduleSheetInstance { OwnerViewId = viewSheetId, ScheduleId = scheduleId, Point = origin }, BuiltInCategory.OST_ScheduleGraphics);
        ssi.Name = vs.Name;
        return ssi;
    }
    internal override bool DependsOn(Element host) => host.Id == ScheduleId || host.Id == OwnerViewId;
}

public partial class Phase : Element
{
    internal int SequenceNumber => get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER).AsInteger();
}

public partial class Document
{
    // The contents of a new project that views need: view family types, fill patterns and phases. The host's
    // project template holds these; the stand-in's document calls this once when it is made.
    internal void AddViewDefaults()
    {
        foreach (var (family, name) in new[] { (ViewFamily.FloorPlan, "Floor Plan"), (ViewFamily.CeilingPlan, "Ceiling Plan"), (ViewFamily.StructuralPlan, "Structural Plan"),
            (ViewFamily.ThreeDimensional, "3D View"), (ViewFamily.Section, "Building Section"), (ViewFamily.Elevation, "Elevation"), (ViewFamily.Drafting, "Drafting View"),
            (ViewFamily.Schedule, "Schedule"), (ViewFamily.Legend, "Legend") })
        {
            var t = AddElement(new ViewFamilyType { ViewFamily = family, FamilyName = family.ToString() });
            t.Name = name;
        }
        FillPatternElement.Create(this, new FillPattern("<Solid fill>", FillPatternTarget.Drafting, FillPatternHostOrientation.ToView));
        FillPatternElement.Create(this, new FillPattern("Diagonal up", FillPatternTarget.Drafting, FillPatternHostOrientation.ToView, Math.PI / 4, 3.0 / 304.8));
        FillPatternElement.Create(this, new FillPattern("Crosshatch", FillPatternTarget.Drafting, FillPatternHostOrientation.ToView, 0, 3.0 / 304.8, 3.0 / 304.8));
        int seq = 1;
        foreach (var name in new[] { "Existing", "New Construction" })
        {
            var p = AddElement(new Phase(), BuiltInCategory.OST_Phases);
            p.Name = name;
            p.AddParameter(BuiltInParameter.PHASE_NAME, StorageType.String, name);
            p.AddParameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER, StorageType.Integer, seq++, true);
        }
    }
}
