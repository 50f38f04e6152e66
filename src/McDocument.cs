/*
 * Collects mass elements from a document or from linked models and pairs each one with its solid,
 * which is computed once when the wrapper is built. The queries are lazy: nothing is collected or
 * computed until the result is enumerated, and each enumeration builds new wrappers. MeshData is a
 * plain holder for mesh geometry.
 */
using Autodesk.Revit.DB;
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

}
