// Stand-in for the Revit 2022 host API: graphic overrides, fill patterns and their elements. Written for this
// project; not the host's code.
using System;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum FillPatternTarget { Drafting = 0, Model = 1 }
public enum FillPatternHostOrientation { ToView = 0, ToHost = 1, AsText = 2 }

public partial class OverrideGraphicSettings
{
    public OverrideGraphicSettings() { }
    /// <summary>
    /// A null source is ignored here and leaves the default settings, whereas Revit throws
    /// ArgumentNullException.
    /// </summary>
    public OverrideGraphicSettings(OverrideGraphicSettings other) { if (other != null) (this.values) = other.values; }
    (ElementId SurfFgId, Color SurfFgColor, bool SurfFgVisible, ElementId SurfBgId, Color SurfBgColor, ElementId CutFgId, Color CutFgColor, bool CutFgVisible,
        Color ProjLineColor, int ProjLineWeight, Color CutLineColor, int CutLineWeight, int Transparency, bool Halftone, ViewDetailLevel Detail) values =
        (ElementId.InvalidElementId, Color.InvalidColorValue, true, ElementId.InvalidElementId, Color.InvalidColorValue, ElementId.InvalidElementId, Color.InvalidColorValue, true,
         Color.InvalidColorValue, -1, Color.InvalidColorValue, -1, 0, false, ViewDetailLevel.Undefined);

    public ElementId SurfaceForegroundPatternId => values.SurfFgId;
    public Color SurfaceForegroundPatternColor => values.SurfFgColor;
    public bool IsSurfaceForegroundPatternVisible => values.SurfFgVisible;
    public ElementId SurfaceBackgroundPatternId => values.SurfBgId;
    public Color SurfaceBackgroundPatternColor => values.SurfBgColor;
    public ElementId CutForegroundPatternId => values.CutFgId;
    public Color CutForegroundPatternColor => values.CutFgColor;
    public bool IsCutForegroundPatternVisible => values.CutFgVisible;
    public Color ProjectionLineColor => values.ProjLineColor;
    public int ProjectionLineWeight => values.ProjLineWeight;
    public Color CutLineColor => values.CutLineColor;
    public int CutLineWeight => values.CutLineWeight;
    public int Transparency => values.Transparency;
    public bool Halftone => values.Halftone;
    public ViewDetailLevel DetailLevel => values.Detail;

    public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId id) { values.SurfFgId = id; return this; }
    public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color c) { values.SurfFgColor = c; return this; }
    public OverrideGraphicSettings SetSurfaceForegroundPatternVisible(bool v) { values.SurfFgVisible = v; return this; }
    public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId id) { values.SurfBgId = id; return this; }
    public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color c) { values.SurfBgColor = c; return this; }
    public OverrideGraphicSettings SetCutForegroundPatternId(ElementId id) { values.CutFgId = id; return this; }
    public OverrideGraphicSettings SetCutForegroundPatternColor(Color c) { values.CutFgColor = c; return this; }
    public OverrideGraphicSettings SetCutForegroundPatternVisible(bool v) { values.CutFgVisible = v; return this; }
    public OverrideGraphicSettings SetProjectionLineColor(Color c) { values.ProjLineColor = c; return this; }
    /// <summary>
    /// Any weight is stored in this stub, whereas Revit accepts only pen numbers 1 to 16 or -1 and
    /// throws for any other value.
    /// </summary>
    public OverrideGraphicSettings SetProjectionLineWeight(int w) { values.ProjLineWeight = w; return this; }
    public OverrideGraphicSettings SetCutLineColor(Color c) { values.CutLineColor = c; return this; }
    /// <summary>
    /// As with the projection line weight, any value is kept here, unlike Revit, which throws for a
    /// weight outside 1 to 16 other than -1.
    /// </summary>
    public OverrideGraphicSettings SetCutLineWeight(int w) { values.CutLineWeight = w; return this; }
    public OverrideGraphicSettings SetSurfaceTransparency(int t)
    {
        if (t < 0 || t > 100) throw new ArgumentOutOfRangeException(nameof(t), "The transparency must be between 0 and 100.");
        values.Transparency = t; return this;
    }
    public OverrideGraphicSettings SetHalftone(bool h) { values.Halftone = h; return this; }
    public OverrideGraphicSettings SetDetailLevel(ViewDetailLevel d) { values.Detail = d; return this; }
}

public partial class FillPattern
{
    public FillPattern() : this("", FillPatternTarget.Drafting, FillPatternHostOrientation.ToView) { }
    // A solid fill.
    public FillPattern(string name, FillPatternTarget target, FillPatternHostOrientation orientation)
    {
        Name = name; Target = target; HostOrientation = orientation;
    }
    // Parallel lines at an angle, or a crosshatch when a second spacing is given.
    public FillPattern(string name, FillPatternTarget target, FillPatternHostOrientation orientation, double angle, double spacing)
        : this(name, target, orientation) { Angle = angle; Spacings = new[] { spacing }; }
    public FillPattern(string name, FillPatternTarget target, FillPatternHostOrientation orientation, double angle, double spacing1, double spacing2)
        : this(name, target, orientation) { Angle = angle; Spacings = new[] { spacing1, spacing2 }; }

    internal double Angle { get; }
    internal double[] Spacings { get; } = new double[0];
    public string Name { get; set; }
    public FillPatternTarget Target { get; set; }
    public FillPatternHostOrientation HostOrientation { get; set; }
    public bool IsSolidFill => Spacings.Length == 0;
    public int GridCount => Spacings.Length;
    public bool HasOnlyParallelLines => Spacings.Length == 1;
}

public partial class FillPatternElement : Element
{
    FillPattern pattern;
    public FillPattern GetFillPattern() => pattern;
    public void SetFillPattern(FillPattern fillPattern) { Change(() => pattern, v => pattern = v, fillPattern); Name = fillPattern.Name; }
    public static FillPatternElement Create(Document doc, FillPattern fillPattern)
    {
        if (GetFillPatternElementByName(doc, fillPattern.Target, fillPattern.Name) != null) throw new ArgumentException("A fill pattern with this name and target exists.");
        var e = doc.AddElement(new FillPatternElement { pattern = fillPattern }, BuiltInCategory.OST_FillPatterns);
        e.Name = fillPattern.Name;
        return e;
    }
    public static FillPatternElement GetFillPatternElementByName(Document doc, FillPatternTarget target, string name) =>
        doc.AllElements.OfType<FillPatternElement>().FirstOrDefault(f => f.pattern.Target == target && f.Name == name);
}
