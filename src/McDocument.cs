/*
 * Collects mass elements from a document or from linked models and pairs each one with its solid,
 * which is computed once when the wrapper is built. The queries are lazy: nothing is collected or
 * computed until the result is enumerated, and each enumeration builds new wrappers. MeshData is a
 * plain holder for mesh geometry.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB {
  class MeshData {
    public double _dist;
    public string _handle;
    public BoundingBoxXYZ _exts;
    public List<XYZ> _vertices;
    public List<int> _faces;
    public string _color;
    

    public MeshData() {
      _dist = 1.0;
      _handle = string.Empty;
      _exts = new BoundingBoxXYZ();
      _vertices = new List<XYZ>();
      _faces = new List<int>();
      _color = string.Empty;
    }

    public MeshData(double dist, string handle, BoundingBoxXYZ exts, List<XYZ> vertices, List<int> faces, string color) {
      _dist = dist;
      _handle = handle;
      _exts = exts;
      _vertices = vertices;
      _faces = faces;
      _color = color;
    }
  }

  public class MassElement {
    public McElement McElement {
      get;
    }
    public Solid Solid {
      get;
    }
    public MassElement(McElement mass_element) {
      Solid = mass_element.GetSolid();
      McElement = mass_element;
    }

    public MassElement(Element mass_element) {
      Solid = mass_element.GetSolid();
      // Used for host-document masses; linked masses arrive through the McElement overload with
      // their link instance already attached.
      McElement = new McElement(mass_element);
    }

  }

  public static class McMassElement {
    public static IEnumerable<MassElement> GetMasses(this Document doc) {
      return new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Mass).WhereElementIsNotElementType().ToElements().Select(x => new MassElement(x));
    }

    public static IEnumerable<MassElement> GetMasses(this RevitLinkInstance rlink) {
      // Collects from the link's own document, then pairs each element with rlink before wrapping
      // it.
      return new FilteredElementCollector(rlink.GetLinkDocument()).OfCategory(BuiltInCategory.OST_Mass).WhereElementIsNotElementType().ToElements().ToMc(rlink).Select(x => new MassElement(x));
    }

    public static IEnumerable<MassElement> GetLinkMasses(this Document doc) {
      // Flattens the masses of every link in McDocument.RevitLinks into one sequence.
      return McDocument.RevitLinks.SelectMany(x => GetMasses(x));
    }
  }


  /// <summary>
  /// The session: the active document and UI objects that McConnection sets, and lookups over a document.
  /// </summary>
  public class McDocument {
    public static Document ActiveDocument { get; set; }
    public static UIApplication ActiveUIApplication { get; set; }
    public static UIDocument ActiveUIDocument { get; set; }
    public static UIControlledApplication ActiveUIControlledApplication { get; set; }
    public static McDocument ActiveMcDocument { get; set; }
    public static IEnumerable<RevitLinkInstance> RevitLinks { get; set; } = new List<RevitLinkInstance>();
    public static ViewPlan ViewPlanDefault { get; set; }
    public static string VersionNumber { get; set; }

    public Document Document { get; }
    public McDocument(Document doc) {
      Document = doc;
    }

    public static string CurrentUserName() => ActiveDocument.Application.Username;
    public static string GetUserName() => Environment.UserName;
    public static string GetDisciplineId(Document doc) => CaltatraDocument.GetDiscipline(doc);
    public static Transform TransformDocument(Document doc) => doc.ActiveProjectLocation.GetTotalTransform();
    public static Transform TransformDocument() => TransformDocument(ActiveDocument);

    public static IEnumerable<Element> GetElementsBy(Document doc, Type class_element, BuiltInCategory category) =>
      new FilteredElementCollector(doc).OfClass(class_element).OfCategory(category).ToElements();
    public static IEnumerable<Element> GetElementsBy(Document doc, Type class_element) =>
      new FilteredElementCollector(doc).OfClass(class_element).ToElements();
    public static IEnumerable<Element> GetElementsBy(Document doc, Type class_element, BuiltInCategory category, TargetSelectBy target, string targetname) =>
      GetElementsBy(doc, class_element, category).Where(e => target switch {
        TargetSelectBy.Family => e.GetFamilyName() == targetname,
        TargetSelectBy.Type => e.GetTypeName() == targetname,
        TargetSelectBy.Name => e.Name == targetname,
        _ => true,
      });
    public static IEnumerable<Element> GetElementsBy(Document doc, List<BuiltInCategory> builtincategories) =>
      new FilteredElementCollector(doc).WherePasses(new ElementMulticategoryFilter(builtincategories)).WhereElementIsNotElementType().ToElements();
    public static IEnumerable<Element> GetElementsBy(Document doc, List<BuiltInCategory> builtincategories, Outline outline) =>
      new FilteredElementCollector(doc).WherePasses(new ElementMulticategoryFilter(builtincategories)).WherePasses(new BoundingBoxIntersectsFilter(outline)).WhereElementIsNotElementType().ToElements();
    public static IEnumerable<Element> GetElementsBy(Document doc, BuiltInCategory category) =>
      new FilteredElementCollector(doc).OfCategory(category).WhereElementIsNotElementType().ToElements();
    public static IEnumerable<Element> GetElementsBy(FamilySymbol symbol) =>
      symbol == null ? new List<Element>() : new FilteredElementCollector(symbol.Document).WherePasses(new FamilyInstanceFilter(symbol.Document, symbol.Id)).ToElements();
    public static IEnumerable<Element> GetElementsBy(ElementType type) =>
      type == null ? new List<Element>() : new FilteredElementCollector(type.Document).WhereElementIsNotElementType().Where(e => e.GetTypeId() == type.Id);
    public static IEnumerable<McElement> GetElementsBy(RevitLinkInstance rlink) =>
      new FilteredElementCollector(rlink.GetLinkDocument()).WhereElementIsNotElementType().ToElements().Select(e => new McElement(e, rlink));
    public static IEnumerable<McElement> GetElementsBy(RevitLinkInstance rlink, BuiltInCategory bic) =>
      GetElementsBy(rlink.GetLinkDocument(), bic).Select(e => new McElement(e, rlink));
    public static IEnumerable<McElement> GetElementsBy(RevitLinkInstance rlink, List<BuiltInCategory> bics) =>
      GetElementsBy(rlink.GetLinkDocument(), bics).Select(e => new McElement(e, rlink));
    public static Element GetLastElementBy(Document doc, BuiltInCategory bic) => GetElementsBy(doc, bic).LastOrDefault();
    public static Element GetFirstElementBy(Document doc, BuiltInCategory bic) => GetElementsBy(doc, bic).FirstOrDefault();
    public static Element GetLastElementBy(Document doc, Type class_element, BuiltInCategory category, TargetSelectBy target, string targetname) =>
      GetElementsBy(doc, class_element, category, target, targetname).LastOrDefault();
    public static Element GetLastElementBy(Document doc, Type class_element, BuiltInCategory category) => GetElementsBy(doc, class_element, category).LastOrDefault();
    public static IEnumerable<ElementType> GetElementTypesBy(Document doc, Type class_element, BuiltInCategory? category) {
      var collector = new FilteredElementCollector(doc).WhereElementIsElementType();
      if (class_element != null) collector = collector.OfClass(class_element);
      if (category.HasValue) collector = collector.OfCategory(category.Value);
      return collector.Cast<ElementType>();
    }
    public static IEnumerable<ElementType> GetElementTypesBy(Document doc, BuiltInCategory bic) => GetElementTypesBy(doc, null, bic);
    public static IEnumerable<ElementType> GetElementTypesBy(Document doc, Type class_element) => GetElementTypesBy(doc, class_element, null);

    public static class Standard {
      public static class Braravik {
        // No discipline colour table ships with the project: every discipline draws in black.
        public static System.Windows.Media.Color GetDisciplineColor(Document doc) => System.Windows.Media.Color.FromRgb(0, 0, 0);
      }
    }
    public static class RevitLinkInstances {
      public static IEnumerable<RevitLinkInstance> Get(Document doc) =>
        new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>().Where(x => x.GetLinkDocument() != null).ToList();
    }
    public static class Views {
      public static IEnumerable<View> GetViews(Document doc) => new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>().Where(v => !v.IsTemplate);
      public static IEnumerable<View3D> GetViews3D(Document doc) => GetViews(doc).OfType<View3D>();
      public static IEnumerable<View> GetViewsPlan(Document doc) => GetViews(doc).Where(v => v is ViewPlan);
      public static View GetViewByName(Document doc, string name) => GetViews(doc).FirstOrDefault(v => v.Name == name);
      public static View3D View3d(Document doc) => GetViews3D(doc).FirstOrDefault(v => v.Name == "{3D}") ?? GetViews3D(doc).FirstOrDefault();
      public static IEnumerable<ViewSheet> GetViewSheets(Document doc) => GetViews(doc).OfType<ViewSheet>();
      public static IEnumerable<ViewSection> GetViewSections(Document doc) => GetViews(doc).OfType<ViewSection>();
    }
    public static class Families {
      public static Family GetFamilyByName(Document doc, BuiltInCategory bic, string name) =>
        new FilteredElementCollector(doc).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name == name && f.FamilyCategory?.Id.IntegerValue == (int)bic);
    }
    public static class Parameters {
      public static IEnumerable<SharedParameterElement> GetSharedParameterElements(Document doc) =>
        new FilteredElementCollector(doc).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>();
      public static IEnumerable<GlobalParameter> GetGlobalParameterElements(Document doc) =>
        GlobalParametersManager.GetAllGlobalParameters(doc).Select(id => doc.GetElement(id) as GlobalParameter);
    }
    public static class Walls {
      static IEnumerable<ElementType> Types(Document doc, WallKind kind) => new FilteredElementCollector(doc).OfClass(typeof(WallType)).Cast<WallType>().Where(t => t.Kind == kind);
      public static IEnumerable<ElementType> GetWallCurtainTypes(Document doc) => Types(doc, WallKind.Curtain);
      public static IEnumerable<ElementType> GetWallBasicTypes(Document doc) => Types(doc, WallKind.Basic);
      public static IEnumerable<ElementType> GetWallStackedTypes(Document doc) => Types(doc, WallKind.Stacked);
    }
    public static class Openings {
      public static IEnumerable<ElementType> GetDoorTypes(Document doc) => GetElementTypesBy(doc, typeof(FamilySymbol), BuiltInCategory.OST_Doors);
      public static IEnumerable<ElementType> GetWindowTypes(Document doc) => GetElementTypesBy(doc, typeof(FamilySymbol), BuiltInCategory.OST_Windows);
    }
    public static class Create {
      // The bool asks for a transaction of its own; otherwise the caller's open transaction is used.
      static T InTransaction<T>(bool own, string name, Func<T> make) {
        if (!own) return make();
        using (var t = new Transaction(ActiveDocument, name)) {
          t.Start();
          var result = make();
          t.Commit();
          return result;
        }
      }
      public static CurveElement CurveElementBy(Curve curve, bool IsUseTransaction) =>
        InTransaction(IsUseTransaction, "Create curve", () => (CurveElement)ActiveDocument.Create.NewModelCurve(curve, SketchPlane.Create(ActiveDocument, PlaneOf(curve))));
      public static List<CurveElement> CurveElementBy(CurveLoop curveloop, bool IsUseTransaction) =>
        InTransaction(IsUseTransaction, "Create curves", () => curveloop.Select(c => CurveElementBy(c, false)).ToList());
      public static DirectShape ToDirectShape(Solid solid, BuiltInCategory bic, bool IsUseTransaction) =>
        InTransaction(IsUseTransaction, "Create direct shape", () => {
          var ds = DirectShape.CreateElement(ActiveDocument, new ElementId(bic));
          ds.SetShape(new List<GeometryObject> { solid });
          return ds;
        });
      // A plane holding the curve: its own plane for an arc, else the vertical or horizontal plane through the line.
      static Plane PlaneOf(Curve curve) {
        if (curve is Arc arc) return Plane.CreateByNormalAndOrigin(arc.Normal, arc.Center);
        var start = curve.GetEndPoint(0);
        var dir = (curve.GetEndPoint(1) - start).Normalize();
        var normal = dir.CrossProduct(XYZ.BasisZ);
        return Plane.CreateByNormalAndOrigin(normal.IsZeroLength() ? XYZ.BasisX : normal.Normalize().CrossProduct(dir).Normalize(), start);
      }
    }
  }
}
