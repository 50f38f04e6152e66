/*
 * Turns each triangle of a Revit mesh into a closed curve loop through its three vertices, using
 * the point-list ToCurveloop extension. Null triangles and loops that are null or no longer valid
 * are skipped, and a null mesh yields an empty list. Triangulate and GetCurveLoops run the same
 * loop and give the same result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;

namespace Quavevia.Revit.DB
{
    public static class CaltatraMesh
    {
        public static IList<CurveLoop> Triangulate(this Mesh mesh)
        {
            IList<CurveLoop> kasuriBC_Src = new List<CurveLoop>();

            if (mesh != null)
                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    var t = mesh.get_Triangle(i);
                    if (t != null)
                    {
                        var cl = new List<XYZ> { t.get_Vertex(0), t.get_Vertex(1), t.get_Vertex(2) }.ToCurveloop();
                        // Rejected loops are dropped silently, so the list can be shorter than
                        // NumTriangles.
                        if (cl != null && cl.IsValidObject)
                        {
                            kasuriBC_Src.Add(cl);
                        }
                    }
                }
            return kasuriBC_Src;
        }

        public static IList<CurveLoop> GetCurveLoops(this Mesh mesh)
        {
            IList<CurveLoop> kasuriBC_Src = new List<CurveLoop>();

            if (mesh != null)
                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    var t = mesh.get_Triangle(i);
                    if (t != null)
                    {
                        var cl = new List<XYZ> { t.get_Vertex(0), t.get_Vertex(1), t.get_Vertex(2) }.ToCurveloop();
                        if (cl != null && cl.IsValidObject)
                        {
                            kasuriBC_Src.Add(cl);
                        }
                    }
                }
            return kasuriBC_Src;
        }
    }
}
