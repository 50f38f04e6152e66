/*
 * Extends Revit faces, solids, geometry elements and elements with helpers that classify a face by
 * its normal or cylinder axis, read its loops, edges and tessellated points, and build solids,
 * offset faces, triangle loops and meshes from it. Many helpers build on one another: Tessellate
 * feeds ToOutline, BaseCurve and UniqueId; ToSolid feeds Transform and TransformByNormal; Normal
 * feeds the orientation tests. Most Revit calls sit in empty catch blocks, so a failure usually
 * shows up as null, an empty list or a skipped item rather than an exception. The mesh helpers
 * fall back to triangulating solid faces only when no mesh objects are found.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;


namespace Quavevia.Revit.DB
{
    public static class CaltatraFace
    {
        /// <summary>
        /// Возвращает Outline
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static Outline ToOutline(this Autodesk.Revit.DB.Face face)
        {
            // Only the points of valid edge loops reach the outline, because Tessellate filters
            // them.
            return Tessellate(face).ToOutline();
        }

        /// <summary>
        /// Transform Face by offset along normal
        /// </summary>
        /// <param name="face"></param>
        /// <param name="offset"></param>
        /// <param name="isNegate"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Face Transform(this Autodesk.Revit.DB.Face face, double offset, bool isNegate)
        {
            // normal_base keeps the face's own direction, which is used both to extrude the solid
            // and to pick the result face, while normal may be flipped for the move. Example: a
            // face at z=0 with normal (0,0,1) and offset 1 is extruded down to z=-1, then moved up
            // by 1, so the solid spans 0..1 and the face pointing +Z is at z=1. With isNegate the
            // move is down by 1, the solid spans -2..-1 and the picked face is at z=-1.
            var normal_base = face.Normal();
            var normal = face.Normal();
            if (isNegate)
            {
                normal = normal.Negate();
            }
            var trans = Autodesk.Revit.DB.Transform.CreateTranslation(normal * offset);
            // First throws when no face of the moved solid has a normal within 1e-06 of the
            // original, so the face needs a planar normal that survives the extrusion.
            var newface = SolidUtils.CreateTransformed(face.ToSolid(offset, normal_base.Negate()), trans).GetFaces().First(x => x.Normal().IsAlmostEqualTo(normal_base, 1e-06));
            return newface;
        }

        /// <summary>
        /// Возвращает нормаль к плоскости
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static XYZ Normal(this Autodesk.Revit.DB.Face face)
        {
            // Only planar faces have a single normal here; every other face type yields XYZ.Zero,
            // which ToSolid treats as "no direction" for planar input and which makes the
            // Normal-based matches in Transform and TransformByNormal fail for curved faces.
            if (face as PlanarFace != null)
            {
                return (face as PlanarFace).FaceNormal;
            }
            else
            {
                return XYZ.Zero;
            }
        }

        /// <summary>
        /// Collects the points where the curve meets the face. The result is empty when the sets
        /// are disjoint, when Revit gives no results, or when reading the results throws.
        /// </summary>
        public static List<XYZ> IntersectWith(this Autodesk.Revit.DB.Face face, Curve line)
        {
            IntersectionResultArray resultArray = new IntersectionResultArray();
            SetComparisonResult results = face.Intersect(line, out resultArray);

            IList<XYZ> pnts = new List<XYZ>();

            if (results != SetComparisonResult.Disjoint)
            {
                if (!resultArray.IsEmpty)
                {
                    try
                    {
                        pnts = resultArray.ToList();
                    }
                    catch { }
                }
            }

            if (pnts.Count > 0)
            {
                return pnts.ToList();
            }
            else
            {
                return new List<XYZ>();
            }
        }

        /// <summary>
        /// Keeps the order of the intersection results and takes only each result's XYZPoint.
        /// </summary>
        internal static List<XYZ> ToList(this IntersectionResultArray resArray)
        {
            List<XYZ> pnts = new List<XYZ>();
            foreach (IntersectionResult inter in resArray)
            {
                pnts.Add(inter.XYZPoint);
            }
            return pnts;
        }

        public static double Height(this Autodesk.Revit.DB.Face face)
        {
            // The result depends on the order in which the bounding box helper returns its points:
            // the second point's Z minus the first point's Z.
            var points = face.GetBoundingBoxXYZ().Tessellate();
            return points[1].Z - points[0].Z;
        }

        public static XYZ Middle(this Autodesk.Revit.DB.Face face)
        {
            var points = face.GetBoundingBoxXYZ().Tessellate();
            // For a cylindrical face the midpoint of the box can lie off the curved surface, so a
            // point on the lowest curved edge is used instead.
            if (face is CylindricalFace)
            {
                // Edges that tessellate to more than two points are the curved ones; the lowest
                // one by midpoint Z is picked. This runs outside the try, so such an edge must
                // exist for First to succeed.
                var curv_ = face.GetCurves().Where(x => x.Tessellate().Count() > 2).OrderBy(x => x.MidPoint().Z).First();
                try
                {
                    // The edge midpoint is moved to the edge start's height, projected back onto
                    // the edge, and the projected point is lifted to the box's mid height, which
                    // gives a point on the arc halfway up the face.
                    var pnt_ = curv_.Project(curv_.MidPoint().TransformZ(ZType.MoveTo, curv_.StartPoint().Z)).XYZPoint.TransformZ(ZType.MoveTo, points.MidPoint().Z);
                    return pnt_;                    
                }
                catch { }
                
                return points.MidPoint();
            }
            else
            {
                return points.MidPoint();
            }
            
        }

        /// <summary>
        /// Возвращает основу Curveloop entity
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.CurveLoop CurveloopBase(this Autodesk.Revit.DB.Face face)
        {
            // Returns null for an invalid face, which includes a face with no edge loops.
            if (face.IsValid())
            {
                var curveloops = face.GetEdgesAsCurveLoops();

                if (curveloops.Count == 1)
                {
                    //Если только один контур, возвращаем его
                    return curveloops[0];
                }
                else
                {
                    // A taller loop wins first and area breaks ties. On a wall face with an
                    // opening, the outer boundary is taller than the opening. On a horizontal face
                    // all heights are about zero, so area decides.
                    if (curveloops.Count > 1)
                    {
                        //Возвращает контур с наибольшей высотой, затем с наибольшей площадью
                        return curveloops
                            .OrderByDescending(x => x.GetBoundingBoxXYZ().Tessellate().Height())
                            .ThenByDescending(x => x.Area())
                            .First();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Возвращает контуры тругольников составленных из граней
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static IEnumerable<CurveLoop> CurveLoopsTriangulate(this Autodesk.Revit.DB.Face face)
        {
            return face.CurveLoopsTriangulate(1);
        }

        /// <summary>
        /// Returns one three-vertex loop per mesh triangle. A levelOfDetail of 1 uses the default
        /// Triangulate overload; any other value is passed to Triangulate. If that throws or gives
        /// null, the default overload is tried once more.
        /// </summary>
        public static IEnumerable<CurveLoop> CurveLoopsTriangulate(this Autodesk.Revit.DB.Face face, double levelOfDetail)
        {
            if (face.IsValid() == false)
            {
                return new List<CurveLoop>();
            }
            var CurveLoops = new List<CurveLoop>();
            Autodesk.Revit.DB.Mesh mesh = null;
            try
            {
                if (levelOfDetail == 1)
                {
                    mesh = face.Triangulate();
                }
                else
                {
                    mesh = face.Triangulate(levelOfDetail);
                }
            }
            catch { }

            if (mesh == null)
            {
                try
                {
                    mesh = face.Triangulate();
                }
                catch { }
            }

            if (mesh != null)
            {
                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    var tri = mesh.get_Triangle(i);
                    // A triangle whose loop cannot be built is dropped silently, so the result can
                    // have fewer loops than the mesh has triangles.
                    try
                    {
                        CurveLoops.Add(new List<XYZ> { tri.get_Vertex(0), tri.get_Vertex(1), tri.get_Vertex(2) }.ToCurveloop());
                    }
                    catch { }
                }
            }
            return CurveLoops;
        }


        /// <summary>
        /// Returns null when Revit gives no projection result for the point.
        /// </summary>
        public static XYZ GetProject(this Autodesk.Revit.DB.Face face, XYZ pnt)
        {
            var res = face.Project(pnt);
            if (res != null)
            {
                return res.XYZPoint;
            }
            return null;
        }

        /// <summary>
        /// Возвращает список точек после триангуляции
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static List<XYZ> Tessellate(this Autodesk.Revit.DB.Face face)
        {
            // Concatenates the tessellated points of every valid loop in loop order; ToOutline,
            // BaseCurve and UniqueId all depend on this point set.
            return face.GetEdgesAsCurveLoops().Where(x=>x.IsValid()).SelectMany(x => x.Tessellate()).ToList();
        }

        /// <summary>
        /// Selects which loops CurveLoopsBy returns.
        /// </summary>
        public enum CurveLoopType
        {
            Inner,
            Outer,
            All
        }

        /// <summary>
        /// Возвращает список контуров заданного типа = Inner,Outer,All
        /// </summary>
        /// <param name="face"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.CurveLoop> CurveLoopsBy(this Autodesk.Revit.DB.Face face, CaltatraFace.CurveLoopType type)
        {
            // Only planar faces are handled; any other face gives an empty list. The face must
            // have at least one loop, or the First call on the area-sorted loops throws.
            var CurveLoopList = new List<Autodesk.Revit.DB.CurveLoop>();
            var CurveLoops = face.GetEdgesAsCurveLoops().ToList();
            if (face is PlanarFace)
            {
                // The loop with the largest area serves as the reference: its normal separates
                // outer loops from inner ones, and its area bounds the special inner check.
                var base_ = (CurveLoops.OrderByDescending(x => x.Area())).First();
                var norm = base_.Normal();
                var area_ = base_.Area();
                foreach (Autodesk.Revit.DB.CurveLoop crv in CurveLoops)
                {
                    // Loops without a plane are skipped for every type, so even All can return
                    // fewer loops than the face has.
                    if (crv.HasPlane() == false)
                    {
                        continue;
                    }
                    if (type == CaltatraFace.CurveLoopType.Outer)
                    {
                        // The reference loop itself always matches its own normal, so Outer always
                        // includes it.
                        if (crv.Normal().IsAlmostEqualTo(norm))
                        {
                            //Контур из этого же
                            CurveLoopList.Add(crv);
                        }
                    }
                    else if (type == CaltatraFace.CurveLoopType.Inner)
                    {
                        // A planar loop whose normal differs from the reference normal counts as
                        // inner with no further test.
                        if (crv.Normal().IsAlmostEqualTo(norm) == false)
                        {
                            CurveLoopList.Add(crv);
                        }
                        else
                        {
                            // A smaller loop with the same normal is inner only if every one of
                            // its tessellated points lies inside the solid built from the
                            // reference loop. A single outside point rejects it, and an exception
                            // skips it.
                            if (crv.Area() < area_)
                            {
                                //Проверяем особые случай
                                //Если проекция контура попадает в устье основного солида
                                try
                                {
                                    var inner_ = true;
                                    var solid_base = base_.ToSolid(true);
                                    foreach (XYZ pnt in crv.Tessellate())
                                    {
                                        if (pnt.InSolid(solid_base) == false)

                                        {
                                            inner_ = false;
                                        }
                                    }

                                    if (inner_)
                                    {
                                        CurveLoopList.Add(crv);
                                    }
                                }
                                catch { }
                            }

                        }

                    }
                    else if (type == CaltatraFace.CurveLoopType.All)
                    {
                        // All adds every loop that has a plane, with no area or normal test.
                        CurveLoopList.Add(crv);
                    }
                }
                return CurveLoopList;
            }
            else
            {
                return new List<Autodesk.Revit.DB.CurveLoop>();
            }
        }

        public static double AnglePlane(this Autodesk.Revit.DB.Face face)
        {
            // The angle comes from BaseCurve, so a vertical cylindrical face is measured by its
            // longest horizontal arc and other faces by a line across their flattened points.
            return face.BaseCurve().Angle();
        }

        /// <summary>
        /// Возвращает список линий из Bound
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static List<Curve> GetCurves(this Autodesk.Revit.DB.Face face)
        {
            // Walks every edge loop, outer and inner, and returns each edge's curve in loop order.
            var list = new List<Curve>();
            foreach (EdgeArray edga in face.EdgeLoops)
            {
                foreach (Edge edge in edga)
                {
                    var crv = edge.AsCurve();
                    list.Add(crv);
                }
            }
            return list;
        }

        /// <summary>
        /// Возвращает список линий из первого EdgeLoops
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static List<Curve> GetCurvesBase(this Autodesk.Revit.DB.Face face)
        {
            var list = new List<Curve>();
            // Reads only EdgeLoops[0], so the face must have at least one edge loop.
            foreach (Edge edge in face.EdgeLoops[0])
            {
                var crv = edge.AsCurve();
                list.Add(crv);
            }
            return list;
        }

        /// <summary>
        /// Возвращает список граней с фильтрацией по Type
        /// </summary>
        /// <param name="subfacetype"></param>
        /// <param name="epsilon"></param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Face> GetFaces(this Autodesk.Revit.DB.Solid solid
            , SubfaceType? subfacetype
            , double epsilon)
        {
            // A null subfacetype returns every valid face of any type. Bottom and Top keep only
            // planar faces with normal Z in a window around -1 or 1. Any other value keeps planar
            // faces that are neither.
            var lists = new List<Autodesk.Revit.DB.Face>();
            if (solid.IsValid())
            {
                var start = 0d;
                var end = 0d;

                if (subfacetype == Autodesk.Revit.DB.SubfaceType.Bottom)
                {
                    // For Bottom, a face passes when Z is at most -1+epsilon and greater than
                    // -1-epsilon. With epsilon 0.01 that is the range (-1.01, -0.99].
                    start = -1d + epsilon;
                    end = -1d - epsilon;
                }
                else if (subfacetype == Autodesk.Revit.DB.SubfaceType.Top)
                {
                    // For Top, the window is (1-epsilon, 1+epsilon]. With epsilon 0.01, a normal Z
                    // of 0.995 passes and 0.985 does not.
                    start = 1d + epsilon;
                    end = 1d - epsilon;
                }
                else if (subfacetype == null)
                {
                    foreach (Autodesk.Revit.DB.Face face in solid.Faces)
                    {
                        if (face.IsValid())
                        {
                            lists.Add(face);
                        }
                    }
                    return lists;
                }

                PlanarFace plane = null;
                foreach (Autodesk.Revit.DB.Face face in solid.Faces)
                {
                    plane = face as PlanarFace;

                    if (null != plane)
                    {
                        // this face is planar, so we can compare its normal.
                        if (start.Equals(0))
                        {
                            // A start still at 0 means a side filter: the face is kept unless its
                            // normal Z rounded to two decimals has absolute value 1. Example:
                            // Z=0.996 rounds to 1.00 and is excluded, while Z=0.99 is kept.
                            if (System.Math.Abs(System.Math.Round(plane.Normal().Z, 2)) != 1)
                            {
                                if (face.IsValid())
                                {
                                    lists.Add(face);
                                }
                            }
                        }
                        else if (plane.Normal().Z <= start && plane.Normal().Z > end)
                        {
                            if (face.IsValid())
                            {
                                lists.Add(face);
                            }
                        }
                    }
                }
            }
            return lists;
        }

        public static Autodesk.Revit.DB.Curve BaseCurve(this Autodesk.Revit.DB.Face face)
        {
            // For an upright cylinder the base is the longest horizontal arc of the first edge
            // loop, moved down to the bottom of the face's bounding box.
            if (face is CylindricalFace && face.IsVertical())
            {
                var arcs = face
                    .GetCurvesBase()
                    .Where(x => x is Autodesk.Revit.DB.Arc)
                    .Where(x => x.IsHorizontal())
                    .OrderByDescending(x => x.Length)
                    .FirstOrDefault();
                if (arcs is Autodesk.Revit.DB.Arc)
                {
                    return arcs.TransformZ(ZType.MoveTo, face.GetBoundingBoxXYZ().Min.Z);
                }
            }
            {
                // This block runs for every other face, and also for an upright cylinder that has
                // no horizontal arc. The points are flattened to Z=0, reduced by GetPointsExtents,
                // lifted to the lowest Z of the face, and the first two results become a bound
                // line.
                var points = face.Tessellate();
                var minz = points.Min(x => x.Z);
                points = points.Select(x => x.TransformZ(ZType.MoveTo, 0)).ToList().GetPointsExtents().Select(x => x.TransformZ(ZType.MoveTo, minz)).ToList();
                return Autodesk.Revit.DB.Line.CreateBound(points[0], points[1]);
            }
        }

        /// <summary>
        /// Face горизонтальна
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public static bool IsHorizontal(this Autodesk.Revit.DB.Face f)
        {
            // A planar face is horizontal when its normal is vertical.
            if (f is Autodesk.Revit.DB.PlanarFace)
            {
                return (f as Autodesk.Revit.DB.PlanarFace).Normal().IsVertical();
            }
            
            // A cylinder whose axis has Z within 1e-06 of zero lies on its side and counts as
            // horizontal. All other face types give false.
            if (f is Autodesk.Revit.DB.CylindricalFace && (f as Autodesk.Revit.DB.CylindricalFace).Axis.Z.IsEquals(0, 1e-06))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Face вертикальна
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public static bool IsVertical(this Autodesk.Revit.DB.Face f)
        {
            // A planar face is vertical when its normal is horizontal; a cylinder counts only when
            // its axis is within 1e-06 of straight up or straight down.
            if (f is Autodesk.Revit.DB.PlanarFace)
            {
                return (f as Autodesk.Revit.DB.PlanarFace).Normal().IsHorizontal();
            }
            else if (f is Autodesk.Revit.DB.CylindricalFace)
            {
                var cyl = f as Autodesk.Revit.DB.CylindricalFace;
                if (cyl.Axis.Z.IsEquals(1, 1e-06)
                    | cyl.Axis.Z.IsEquals(-1, 1e-06))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsTop(this Autodesk.Revit.DB.Face f)
        {
            // Non-planar faces are never top or bottom faces.
            return f is Autodesk.Revit.DB.PlanarFace && (f as PlanarFace).Normal().IsTop();
        }

        public static bool IsBottom(this Autodesk.Revit.DB.Face face)
        {
            return face is Autodesk.Revit.DB.PlanarFace && (face as PlanarFace).Normal().IsBottom();
        }

        /// <summary>
        /// Трансформация face по усредненной нормали с заданным смещением
        /// </summary>
        /// <param name="face"></param>
        /// <param name="offset"></param>
        /// <param name="negate"> при необходимости нормаль бежит в другую сторону</param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Face TransformByNormal(this Autodesk.Revit.DB.Face face, double offset, bool negate)
        {
            // The face is extruded along the chosen normal and the cap whose normal equals that
            // direction is returned. Example: a face at z=0 with normal (0,0,1) and offset 2 gives
            // a solid spanning 0..2 and a face at z=2; with negate the solid spans -2..0 and the
            // face pointing -Z is at z=-2. A negative offset extrudes the other way, so the
            // matching face then lies in the original plane.
            var normal = face.Normal();
            if (negate)
            {
                normal = normal.Negate();
            }
            var newface = face.ToSolid(offset, normal).GetFaces().First(x => x.Normal().IsAlmostEqualTo(normal, 1e-06));
            return newface;
        }
                
        /// <summary>
        /// Создание солида по заданному контуру и его высоте
        /// </summary>
        /// <param name="h"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Solid ToSolid(this Autodesk.Revit.DB.Face face, double h)
        {
            // For non-planar faces Normal gives XYZ.Zero; the ruled-face branch of the overload
            // computes its own direction instead.
            var normal = face.Normal();
            return face.ToSolid(h, normal);
        }

        public static Autodesk.Revit.DB.Solid ToSolid(this Autodesk.Revit.DB.Face face, double h, XYZ normal)
        {
            if (face is PlanarFace)
            {
                var edges = face.GetEdgesAsCurveLoops();
                if (!normal.IsAlmostEqualTo(XYZ.Zero))
                {
                    // A negative height flips the direction and uses its magnitude. For example,
                    // h=-2 with normal (0,0,1) extrudes 2 units along (0,0,-1).
                    if (h < 0)
                    {
                        normal = normal.Negate();
                    }
                    try
                    {
                        return GeometryCreationUtilities.CreateExtrusionGeometry
                           (edges, normal, System.Math.Abs(h));
                    }
                    catch { }
                }
            }
            else if (face is RuledFace)
            {
                // The normal argument is ignored for ruled faces. The direction comes from the
                // first triangle of the triangulated face, or BasisZ if that throws, and the sign
                // of h is dropped.
                var ruledface = face as RuledFace;
                normal = XYZ.Zero;
                try
                {
                    normal = ruledface.Triangulate().Triangulate()[0].Normal();
                }
                catch
                {
                    normal = XYZ.BasisZ;
                }
                try
                {
                    return GeometryCreationUtilities.CreateExtrusionGeometry
                   (face.GetEdgesAsCurveLoops(), normal, System.Math.Abs(h));
                }
                catch { }
            }
            // Reached when the face is neither planar nor ruled, when the normal is zero, or when
            // the extrusion throws.
            return null;
        }


        /// <summary>
        /// Возвращает список мешей из геометрии
        /// </summary>
        /// <param name="geomElem"></param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Mesh> GetMeshes(this GeometryElement geomElem)
        {
            return geomElem.GetMeshes(1);
        }

        public static List<Autodesk.Revit.DB.Mesh> GetMeshes(this GeometryElement geomElem, double levelOfDetail)
        {
            var meshes = new List<Autodesk.Revit.DB.Mesh>();
            // Meshes are taken directly. An instance's symbol geometry is first transformed by the
            // instance transform, then searched recursively with the same level of detail, so
            // nested meshes come back already placed.
            foreach (GeometryObject geomObj in geomElem)
            {
                if (geomObj is Autodesk.Revit.DB.Mesh)
                {
                    Autodesk.Revit.DB.Mesh mesh = (Autodesk.Revit.DB.Mesh)geomObj;
                    meshes.Add(mesh);
                }
                else if (geomObj is GeometryInstance)
                {
                    GeometryInstance inst = (GeometryInstance)geomObj;
                    foreach (Autodesk.Revit.DB.Mesh me in inst.SymbolGeometry.GetTransformed(inst.Transform).GetMeshes(levelOfDetail))
                    {
                        meshes.Add(me);
                    }
                }
            }

            // Solids are used only when no mesh was found at all. Because the recursive call runs
            // its own fallback, an instance containing only solids already contributes
            // triangulated faces, and then this outer fallback is skipped.
            if (meshes.Count == 0)
            {
                foreach (Autodesk.Revit.DB.Face face in geomElem.GetSolids().SelectMany(x => x.GetFaces()).ToList())
                {
                    Autodesk.Revit.DB.Mesh splitMesh = null;
                    if (null != face)
                    {
                        try
                        {
                            // The same rule as in CurveLoopsTriangulate applies: 1 means the
                            // default triangulation, any other value is passed on, and one retry
                            // with the default follows a failure or null.
                            if (levelOfDetail == 1)
                            {
                                splitMesh = face.Triangulate();
                            }
                            else
                            {
                                splitMesh = face.Triangulate(levelOfDetail);
                            }
                        }
                        catch { }

                        if (splitMesh == null)
                        {
                            try
                            {
                                splitMesh = face.Triangulate();
                            }
                            catch { }
                        }

                        if (splitMesh != null)
                        {
                            meshes.Add(splitMesh);
                        }
                    }
                }
            }
            return meshes;
        }

        public static List<Autodesk.Revit.DB.Mesh> GetMeshes(this Element e, RevitLinkInstance rlink, View view)
        {
            return e.GetMeshes(rlink, view, 1);
        }

        public static List<Autodesk.Revit.DB.Mesh> GetMeshes(this Element e, RevitLinkInstance rlink, View view, double levelOfDetail)
        {
            // ComputeReferences is always on; a view is applied only when one is given, otherwise
            // the options keep their defaults.
            var opt = new Options();
            if (view != null)
            {
                opt.View = view;
            }
            opt.ComputeReferences = true;
            var geomE = e.get_Geometry(opt);
            Autodesk.Revit.DB.Transform totalTransform;

            // For a linked element the geometry is moved by the link's total transform, so the
            // returned meshes are in host-model coordinates.
            if (rlink != null)
            {
                totalTransform = rlink.GetTotalTransform();
                geomE = geomE.GetTransformed(totalTransform);
            }
            var meshes = geomE.GetMeshes(levelOfDetail);

            if (meshes.Count == 0)
            {
                // The fallback takes the element's solid through GetSolid with the same link, so
                // it is expected in the same coordinates as the main path.
                var solid = e.GetSolid(rlink);
                if (solid.IsValid())
                {
                    foreach (Autodesk.Revit.DB.Face face in solid.GetFaces())
                    {
                        Autodesk.Revit.DB.Mesh splitMesh = null;
                        if (null != face)
                        {
                            try
                            {
                                if (levelOfDetail == 1)
                                {
                                    splitMesh = face.Triangulate();
                                }
                                else
                                {
                                    splitMesh = face.Triangulate(levelOfDetail);
                                }
                            }
                            catch { }

                            if (splitMesh == null)
                            {
                                try
                                {
                                    splitMesh = face.Triangulate();
                                }
                                catch { }
                            }

                            if (splitMesh != null)
                            {
                                meshes.Add(splitMesh);
                            }
                        }
                    }
                }
            }

            return meshes;
        }

        public static bool IsValid(this Autodesk.Revit.DB.Face face)
        {
            // A face counts as valid only if it is not null and has at least one edge loop; most
            // helpers here check this before reading loops.
            if (face == null)
            {
                return false;
            }
            if (face.EdgeLoops.IsEmpty)
            {
                return false;
            }
            return true;
        }

        public static string UniqueId(this Autodesk.Revit.DB.Face face)
        {
            // Invalid faces all share the id "0".
            if (face.IsValid() == false)
            {
                return "0";
            }

            // The tessellated points are sorted by X, then Y, then Z before being joined, so the
            // id depends on the point set and not on loop or edge order. The first four bytes of
            // the GUID built from the joined text are read as an Int32 and made non-negative.
            var hash = System.Math.Abs(
                               BitConverter
                               .ToInt32(
                                        string.Concat
                                        ("",(face.Tessellate()
                                        .OrderBy(x=>x[0])
                                        .ThenBy(x=>x[1])
                                        .ThenBy(x=>x[2])
                                        .Select(x=>x.PointTo()).ToList()).Join(""))
                                        .GetGuid().ToByteArray(), 0));
           
                   // The number is passed through PostZero with 8 and cut to its first eight
                   // characters.
                   return hash.ToString().PostZero(8).Substring(0,8);
        }

        /// <summary>
        /// Возвращает расстояние(растояние может быть разным в разных точках) до точки при условии, что оно есть, иначе -1
        /// </summary>
        /// <param name="face"></param>
        /// <param name="pnt"></param>
        /// <returns></returns>
        public static double ProjectDistance(this Autodesk.Revit.DB.Face face, XYZ pnt)
        {
            // Distances are never negative, so -1 marks the case where Revit gives no projection
            // result.
            var res = face.Project(pnt);
            if (res != null)
            {
                return res.XYZPoint.DistanceTo(pnt);
            }
            return -1;
        }

        public static List<EdgeArray> EdgeArrays(this Autodesk.Revit.DB.Face face)
        {
            // Copies the face's edge loops into a list in the same order, one EdgeArray per loop.
            var arrays = new List<EdgeArray>();
            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                arrays.Add(edgeArray);
            }
            return arrays;
        }

        public static SubfaceType? SubfaceType(this Autodesk.Revit.DB.Face face)
        {
            PlanarFace plane = face as PlanarFace;
            if (null != plane)
            {
                // this face is planar, so we can compare its normal.
                double deviationZ = System.Math.Round(plane.Normal().Z, 1);
                if (deviationZ.Equals(-1))
                {
                    return Autodesk.Revit.DB.SubfaceType.Bottom;
                }
                else if (deviationZ.Equals(1))
                {
                    return Autodesk.Revit.DB.SubfaceType.Top;
                }
                else
                {
                    return Autodesk.Revit.DB.SubfaceType.Side;
                }
            }
            else if (face is CylindricalFace)
            {
                // Cylindrical and revolved faces are always Side here, whatever their axis; face
                // types not tested here give null.
                return Autodesk.Revit.DB.SubfaceType.Side;
            }
            else if (face is RevolvedFace)
            {
                return Autodesk.Revit.DB.SubfaceType.Side;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same rounding and cases as SubfaceType, but returns the names as text and
        /// "Other" where that method returns null.
        /// </summary>
        public static string SubfaceTypeToString(this Autodesk.Revit.DB.Face face)
        {
            PlanarFace plane = face as PlanarFace;
            if (null != plane)
            {
                // this face is planar, so we can compare its normal.
                double deviationZ = System.Math.Round(plane.Normal().Z, 1);
                if (deviationZ.Equals(-1))
                {
                    return "Bottom";
                }
                else if (deviationZ.Equals(1))
                {
                    return "Top";
                }
                else
                {
                    return "Side";
                }
            }
            else if (face is CylindricalFace)
            {
                return "Side";
            }
            else if (face is RevolvedFace)
            {
                return "Side";
            }
            else
            {
                return "Other";
            }
        }
    }
}
