// Stand-in for the Revit 2022 host API: painting faces, worksets of a document that is not shared,
// wall cut-outs of inserts, image types, structural type-tests, and the host's engines that are not rebuilt here
// (SAT import and type previews). Written for this project; not the host's code.
// Plain stand-in: ShapeImporter reads no SAT file (it returns no geometry) and GetPreviewImage renders no
// preview (null), as a type without a preview.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        internal readonly Dictionary<(int, string), ElementId> painted = new Dictionary<(int, string), ElementId>();
        public void Paint(ElementId elementId, Face face, ElementId materialId)
        {
            var key = (elementId.IntegerValue, face.Reference?.ConvertToStableRepresentation(this) ?? face.GetHashCode().ToString());
            painted.TryGetValue(key, out var old);
            painted[key] = materialId;
            Undo(() => { if (old == null) painted.Remove(key); else painted[key] = old; });
        }
        public bool IsPainted(ElementId elementId, Face face) =>
            painted.ContainsKey((elementId.IntegerValue, face.Reference?.ConvertToStableRepresentation(this) ?? face.GetHashCode().ToString()));
        public WorksetTable GetWorksetTable() => new WorksetTable();
    }

    public partial class WorksetTable
    {
        public Workset GetWorkset(WorksetId id) => new Workset(id);
    }

    public partial class Workset
    {
        internal Workset(WorksetId id) { Id = id; }
        public WorksetId Id { get; }
        public bool IsOpen => true;
    }

    public partial class ElementType
    {
        public Bitmap GetPreviewImage(Size size) => null;
    }

    public partial class ImageType : ElementType { }

    public enum ShapeImporterSourceFormat { Auto = 0, SAT = 1, DGN = 2, DXF = 3, DWG = 4 }

    public partial class ShapeImporter
    {
        public ShapeImporterSourceFormat InputFormat { get; set; }
        public IList<GeometryObject> Convert(Document doc, string filename) => new List<GeometryObject>();
    }
}

namespace Autodesk.Revit.DB.IFC
{
    public static partial class ExporterIFCUtils
    {
        // The rectangle the instance's box cuts in the wall's middle plane, and the wall's normal.
        public static CurveLoop GetInstanceCutoutFromWall(Document doc, Wall wall, FamilyInstance instance, out XYZ cutDir)
        {
            var line = (Line)((LocationCurve)wall.Location).Curve;
            cutDir = wall.Orientation;
            var bb = instance.get_BoundingBox(null);
            var along = (from x in new[] { bb.Min.X, bb.Max.X } from y in new[] { bb.Min.Y, bb.Max.Y }
                         select (new XYZ(x, y, 0) - line.Origin).DotProduct(line.Direction)).ToList();
            var base0 = line.Origin + line.Direction * along.Min();
            var base1 = line.Origin + line.Direction * along.Max();
            XYZ At(XYZ p, double z) => new XYZ(p.X, p.Y, z);
            var corners = new[] { At(base0, bb.Min.Z), At(base1, bb.Min.Z), At(base1, bb.Max.Z), At(base0, bb.Max.Z) };
            return CurveLoop.Create(corners.Select((p, i) => (Curve)Line.CreateBound(p, corners[(i + 1) % 4])).ToList());
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public partial class Truss : Element { }
    public partial class RebarCoupler : Element { }
}
