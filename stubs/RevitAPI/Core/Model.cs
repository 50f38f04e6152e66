// Stand-in for the Revit 2022 host API: locations, levels, families and their instances, links to other
// documents, materials and colours. Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB;

public partial class Location
{
    internal Element Owner { get; set; }
    public virtual bool Move(XYZ translation) => false;
    public virtual bool Rotate(Line axis, double angle) => false;
}

public partial class LocationPoint : Location
{
    XYZ point;
    double rotation;
    internal LocationPoint(XYZ p, double r = 0) { point = p; rotation = r; }
    public XYZ Point { get => point; set => Owner.Change(() => point, v => point = v, value); }
    public double Rotation => rotation;
    public override bool Move(XYZ t) { Point = Point + t; return true; }
    public override bool Rotate(Line axis, double angle)
    {
        var r = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
        Owner.Change(() => (point, rotation), v => (point, rotation) = v, (r.OfPoint(point), rotation + angle));
        return true;
    }
}

public partial class LocationCurve : Location
{
    Curve curve;
    internal LocationCurve(Curve c) { curve = c; }
    public Curve Curve { get => curve; set => Owner.Change(() => curve, v => curve = v, value); }
    public override bool Move(XYZ t) { Curve = curve.CreateTransformed(Transform.CreateTranslation(t)); return true; }
    public override bool Rotate(Line axis, double angle) { Curve = curve.CreateTransformed(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin)); return true; }
}

public partial class Element
{
    internal T Place<T>(T location) where T : Location { location.Owner = this; Location = location; return location; }
}

public partial class Level : Element
{
    public static Level Create(Document doc, double elevation)
    {
        var level = doc.AddElement(new Level(), BuiltInCategory.OST_Levels);
        level.AddParameter(BuiltInParameter.LEVEL_ELEV, StorageType.Double, elevation);
        level.Name = "Level " + doc.AllElements.OfType<Level>().Count();
        return level;
    }
    public double Elevation { get => get_Parameter(BuiltInParameter.LEVEL_ELEV).AsDouble(); set => get_Parameter(BuiltInParameter.LEVEL_ELEV).Set(value); }
    public double ProjectElevation => Elevation;
}

public partial class Family : Element
{
    // A family element has no category of its own; its family category is that of its types.
    public Category FamilyCategory { get; internal set; }
    public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(Document.AllElements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
    /// <summary>
    /// IsInPlace is always false here, while Revit reports true for an in-place family. IsEditable
    /// is always true here, while Revit reports false for a family that cannot be opened for
    /// editing.
    /// </summary>
    public bool IsInPlace => false;
    public bool IsEditable => true;
}

public partial class FamilySymbol : ElementType
{
    public Family Family { get; internal set; }
    public bool IsActive { get; private set; }
    public void Activate() => IsActive = true;
    public virtual FamilySymbol Duplicate(string name)
    {
        var copy = Document.AddElement(new FamilySymbol { Family = Family, FamilyName = FamilyName }, Category.BuiltInCategory);
        copy.Name = name;
        copy.geometry.AddRange(geometry);
        foreach (var p in parameters) copy.AddParameter(p.Definition, p.StorageType, p.value, p.IsReadOnly, p.IsShared ? p.GUID : (Guid?)null);
        return copy;
    }
}

public partial class Instance : Element
{
    internal Transform transform = Transform.Identity;
    public Transform GetTransform() => transform;
    public virtual Transform GetTotalTransform() => transform;
}

public partial class FamilyInstance : Instance
{
    public FamilySymbol Symbol { get; internal set; }
    public Element Host { get; internal set; }
    public FamilyInstance SuperComponent { get; internal set; }
    public StructuralType StructuralType { get; internal set; }
    public XYZ FacingOrientation => GetTotalTransform().BasisY;
    public XYZ HandOrientation => GetTotalTransform().BasisX;
    /// <summary>
    /// Mirrored is always false in this stub, and the transform never carries a mirror. Revit
    /// reports true for an instance that has been mirrored.
    /// </summary>
    public bool Mirrored => false;
    public override ElementId GetTypeId() => Symbol?.Id ?? ElementId.InvalidElementId;
    public ICollection<ElementId> GetSubComponentIds() => Document.AllElements.OfType<FamilyInstance>().Where(f => f.SuperComponent == this).Select(f => f.Id).ToList();
    public override Transform GetTotalTransform()
    {
        var t = Location is LocationPoint lp ? Transform.CreateTranslation(lp.Point).Multiply(Transform.CreateRotation(XYZ.BasisZ, lp.Rotation)) : Transform.Identity;
        return SuperComponent == null ? t : SuperComponent.GetTotalTransform().Multiply(t);
    }
    internal override bool DependsOn(Element host) => Host == host || SuperComponent == host;
}

public partial class RevitLinkType : ElementType
{
    internal Document LinkDocument { get; set; }
    public static LinkLoadResult Create(Document doc, ModelPath path, RevitLinkOptions options)
    {
        // This stub links only a document that is already open in this application, matched by
        // full path without regard to case. Revit reads the linked file from disk.
        var linked = doc.Application.Documents.FirstOrDefault(d => d.PathName != "" && string.Equals(d.PathName, Path.GetFullPath(path.Path), StringComparison.OrdinalIgnoreCase))
            ?? throw new ArgumentException("The file to link is not open in the application: " + path.Path);
        linked.IsLinked = true;
        var type = doc.AddElement(new RevitLinkType { LinkDocument = linked }, BuiltInCategory.OST_RvtLinks);
        type.Name = Path.GetFileName(path.Path);
        return new LinkLoadResult(type.Id);
    }
}

public partial class RevitLinkInstance : Instance
{
    RevitLinkType Type => (RevitLinkType)Document.GetElement(GetTypeId());
    public static RevitLinkInstance Create(Document doc, ElementId linkTypeId)
    {
        var link = doc.AddElement(new RevitLinkInstance(), BuiltInCategory.OST_RvtLinks);
        link.SetTypeId(linkTypeId);
        link.Name = link.Type.Name;
        return link;
    }
    public Document GetLinkDocument() => Type?.LinkDocument;
}

public partial class ModelPath
{
    internal ModelPath(string path) { Path = path; }
    internal string Path { get; }
}

public static partial class ModelPathUtils
{
    public static ModelPath ConvertUserVisiblePathToModelPath(string path) => new ModelPath(path);
    public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.Path;
}

public partial class RevitLinkOptions
{
    /// <summary>
    /// The relative flag is ignored here. Revit uses it to choose whether the link stores a
    /// relative or an absolute path.
    /// </summary>
    public RevitLinkOptions(bool relative) { }
}

public partial class LinkLoadResult
{
    internal LinkLoadResult(ElementId id) { ElementId = id; }
    public ElementId ElementId { get; }
}

public partial class Document
{
    /// <summary>
    /// SaveAs only records the new path and title, and Save does nothing. Revit writes the document
    /// to disk in both cases.
    /// </summary>
    public void SaveAs(string filepath)
    {
        PathName = Path.GetFullPath(filepath);
        Title = Path.GetFileNameWithoutExtension(filepath);
    }
    public void Save() { }
}

public static partial class ElementTransformUtils
{
    public static void MoveElement(Document doc, ElementId id, XYZ translation)
    {
        var e = doc.GetElement(id);
        if (e is Instance i && e.Location == null) e.Change(() => i.transform, v => i.transform = v, Transform.CreateTranslation(translation).Multiply(i.transform));
        else e.Location?.Move(translation);
    }
    public static void RotateElement(Document doc, ElementId id, Line axis, double angle)
    {
        var e = doc.GetElement(id);
        if (e is Instance i && e.Location == null) e.Change(() => i.transform, v => i.transform = v, Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin).Multiply(i.transform));
        else e.Location?.Rotate(axis, angle);
    }
}

public partial class Material : Element
{
    public static ElementId Create(Document doc, string name)
    {
        var m = doc.AddElement(new Material(), BuiltInCategory.OST_Materials);
        m.Name = name;
        return m.Id;
    }
    public Color Color { get; set; } = new Color(127, 127, 127);
    public int Transparency { get; set; }
    public int Shininess { get; set; }
    public int Smoothness { get; set; }
    public string MaterialClass { get; set; } = "";
    public string MaterialCategory { get; set; } = "";
    public ElementId SurfaceForegroundPatternId { get; set; } = ElementId.InvalidElementId;
    public Color SurfaceForegroundPatternColor { get; set; } = new Color(0, 0, 0);
    public ElementId CutForegroundPatternId { get; set; } = ElementId.InvalidElementId;
    public Color CutForegroundPatternColor { get; set; } = new Color(0, 0, 0);
    public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;
}

public partial class Color
{
    public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
    public byte Red { get; set; }
    public byte Green { get; set; }
    public byte Blue { get; set; }
    /// <summary>
    /// IsValid is true for every colour here, including InvalidColorValue, which is black. In
    /// Revit, InvalidColorValue reports IsValid as false.
    /// </summary>
    public bool IsValid => true;
    public static Color InvalidColorValue => new Color(0, 0, 0);
}
