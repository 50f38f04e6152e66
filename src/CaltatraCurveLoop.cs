/*
 * Extension methods on Revit CurveLoop, Face and CurveArray that sample grid points inside planar
 * outlines, project points and loops, offset and simplify outlines, measure area, split outlines
 * into triangles and turn outlines into extruded solids. Many operations go through solids: a loop
 * is extruded with ToSolid, combined with a Revit Boolean operation, and the largest face of the
 * result is turned back into a loop with CurveloopBase. Curves() copies a loop's curves into a
 * list and Tessellate() flattens them into vertices; IsValid, Normal and Area act as guards for
 * most other methods. Several paths read ShortCurveTolerance or create arrays through the active
 * document, so an open document is needed. Most failures are caught and reported as null, an empty
 * list or the unchanged input loop.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Quavevia Class CurveLoop.
    /// </summary>
    public static class CaltatraCurveLoop
    {
        /// <summary>
        /// Switch read only by Approximation: when false, Approximation returns a valid loop
        /// unchanged. It is static, so it applies to every caller in the process, and no shown code
        /// assigns it.
        /// </summary>
        private static bool IsApproximationCurveLoop = true;
        /// <summary>
        /// One inch expressed in feet (1/12).
        /// </summary>
        private const double _inch = 1.0 / 12;
        /// <summary>
        /// One sixteenth of an inch in feet (1/12/16 = 1/192); SortCurvesContiguous uses it as the
        /// tolerance for deciding that two curve ends touch.
        /// </summary>
        private const double _sixteenth = 1.0 / 192;
        /// <summary>
        /// Nodes curveloop.
        /// </summary>
        /// <param name="cloop">Source curveloop.</param>
        /// <param name="stepX">Step X (feet).</param>
        /// <param name="stepY">Step Y (feet).</param>
        /// <returns>List nodes.</returns>
        public static List<XYZ> Tessellate(this CurveLoop cloop, double stepX, double stepY)
        {
            // Passes an offset of zero, so every grid point whose probe line hits the outline's
            // face is kept and no distance-from-edge filter is applied.
            return Tessellate(cloop, stepX, stepY, 0);
        }
        /// <summary>
        /// Nodes curveloop with offset.
        /// </summary>
        /// <param name="cloop">Source curveloop.</param>
        /// <param name="stepX">Step X (feet).</param>
        /// <param name="stepY">Step Y (feet).</param>
        /// <param name="offset">Minimum distance.</param>
        /// <returns>List nodes.</returns>
        public static List<XYZ> Tessellate(this CurveLoop cloop, double stepX, double stepY, double offset)
        {
            // Stays empty and is still returned when the loop is planar and its face valid but the
            // loop is not horizontal.
            List<XYZ> cloop_points = new List<XYZ>();

            // A plane is required because Normal, ToFace and the probe direction all depend on it;
            // non-planar loops get an empty list.
            if (cloop.HasPlane())
            {
                IEnumerable<Curve> curves = cloop.Curves();
                // The loop becomes a face of its extruded solid, so containment can be tested by
                // intersecting short probe lines with that face instead of doing a
                // point-in-polygon test.
                Face face = cloop.ToFace();
                XYZ normal = cloop.Normal();
                BoundingBoxXYZ bbox = cloop.GetBoundingBoxXYZ();

                if (face.IsValid())
                {
                    // Only horizontal loops are sampled; other planar loops skip the grid and
                    // return the still-empty list.
                    if (cloop.IsHorizontal())
                    {
                        // curveX is the IsHorizontalX edge with the lowest midpoint Y and curveY
                        // the IsHorizontalY edge with the lowest midpoint X. They anchor the grid
                        // origin to the outline's own bottom and left edges, so nodes line up with
                        // those edges rather than with the bounding box.
                        Curve curveX = curves.Where((x) => x.IsHorizontalX()).OrderBy((x) => x.MidPoint().Y).FirstOrDefault();
                        Curve curveY = curves.Where((x) => x.IsHorizontalY()).OrderBy((x) => x.MidPoint().X).FirstOrDefault();
                        XYZ point = new XYZ();

                        if (curveX != null && curveY != null)
                        {
                            // Origin X is the smallest X among curveX's tessellated points, origin
                            // Y is the smallest Y among curveY's tessellated points, and Z
                            // is the elevation of curveX's first point.
                            double X = curveX.Tessellate().OrderBy((x) => x.X).First().X;
                            double Y = curveY.Tessellate().OrderBy((x) => x.Y).First().Y;
                            double Z = curveX.Tessellate().First().Z;
                            point = new XYZ(X, Y, Z);
                        }
                        else
                        {
                            // Without both anchoring edges the bounding box minimum corner is the
                            // origin.
                            point = bbox.Min;
                        }
                        double bmaxx = bbox.Max.X;
                        double bmaxy = bbox.Max.Y;
                        // The first node is moved one step in X and one in Y away from the origin,
                        // so no node sits on the anchoring edges. Example: origin (0,0), stepX 2,
                        // stepY 3 gives a first node at (2,3).
                        point = point.TransformXY(AnglePlus.Ang0, 0, stepX);
                        point = point.TransformXY(AnglePlus.Ang90, 0, stepY);
                        // start remembers the first node of the current row so every row restarts
                        // at the same X.
                        XYZ start = point;
                        // Strict comparisons keep nodes off the maximum bounding edges. Example:
                        // origin Y 0, stepY 3, bbox max Y 10 gives rows at Y 3, 6 and 9.
                        while (point.Y < bmaxy)
                        {
                            while (point.X < bmaxx)
                            {
                                // A line is built by ToLine from the point along the loop normal
                                // with length CaltatraConverter.ToFt(2) and intersected with the face;
                                // only points whose probe hits the face are kept.
                                if (face.IsIntersecting(point.ToLine(normal, CaltatraConverter.ToFt(2))))
                                {
                                    // With a zero offset every hit is kept without measuring the
                                    // distance to the edges.
                                    if (offset == 0)
                                    {
                                        cloop_points.Add(point);
                                    }
                                    else
                                    {
                                        // distance starts at offset and is lowered to any smaller
                                        // projection distance onto a loop curve, so the point
                                        // survives only if no edge is nearer than offset. Example:
                                        // offset 1 with the nearest edge at 0.6 leaves distance
                                        // 0.6 and drops the point; with the nearest edge at 1.5
                                        // distance stays 1 and the point is kept.
                                        double distance = offset;
                                        foreach (Curve itemcurve in curves)
                                        {
                                            // Project can return null when a curve yields no
                                            // projection; such curves are ignored.
                                            IntersectionResult ir = itemcurve.Project(point);
                                            if (ir != null)
                                            {
                                                if (distance > ir.Distance || distance == -1)
                                                {
                                                    distance = ir.Distance;
                                                    XYZ tmp = ir.XYZPoint;
                                                }
                                            }
                                        }
                                        if (distance >= offset)
                                        {
                                            cloop_points.Add(point);
                                        }
                                    }
                                }
                                // Moves one step along X within the current row.
                                point = point.TransformXY(AnglePlus.Ang0, 0, stepX);
                            }
                            // The next row is derived from the saved row start, not from the last
                            // node, so X is reset and only Y grows by stepY.
                            point = start.TransformXY(AnglePlus.Ang90, 0, stepY);
                            start = point;
                        }
                    }
                    // Returns the collected nodes, which can be empty if no probe hit the face.
                    return cloop_points;
                }
            }
            // Non-planar loops, or loops whose face could not be built, give an empty list.
            return new List<XYZ>();
        }
        /// <summary>
        /// Nodes face with offset.
        /// </summary>
        /// <param name="face">Source face.</param>
        /// <param name="stepX">Step X (feet).</param>
        /// <param name="stepY">Step Y (feet).</param>
        /// <param name="offset">Minimum distance.</param>
        /// <returns>List nodes.</returns>
        public static List<XYZ> Tessellate(this Face face, double stepX, double stepY, double offset)
        {
            // Face counterpart of the loop grid: horizontal planar faces get a rectangular grid
            // and vertical faces get columns of points stacked above their base curve, all
            // filtered by the same probe and edge-distance tests.
            List<XYZ> pts = new List<XYZ>();

            // The edge curves feed the edge-distance filter; normal orients the probe lines and is
            // recomputed per point on cylindrical faces.
            List<Curve> curves = face.GetCurves();
            XYZ normal = face.Normal();

            BoundingBoxXYZ bbox = face.GetBoundingBoxXYZ();

            // Invalid faces give an empty list.
            if (face.IsValid())
            {
                if (face.IsHorizontal())
                {
                    // Among horizontal faces only planar ones are sampled; others return the empty
                    // list.
                    if (face is PlanarFace)
                    {
                        XYZ start = new XYZ();
                        // Unlike the loop overload, the grid origin is always the bounding box
                        // minimum corner, with no anchoring to edges.
                        start = bbox.Min;
                        double bmaxx = bbox.Max.X;
                        double bmaxy = bbox.Max.Y;
                        // The first node is one step in X and one in Y inside the minimum corner,
                        // so nodes never lie on the bounding edges.
                        start = start.TransformXY(AnglePlus.Ang0, 0, stepX);
                        start = start.TransformXY(AnglePlus.Ang90, 0, stepY);
                        // XYpt keeps the start of the current row for resetting X.
                        XYZ XYpt = start;
                        while (start.Y < bmaxy)
                        {
                            while (start.X < bmaxx)
                            {
                                // Containment test: a probe line along the face normal of length
                                // CaltatraConverter.ToFt(2) must intersect the face.
                                if (face.IsIntersecting(start.ToLine(normal, CaltatraConverter.ToFt(2))))
                                {
                                    if (offset == 0)
                                    {
                                        pts.Add(start);
                                    }
                                    else
                                    {
                                        // Edge-distance filter: the point is kept only when no
                                        // edge curve projects closer than offset.
                                        double distance = offset;
                                        foreach (Curve itemcurve in curves)
                                        {
                                            IntersectionResult ir = itemcurve.Project(start);
                                            if (ir != null)
                                            {
                                                if (distance > ir.Distance || distance == -1)
                                                {
                                                    distance = ir.Distance;
                                                    XYZ tmp = ir.XYZPoint;
                                                }
                                            }
                                        }
                                        if (distance >= offset)
                                        {
                                            pts.Add(start);
                                        }
                                    }
                                }
                                start = start.TransformXY(AnglePlus.Ang0, 0, stepX);
                            }
                            // The next row starts from the saved row start moved by stepY.
                            start = XYpt.TransformXY(AnglePlus.Ang90, 0, stepY);
                            XYpt = start;
                        }
                    }
                }
                else if (face.IsVertical())
                {
                    // The base curve is raised by stepY, so the lowest level of points sits one
                    // stepY above the base of the face.
                    Curve basecurve = face.BaseCurve().TransformZ(ZType.Add, stepY);

                    XYZ pt_st = basecurve.StartPoint();
                    XYZ pt_en = basecurve.EndPoint();

                    // Columns stop strictly below the top of the face's bounding box.
                    double max_z = face.GetBoundingBoxXYZ().Max.Z;

                    // Points are taken along the raised base curve with spacing stepX, dropping
                    // any nearer than offset to either end. Example: offset 0.5 drops a point 0.3
                    // from the start.
                    List<XYZ> ptstart = basecurve.Tessellate(stepX).Where((x) => x.DistanceTo(pt_st) >= offset).Where((x) => x.DistanceTo(pt_en) >= offset).ToList();
                    // The base curve center serves as the axis point for radial probe directions
                    // on cylindrical faces.
                    XYZ cnt = basecurve.Center();

                    foreach (XYZ item in ptstart)
                    {
                        // Each column climbs by stepY while below max_z. Example: base at Z 0 and
                        // stepY 1 gives a raised start at Z 1, and with max_z 3.5 the levels are
                        // 1, 2 and 3.
                        for (XYZ ptvertical = item; ptvertical.Z < max_z; ptvertical = ptvertical.TransformZ(ZType.Add, stepY))
                        {
                            if (face is CylindricalFace)
                            {
                                // On a cylindrical face the probe direction is taken from the base
                                // curve center to the current point, so the probe crosses the
                                // curved surface instead of following a single face normal.
                                normal = cnt.ToLine(ptvertical).Direction;
                            }
                            if (face.IsIntersecting(ptvertical.ToLine(normal, CaltatraConverter.ToFt(2))))
                            {
                                if (offset == 0)
                                {
                                    pts.Add(ptvertical);
                                }
                                else
                                {
                                    // Same edge-distance filter as the horizontal case, measured
                                    // against the face's edge curves.
                                    double distance = offset;
                                    foreach (Curve itemcurve in curves)
                                    {
                                        IntersectionResult ir = itemcurve.Project(ptvertical);
                                        if (ir != null)
                                        {
                                            if (distance > ir.Distance || distance == -1)
                                            {
                                                distance = ir.Distance;
                                                XYZ tmp = ir.XYZPoint;
                                            }
                                        }
                                    }
                                    if (distance >= offset)
                                    {
                                        pts.Add(ptvertical);
                                    }
                                }
                            }
                        }
                    }
                }
                // Faces that are neither horizontal nor vertical give an empty list.
                return pts;
            }
            return new List<XYZ>();
        }
        /// <summary>
        /// Create curveloop from curvearray.
        /// </summary>
        /// <param name="array">Curve array.</param>
        /// <returns>New curveloop.</returns>
        public static CurveLoop ToCurveLoop(this CurveArray array)
        {
            // Copies the array's curves in iteration order; CaltatraCurve.ToCurveloop builds the loop,
            // so the curves must already chain end to start.
            List<Curve> curves = new List<Curve>();
            foreach (Curve item in array)
            {
                curves.Add(item);
            }
            return CaltatraCurve.ToCurveloop(curves);
        }
        /// <summary>
        /// Create curveloop from curve and width.
        /// </summary>
        /// <param name="cur">Curve.</param>
        /// <param name="type">Curveloop orientation.</param>
        /// <param name="width">Width curveloop.</param>
        /// <returns>New curveloop.</returns>
        public static CurveLoop ToCurveloop(this Curve cur, CurveLoopOrientation type, double width)
        {
            // XY (flat): a rectangle is built around the chord from the curve's start point to its end
            // point; arcs keep only their endpoints.
            if (type == CurveLoopOrientation.XY)
            {
                // Each corner is an endpoint moved width/2 along the directions ang + 90° and ang
                // − 90°, so the rectangle's total width is width. Example: width 2 puts every
                // corner 1 away from its endpoint.
                XYZ P1 = cur.StartPoint();
                XYZ P2 = cur.EndPoint();
                double ang = cur.Angle();
                XYZ Pb1 = P1.TransformXY(AnglePlus.Ang0, ang + Math.PI / 2, width / 2);
                XYZ Pa1 = P1.TransformXY(AnglePlus.Ang0, ang - Math.PI / 2, width / 2);
                XYZ Pb2 = P2.TransformXY(AnglePlus.Ang0, ang + Math.PI / 2, width / 2);
                XYZ Pa2 = P2.TransformXY(AnglePlus.Ang0, ang - Math.PI / 2, width / 2);

                List<XYZ> pts = new List<XYZ>();
                pts.Add(Pb1);
                pts.Add(Pb2);
                pts.Add(Pa2);
                pts.Add(Pa1);

                // The four lines run Pb1→Pa1→Pa2→Pb2→Pb1, each ending where the next begins, as
                // CurveLoop.Create requires contiguous curves.
                Line l1 = Line.CreateBound(Pb1, Pa1);
                Line l2 = Line.CreateBound(Pa1, Pa2);
                Line l3 = Line.CreateBound(Pa2, Pb2);
                Line l4 = Line.CreateBound(Pb2, Pb1);

                CurveLoop loop = CurveLoop.Create(new List<Curve>()
                {
                    l1,l2,l3,l4
                });

                return loop;
            }
            else
            {
                // Other orientations build a vertical band: a line is copied width/2 up and down
                // along Z. Example: a line at Z 0 with width 1 gives edges at Z 0.5 and −0.5.
                if (cur is Line)
                {
                    Transform outward = Transform.CreateTranslation(width / 2 * XYZ.BasisZ);
                    Transform inward = Transform.CreateTranslation(width / 2 * -XYZ.BasisZ);
                    Line outwardLine = cur.CreateTransformed(outward).ToLine();
                    Line inwardLine = cur.CreateTransformed(inward).ToLine();
                    // The order inward start, inward end, outward end, outward start traces the
                    // band's rectangle without crossing edges.
                    return new List<XYZ>() { inwardLine.StartPoint(), inwardLine.EndPoint(), outwardLine.EndPoint(), outwardLine.StartPoint() }.ToCurveloop();
                }
                else
                {
                    // Non-line curves are thickened by Revit with BasisY as the thickening normal;
                    // any exception from that call reaches the caller.
                    return CurveLoop.CreateViaThicken(cur, width, XYZ.BasisY);
                }
            }
        }
        /// <summary>
        /// Unique Id.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>String unique numbers.</returns>
        public static string UniqueId(this CurveLoop curveloop)
        {
            // Invalid or null loops all share the identifier "0".
            if (!curveloop.IsValid())
            {
                return "0";
            }
            // Every tessellated point is sorted by X, then Y, then Z before joining, so the text,
            // and the hash, does not depend on which curve the loop starts with or its direction.
            // The text is turned into a GUID by McString.GetGuid, its first four bytes are read as
            // an int and the absolute value is kept.
            int hash = Math.Abs((BitConverter.ToInt32(McString.GetGuid(String.Join(",", curveloop.Curves().SelectMany((x) => x.Tessellate()).OrderBy((x) => x[0]).ThenBy((x) => x[1]).ThenBy((x) => x[2]).Select((x) => x.PointTo(';')).ToList())).ToByteArray(), 0)));
            // The number is passed through McString.PostZero with length 8 and cut to eight
            // characters, so the result is always eight characters long.
            return McString.PostZero(hash.ToString(), 8).Substring(0, 8);
        }
        /// <summary>
        /// Project at curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="pnt">Source point.</param>
        /// <param name="curve">Out line.</param>
        /// <returns>Projected point.</returns>
        public static XYZ Project(this CurveLoop curveloop, XYZ pnt, out Curve curve)
        {
            // distance −1 marks "no candidate yet": the first non-null projection is taken, later
            // ones only if strictly closer, so ties keep the earlier curve.
            double distance = -1;
            XYZ point = null;
            curve = null;
            foreach (Curve itemcurve in curveloop.Curves())
            {
                IntersectionResult ir = itemcurve.Project(pnt);
                if (ir != null)
                {
                    if (distance > ir.Distance || distance == -1)
                    {
                        distance = ir.Distance;
                        point = ir.XYZPoint;
                        curve = itemcurve;
                    }
                }
            }
            // Null, with curve null too, when no curve yields a projection, such as for an empty
            // or invalid loop.
            return point;
        }
        /// <summary>
        /// Is Horizontal curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>Boolean.</returns>
        public static bool IsHorizontal(this CurveLoop curveloop)
        {
            // Horizontal means either the normal is almost BasisZ or every vertex has exactly the
            // same Z.
            return curveloop.Normal().IsAlmostEqualTo(XYZ.BasisZ) || curveloop.Tessellate().Select((x) => x.Z).Distinct().Count() == 1;
        }
        /// <summary>
        /// Add line out curveloop.
        /// </summary>
        /// <param name="curveloop">Curveloop horizontal.</param>
        /// <param name="curve">New line.</param>
        /// <returns>Curveloop new.</returns>
        public static CurveLoop AddCurveOut(this CurveLoop curveloop, Curve curve)
        {
            // Only valid, planar, horizontal loops are extended; anything else returns null.
            if (curveloop.IsValid() && curveloop.HasPlane() && curveloop.IsHorizontal())
            {
                // The outline is extruded CaltatraConverter.ToFt(1) upward so it can be unioned with
                // the added piece.
                Solid cloop = curveloop.ToSolid(CaltatraConverter.ToFt(1), XYZ.BasisZ);
                // Both curve ends are moved to the loop's elevation so the added piece lies in the
                // loop's plane.
                double Z = curveloop.Tessellate()[0].Z;
                XYZ start = curve.StartPoint().TransformZ(ZType.MoveTo, Z);
                XYZ end = curve.EndPoint().TransformZ(ZType.MoveTo, Z);
                Curve curvestart;
                // Each end is projected onto its nearest loop edge; the quadrilateral start, end,
                // projected end, projected start bridges the curve to the outline.
                XYZ ptstart = curveloop.Project(start, out curvestart);
                Curve curvend;
                XYZ ptend = curveloop.Project(end, out curvend);
                CurveLoop loop_new = new List<XYZ>() { start, end, ptend, ptstart }.ToCurveloop();
                // When the quadrilateral is not a valid loop the method returns null.
                if (loop_new.IsValid())
                {
                    Solid curved = loop_new.ToSolid(CaltatraConverter.ToFt(1), XYZ.BasisZ);
                    if (curved.IsValid())
                    {
                        // The union's largest face is taken as the combined outline and turned
                        // back into a loop with CurveloopBase.
                        Solid union = cloop.Union(curved);
                        if (union.IsValid())
                        {
                            return union.GetFaces().OrderByDescending((x) => x.Area).First().CurveloopBase();
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Intersect of the outline in curvloop.
        /// </summary>
        /// <param name="curveLoop">Source curveloop.</param>
        /// <param name="outline">Source Outline.</param>
        /// <returns>Boolean.</returns>
        public static bool InOutLine(this CurveLoop curveLoop, Outline outline)
        {
            // Returns false at the first curve that fails Curve.InOutLine; an empty loop returns
            // true.
            foreach (Curve item in curveLoop.Curves())
            {
                if (!item.InOutLine(outline))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Create new clear curveloop.
        /// </summary>
        /// <param name="curveloop">Curveloop open</param>
        /// <returns>New curveloop.</returns>
        public static CurveLoop Overlay(this CurveLoop curveloop)
        {
            // Merges consecutive straight lines that fold back onto each other. n is always the
            // index of the successor of the current curve, ids holds curves already absorbed so
            // they are skipped, and b records whether any merge happened.
            List<Curve> crvs = curveloop.Curves().ToList();
            int n = 1;
            bool b = false;
            List<Curve> lines = new List<Curve>();
            List<string> ids = new List<string>();
            foreach (Curve item in crvs)
            {
                // Curves are identified by their UniqueId text, so a curve whose UniqueId was
                // recorded is not copied again.
                if (!ids.Contains(item.UniqueId()))
                {
                    // The last curve has no successor and is copied as is.
                    if (n < crvs.Count)
                    {
                        Curve nextcrv = crvs[n];

                        if (item is Line && nextcrv is Line)
                        {
                            // Tests whether nextcrv's end lies on item: the distances from item's
                            // start to that end and from that end to item's end add up to item's
                            // length within CaltatraConverter.ToFt(1). Example: item (0,0)→(10,0) and
                            // next (10,0)→(4,0) gives 4 + 6 = 10, a match.
                            if (Math.Abs(item.Length - (item.StartPoint().DistanceTo(nextcrv.EndPoint()) + nextcrv.EndPoint().DistanceTo(item.EndPoint()))) < CaltatraConverter.ToFt(1))
                            {
                                b = true;
                                // When next's start is away from item's start, next is absorbed
                                // and replaced by one line from item's start to next's end.
                                // Example: the pair above becomes (0,0)→(4,0).
                                if (item.StartPoint().DistanceTo(nextcrv.StartPoint()) > CaltatraConverter.ToFt(1))
                                {
                                    ids.Add(nextcrv.UniqueId());
                                    // A merged line must exceed the document's
                                    // ShortCurveTolerance; otherwise both originals are kept.
                                    if (item.StartPoint().DistanceTo(nextcrv.EndPoint()) > McDocument.ActiveDocument.Application.ShortCurveTolerance)
                                    {
                                        lines.Add(Line.CreateBound(item.StartPoint(), nextcrv.EndPoint()));
                                    }
                                    else
                                    {
                                        lines.Add(item);
                                        lines.Add(nextcrv);
                                    }
                                }
                                else if (item.Length > McDocument.ActiveDocument.Application.ShortCurveTolerance)
                                {
                                    // When next starts at item's start, item itself is kept if it
                                    // is long enough.
                                    lines.Add(item);
                                }
                                else if (lines.Count > 0)
                                {
                                    // A too-short item is dropped and the last output line is
                                    // stretched to next's end instead.
                                    lines[lines.Count - 1] = Line.CreateBound(lines[lines.Count - 1].StartPoint(), nextcrv.EndPoint());
                                }
                            }
                            else if (Math.Abs(nextcrv.Length - (nextcrv.StartPoint().DistanceTo(item.StartPoint()) + item.StartPoint().DistanceTo(nextcrv.EndPoint()))) < CaltatraConverter.ToFt(1))
                            {
                                // Second test: item's start lies on nextcrv, meaning the next line
                                // runs back through item's start.
                                b = true;
                                if (item.StartPoint().DistanceTo(nextcrv.StartPoint()) > CaltatraConverter.ToFt(1))
                                {
                                    ids.Add(nextcrv.UniqueId());
                                    if (item.StartPoint().DistanceTo(nextcrv.EndPoint()) > McDocument.ActiveDocument.Application.ShortCurveTolerance)
                                    {
                                        lines.Add(Line.CreateBound(item.StartPoint(), nextcrv.EndPoint()));
                                    }
                                    else
                                    {
                                        lines.Add(item);
                                        lines.Add(nextcrv);
                                    }
                                }
                                else if (item.Length > McDocument.ActiveDocument.Application.ShortCurveTolerance)
                                {
                                    lines.Add(item);
                                }
                                else if (lines.Count > 0)
                                {
                                    lines[lines.Count - 1] = Line.CreateBound(lines[lines.Count - 1].StartPoint(), nextcrv.EndPoint());
                                }
                            }
                            else
                            {
                                // Pairs that do not overlap are copied unchanged.
                                lines.Add(item);
                            }
                        }
                        else
                        {
                            lines.Add(item);
                        }
                    }
                    else
                    {
                        lines.Add(item);
                    }
                }
                // n advances for every curve, skipped ones included, so it stays aligned with the
                // successor.
                n++;
            }
            if (b)
            {
                // Only rebuilt when a merge happened; otherwise the input loop is returned
                // unchanged.
                return lines.ToList().ToCurveloop();
            }
            else
            {
                return curveloop;
            }
        }
        /// <summary>
        /// Polygon resolution tessellate and calculate center.
        /// </summary>
        /// <param name="cloop">Source curveloop.</param>
        /// <returns>Center points.</returns>
        public static XYZ Center3Points(this CurveLoop cloop)
        {
            // Takes the largest triangle of the triangulation and returns Center3Points of its
            // three vertices; First throws when the triangulation is empty.
            return cloop.Triangulate().OrderByDescending((x) => x.Area()).First().Tessellate().Center3Points();
        }
        /// <summary>
        /// List curveloops triangulated.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>s</returns>
        public static IEnumerable<CurveLoop> Triangulate(this CurveLoop curveloop)
        {
            // Level 1 selects Face.Triangulate without a detail argument.
            return curveloop.Triangulate(1);
        }
        /// <summary>
        /// Triangulate curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="levelOfDetail">팩터를 자세히 설명하는 숫자: 1(낮음), 2(중간), 3(높음), 4(최대).</param>
        /// <returns>Curveloop.</returns>
        public static IEnumerable<CurveLoop> Triangulate(this CurveLoop curveloop, double levelOfDetail)
        {
            // A loop with exactly three vertices is already a triangle and is returned alone.
            if (curveloop.Tessellate().Count == 3)
            {
                return new List<CurveLoop>() { curveloop };
            }

            IList<CurveLoop> triangulates = new List<CurveLoop>();
            Face face = null;

            try
            {
                // The face of the extruded loop whose normal matches the loop normal within 1e-2
                // is its end cap; First throws when none matches, sending control to the catch.
                XYZ loop_normal = curveloop.Normal();
                Solid block = curveloop.ToSolid();
                if (block.IsValid())
                {
                    List<Face> faces = block.GetFaces().ToList();
                    if (faces.Count > 0)
                    {
                        face = faces.Where((x) => x.Normal().IsAlmostEqualTo(loop_normal, 1e-2)).First();
                    }
                }
            }
            catch
            {
                // Fallback after any exception: re-extrude and take the first face of the solid.
                Solid block = curveloop.ToSolid();
                if (block.IsValid() && block.GetFaces().ToList().Count > 0)
                {
                    face = block.GetFaces()[0];
                }
            }

            // Also covers the case where the solid was invalid inside the try, which leaves face
            // null without an exception.
            if (face == null)
            {
                Solid block = curveloop.ToSolid();
                if (block.IsValid() && block.GetFaces().ToList().Count > 0)
                {
                    face = block.GetFaces()[0];
                }
            }

            if (face != null)
            {
                Mesh mesh = null;
                try
                {
                    // Level 1 uses the default triangulation; any other value is passed to
                    // Face.Triangulate as given.
                    if (levelOfDetail == 1)
                    {
                        mesh = face.Triangulate();
                    }
                    else
                    {
                        mesh = face.Triangulate(levelOfDetail);
                    }
                }
                catch
                {
                }

                // A failed or null detailed triangulation is retried with the default call.
                if (mesh == null)
                {
                    try
                    {
                        mesh = face.Triangulate();
                    }
                    catch
                    {
                    }
                }
                if (mesh != null)
                {
                    // Each mesh triangle becomes a three-sided loop; a triangle whose loop cannot
                    // be built is skipped by the empty catch.
                    for (var i = 0; i < mesh.NumTriangles; ++i)
                    {
                        try
                        {
                            MeshTriangle triangle = mesh.get_Triangle(i);

                            CurveLoop loop = new List<XYZ> { triangle.get_Vertex(0), triangle.get_Vertex(1), triangle.get_Vertex(2) }.ToCurveloop();
                            if (loop != null)
                            {
                                triangulates.Add(loop);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                // The result can be empty when no mesh could be made.
                return triangulates;
            }
            else
            {
                // With no face at all, the first three vertices form one triangle, or an empty
                // list if that triangle is invalid.
                List<XYZ> tess_curveloop = curveloop.Tessellate();

                if (tess_curveloop.Count >= 3)
                {
                    CurveLoop loop = new List<XYZ>()
                            {
                                tess_curveloop[0],
                                tess_curveloop[1],
                                tess_curveloop[2]
                            }.ToCurveloop();
                    if (loop.IsValid())
                    {
                        return new List<CurveLoop>() { loop };
                    }
                    else
                    {
                        return new List<CurveLoop>() { };
                    }
                }
            }
            // Null when no face was found and the loop has fewer than three vertices, so callers
            // must handle null as well as empty lists.
            return null;
        }
        /// <summary>
        /// Approximate curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="delta">Tolerance (feet).</param>
        /// <returns>Curveloop new.</returns>
        public static CurveLoop Approximation(this CurveLoop curveloop, double delta)
        {
            // Invalid or null loops give null, unlike the other failure paths, which return the
            // input.
            if (!curveloop.IsValid())
            {
                return null;
            }

            if (!IsApproximationCurveLoop)
            {
                return curveloop;
            }

            // A delta of zero means the document's ShortCurveTolerance.
            if (delta == 0)
            {
                delta = McDocument.ActiveDocument.Application.ShortCurveTolerance;
            }
            try
            {
                List<Curve> curves = curveloop.Curves().ToList();

                // Work is done only when some curve is shorter than delta or the last end lies
                // within delta of the first start; for a closed loop that gap is zero, so the
                // second test holds for any positive delta.
                if (curves.Where((x) => x.Length < delta).Count() > 0 || curves[curves.Count - 1].EndPoint().DistanceTo(curves[0].StartPoint()) < delta)
                {
                    List<Curve> curveloop_new = new List<Curve>();
                    // prev_end is the end of the last kept line, so the next kept line starts
                    // there and bridges over dropped short lines.
                    XYZ prev_end = curves[0].StartPoint();

                    foreach (Curve curve in curves)
                    {
                        if (curve is Line line)
                        {
                            XYZ next_p = curve.EndPoint();

                            if (curve.Length >= delta)
                            {
                                curveloop_new.Add(Line.CreateBound(prev_end, next_p));
                                prev_end = next_p;
                            }
                        }
                        else
                        {
                            // Non-line curves are appended as is.
                            curveloop_new.Add(curve);
                            prev_end = curve.EndPoint();
                        }
                    }

                    // Any gap between the last end and the first start is closed: a first line is
                    // rebuilt from the last end, otherwise the last curve is replaced by a line
                    // from its start to the first start.
                    if (curveloop_new[0].StartPoint().DistanceTo(curveloop_new.Last().EndPoint()) > 0)
                    {
                        if (curveloop_new[0] is Line)
                        {
                            curveloop_new[0] = Line.CreateBound(curveloop_new.Last().EndPoint(), curveloop_new[0].EndPoint());
                        }
                        else
                        {
                            curveloop_new[curveloop_new.Count - 1] = Line.CreateBound(curveloop_new.Last().StartPoint(), curveloop_new[0].StartPoint());
                        }
                    }
                    CurveLoop cloop_new = curveloop_new.ToCurveloop();
                    if (cloop_new.IsValid())
                    {
                        // The original area is the reference for accepting a simplified loop.
                        double area = curveloop.Area();
                        //Validate arcs
                        if (cloop_new.Curves().Where((x) => x is Arc).Count() == 0)
                        {
                            // Only arc-free loops get the vertex-thinning pass; the first vertex
                            // is repeated at the end so the closing edge is tested too.
                            List<XYZ> points = cloop_new.Tessellate();
                            points.Add(points[0]);

                            XYZ ptstart = points[0];

                            bool b = true;
                            int n = 1;

                            List<XYZ> lst = new List<XYZ>() { ptstart };

                            // Walks the vertices: points[n] is removed when it lies almost on the
                            // straight path from ptstart to points[n+1] (the two legs add up to
                            // the direct distance within prof) and then the new points[n] is
                            // tested, otherwise it is kept and becomes ptstart. Example: ptstart
                            // (0,0), points[n] (5,0.0001), next (10,0) gives |10 − 10.000000002| <
                            // prof, so it is removed.
                            while (b)
                            {
                                if (points.Count > n + 1)
                                {
                                    // The collinearity allowance is CaltatraConverter.ToFt(1), widened
                                    // to CaltatraConverter.ToFt(5) when both legs are longer than
                                    // CaltatraConverter.ToFt(500).
                                    double prof = CaltatraConverter.ToFt(1);
                                    if (ptstart.DistanceTo(points[n]) > CaltatraConverter.ToFt(500) & points[n].DistanceTo(points[n + 1]) > CaltatraConverter.ToFt(500))
                                    {
                                        prof = CaltatraConverter.ToFt(5);
                                    }

                                    if (Math.Abs(ptstart.DistanceTo(points[n + 1]) - (ptstart.DistanceTo(points[n]) + points[n].DistanceTo(points[n + 1]))) < prof)
                                    {
                                        points[n] = null;
                                        points = points.Where((x) => x != null).ToList();
                                    }
                                    else
                                    {
                                        lst.Add(points[n]);
                                        ptstart = points[n];
                                        n++;
                                    }
                                }
                                else
                                {
                                    b = false;
                                }
                            }

                            // The thinned loop needs at least three vertices and an area drop
                            // below CaltatraConverter.ToFt2(1e-6) to be returned.
                            if (lst.Count > 2)
                            {
                                CurveLoop curveloop_lst = lst.ToCurveloop();
                                if (curveloop_lst.IsValid() && area - curveloop_lst.Area() < CaltatraConverter.ToFt2(1e-6))
                                {
                                    return curveloop_lst;
                                }
                            }
                        }

                        // Otherwise the loop without short lines is returned if it passes the same
                        // area test.
                        if (area - cloop_new.Area() < CaltatraConverter.ToFt2(1e-6))
                        {
                            return cloop_new;
                        }
                    }
                }
            }
            catch
            {
            }

            // Any exception or failed check leaves the input loop as the result.
            return curveloop;
        }
        /// <summary>
        /// Offset curveloop horizontal.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="offset">Offset (feet)</param>
        /// <returns>New curveloop offset.</returns>
        public static CurveLoop Offset(this CurveLoop curveloop, double offset)
        {
            // Invalid loops, loops with fewer than three vertices and non-planar loops all give
            // null.
            if (curveloop.IsValid())
            {
                if (curveloop.Tessellate().Count < 3)
                {
                    return null;
                }
                XYZ normal = curveloop.Normal();
                double area = curveloop.Area();
                if (!normal.IsAlmostEqualTo(XYZ.Zero))
                {
                    // Inward offsets are refused when any edge is shorter than twice the offset
                    // plus CaltatraConverter.ToFt(1). Example: offset −0.5 refuses loops with an edge
                    // shorter than 1 + CaltatraConverter.ToFt(1). A tiny area with offset exactly
                    // −CaltatraConverter.ToFt(1) is refused too.
                    if (offset < 0)
                    {
                        if (area < 1e-4 & offset == -CaltatraConverter.ToFt(1))
                        {
                            return null;
                        }
                        if (curveloop.Curves().Where((x) => x.Length < (offset * -2 + CaltatraConverter.ToFt(1))).Count() > 0)
                        {
                            return null;
                        }
                    }
                    // Which side CreateViaOffset moves to depends on the loop direction, so the
                    // area decides: a positive offset must grow the loop and a negative one shrink
                    // it, and otherwise the offset is redone with the opposite sign. Example:
                    // offset 1 that shrinks the loop is redone as −1, which grows it.
                    CurveLoop cloop_offset = CurveLoop.CreateViaOffset(curveloop, offset, normal);
                    double area_of = cloop_offset.Area();
                    if (offset > 0)
                    {
                        if (cloop_offset.IsValid())
                        {
                            if (area_of > area)
                            {
                                return cloop_offset;
                            }
                            else
                            {
                                return CurveLoop.CreateViaOffset(curveloop, -offset, normal);
                            }
                        }
                    }
                    else
                    {
                        if (cloop_offset.IsValid())
                        {
                            if (area_of < area)
                            {
                                return cloop_offset;
                            }
                            else
                            {
                                return CurveLoop.CreateViaOffset(curveloop, -offset, normal);
                            }
                        }
                    }
                }
            }
            // An invalid offset loop also gives null.
            return null;
        }

        /// <summary>
        /// Divide curveloop in 2 by elevation.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="faceTopBottom">Bottom face.</param>
        /// <returns>2 CurveLoops.</returns>
        public static IEnumerable<CurveLoop> GetCurveloopsSideDivideElev(this CurveLoop curveloop, CurveLoop faceTopBottom)
        {
            // Splits the loop by the plane of faceTopBottom: that loop is widened by
            // CaltatraConverter.ToFt(10000) and extruded CaltatraConverter.ToFt(10000) each way, and
            // intersecting the loop's solid with each extrusion yields the part above and the part
            // below. Parts above are listed before parts below.
            Solid cloop = curveloop.ToSolid();

            faceTopBottom = faceTopBottom.Offset(CaltatraConverter.ToFt(10000));

            Solid loopTop = faceTopBottom.ToSolid(CaltatraConverter.ToFt(10000));
            Solid loopDown = faceTopBottom.ToSolid(CaltatraConverter.ToFt(-10000));
            XYZ normal = curveloop.Normal();

            List<CurveLoop> curveloops = new List<CurveLoop>();

            if (cloop.IsIntersecting(loopTop))
            {
                loopTop = cloop.Intersect(loopTop);
                // The intersection face matching the loop normal within 1e-4 is the clipped
                // outline; the largest one is taken, and when none exists the list built so far is
                // returned.
                Face facetop = loopTop.GetFaces().Where((x) => x.Normal().IsAlmostEqualTo(normal, 1e-4)).OrderByDescending((x) => x.Area).FirstOrDefault();
                if (null == facetop)
                {
                    return curveloops;
                }
                // Faces with more than three vertices are split into triangles; a failed
                // triangulation adds nothing.
                if (facetop.Tessellate().Count > 3)
                {
                    Mesh mesh = null;
                    try
                    {
                        mesh = facetop.Triangulate();
                    }
                    catch
                    {
                    }
                    if (mesh != null)
                    {
                        for (var i = 0; i < mesh.NumTriangles; ++i)
                        {
                            MeshTriangle triangle = mesh.get_Triangle(i);

                            List<XYZ> points = new List<XYZ> { triangle.get_Vertex(0), triangle.get_Vertex(1), triangle.get_Vertex(2) };
                            curveloops.Add(points.ToCurveloop());
                        }
                    }
                }
                else
                {
                    // A triangular face is returned as its first edge loop.
                    curveloops.Add(facetop.GetEdgesAsCurveLoops()[0]);
                }
            }

            if (cloop.IsIntersecting(loopDown))
            {
                loopDown = cloop.Intersect(loopDown);

                // The lower part is taken the same way as the upper part.
                Face facedown = loopDown.GetFaces().Where((x) => x.Normal().IsAlmostEqualTo(normal, 1e-4)).OrderByDescending((x) => x.Area).FirstOrDefault();
                if (null == facedown)
                {
                    return curveloops;
                }

                if (facedown.Tessellate().Count > 3)
                {
                    Mesh mesh = null;
                    try
                    {
                        mesh = facedown.Triangulate();
                    }
                    catch
                    {
                    }
                    if (mesh != null)
                    {
                        for (var i = 0; i < mesh.NumTriangles; ++i)
                        {
                            MeshTriangle triangle = mesh.get_Triangle(i);

                            List<XYZ> points = new List<XYZ> { triangle.get_Vertex(0), triangle.get_Vertex(1), triangle.get_Vertex(2) };
                            curveloops.Add(points.ToCurveloop());
                        }
                    }
                }
                else
                {
                    curveloops.Add(facedown.GetEdgesAsCurveLoops()[0]);
                }
            }

            // When neither side intersected, the original loop is returned alone.
            if (curveloops.Count > 0)
            {
                return curveloops;
            }

            return new List<CurveLoop>() { curveloop };
        }
        /// <summary>
        /// Project curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>Curveloop new projected.</returns>
        public static CurveLoop Project(this CurveLoop curveloop)
        {
            // A non-horizontal loop is flattened onto the elevation of its lowest vertex; a
            // horizontal loop is returned unchanged.
            if (!curveloop.IsHorizontal())
            {
                double z_projected = curveloop.Tessellate().Select((x) => x.Z).Min();
                return curveloop.Project(z_projected);
            }

            return curveloop;
        }
        /// <summary>
        /// Project curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="z_projected">Elevation projected.</param>
        /// <returns>Curveloop new projected.</returns>
        public static CurveLoop Project(this CurveLoop curveloop, double z_projected)
        {
            // Non-horizontal loops are rebuilt from their vertices at z_projected, which turns
            // arcs into straight segments; horizontal loops are moved by the Z difference and keep
            // their curve types. Example: a horizontal loop at Z 3 projected to 0 is moved by −3.
            if (!curveloop.IsHorizontal())
            {
                return curveloop.Tessellate().Select((x) => new XYZ(x.X, x.Y, z_projected)).ToList().ToCurveloop();
            }
            return curveloop.Transform(MoveType.Z, z_projected - curveloop.Tessellate()[0].Z);
        }
        /// <summary>
        /// Offset curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="offset">Offset (feet)</param>
        /// <param name="Normal">Normal curveloop.</param>
        /// <returns>New curveloop offset.</returns>
        public static CurveLoop Offset(this CurveLoop curveloop, double offset, XYZ Normal)
        {
            // Unlike the single-argument Offset, no area check corrects the offset direction;
            // invalid loops give null.
            if (curveloop.IsValid())
            {
                return CurveLoop.CreateViaOffset(curveloop, offset, Normal);
            }
            return null;
        }
        /// <summary>
        /// Transformed curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="transform">Source transform.</param>
        /// <returns>New curveloop transformed.</returns>
        public static CurveLoop CreateTransformed(this CurveLoop curveloop, Transform transform)
        {
            // Revit builds the transformed copy; the input loop is not changed.
            return CurveLoop.CreateViaTransform(curveloop, transform);
        }
        /// <summary>
        /// Project at curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="pnt">Source point.</param>
        /// <returns>Projected point.</returns>
        public static XYZ Project(this CurveLoop curveloop, XYZ pnt)
        {
            // Nearest point on any loop curve, using the same −1 sentinel; null when no curve
            // yields a projection.
            double distance = -1;
            XYZ point = null;
            foreach (Curve itemcurve in curveloop.Curves())
            {
                IntersectionResult ir = itemcurve.Project(pnt);
                if (ir != null)
                {
                    if (distance > ir.Distance || distance == -1)
                    {
                        distance = ir.Distance;
                        point = ir.XYZPoint;
                    }
                }
            }
            return point;
        }
        /// <summary>
        /// Distance projected curveloop.
        /// </summary>
        /// <param name="Curveloop">Source curveloop.</param>
        /// <param name="pnt">Source point.</param>
        /// <returns>Distance minimal.</returns>
        public static double ProjectDistance(this CurveLoop Curveloop, XYZ pnt)
        {
            // Returns −1 when no curve yields a projection, for example for an empty or invalid
            // loop.
            double distance = -1;
            foreach (Curve itemcurve in Curveloop.Curves())
            {
                IntersectionResult ir = itemcurve.Project(pnt);
                if (ir != null)
                {
                    if (distance > ir.Distance || distance == -1)
                    {
                        distance = ir.XYZPoint.DistanceTo(pnt);
                    }
                }
            }
            return distance;
        }
        /// <summary>
        /// Project curveloop at plan.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="plan">Source plan.</param>
        /// <returns>New curveloop projected at plan.</returns>
        public static CurveLoop Project(this CurveLoop curveloop, Autodesk.Revit.DB.Plane plan)
        {
            // Each curve is projected onto the plane on its own; curves whose projection is null
            // are dropped before the loop is rebuilt.
            return curveloop.Curves().Select((x) => x.Project(plan)).Where((x) => x != null).ToList().ToCurveloop();
        }
        /// <summary>
        /// Project curveloop at plan.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="planlineXY">Line XY reference plan.</param>
        /// <returns>New curveloop prjected at plan.</returns>
        public static CurveLoop Project(this CurveLoop curveloop, Line planlineXY)
        {
            //Offset line for points are visor.
            Line lin = planlineXY.Offset(CaltatraConverter.ToFt(10));
            // Every tessellated vertex is projected onto the offset reference line, points within
            // CaltatraConverter.ToFt(1) of each other are merged by Distinct, and the rest are joined
            // into a loop.
            return curveloop.Curves().SelectMany((x) => x.Tessellate()).Select((x) => x.Project(lin)).ToList().Distinct(CaltatraConverter.ToFt(1)).ToCurveloop();
        }
        /// <summary>
        /// Calculate area curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>Area (feet2).</returns>
        public static double Area(this CurveLoop curveloop)
        {
            // Invalid or null loops have area 0.
            if (curveloop.IsValid())
            {
                double size = 1;
                List<Curve> lss = curveloop.Curves().ToList();
                // A loop of exactly two lines has its computed area doubled.
                if (lss.Count == 2 & lss.Where((x) => x is Line).Count() == 2)
                {
                    size = 2;
                }
                try
                {
                    // An open loop is closed first; if closing throws, the area is read from the
                    // first face of the loop's extrusion instead.
                    curveloop = curveloop.Closed();
                }
                catch
                {
                    try
                    {
                        Solid block = curveloop.ToSolid();
                        if (block.IsValid())
                        {
                            return block.GetFaces()[0].Area;
                        }
                    }
                    catch
                    {
                    }
                }
                // Revit's IFC exporter utility computes the area of the single loop, scaled by
                // size.
                return Autodesk.Revit.DB.IFC.ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop>(1) { curveloop }) * size;
            }
            return 0;
        }
        /// <summary>
        /// Closed curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>Closed curveloop.</returns>
        public static CurveLoop Closed(this CurveLoop curveloop)
        {
            // Open loops get a closing line from the last end to the first start; closed loops are
            // returned unchanged.
            if (curveloop.IsOpen())
            {
                CurveLoop cl = new CurveLoop();
                List<Curve> curves = curveloop.Curves().ToList();
                try
                {
                    // Line.CreateBound throws when the two points are too close together; then the
                    // catch sorts the curves into a chain and appends them one by one, and an
                    // Append failure reaches the caller.
                    Curve crv = Line.CreateBound(curves.Last().EndPoint(), curves[0].StartPoint());
                    curves.Add(crv);
                    cl = curves.ToCurveloop();
                }
                catch { 
                    SortCurvesContiguous(curves);
                    foreach (Curve item in curves)
                    {
                        cl.Append(item);
                    }
                }
                return cl;
            }
            return curveloop;
        }
        /// <summary>
        /// Arranges a list of curves to be in sequential order, dictated by how their endpoints coincide within the tolerance.
        /// </summary>
        /// <param name="curves">Parameter curves</param>
        private static void SortCurvesContiguous(IList<Curve> curves)
        {
            // Greedy chaining: for each position ii, later curves are searched for one whose
            // start, or else end, lies within 1/16 inch of curve ii's end, and it is moved to ii +
            // 1. Example: [A 0→1, C 2→3, B 1→2] becomes [A, B, C] after B is swapped into second
            // place. Curves with no match stay where they are.
            int size = curves.Count;
            for (int ii = 0; ii < size; ii++)
            {
                XYZ endPoint = curves[ii].GetEndPoint(1);
                for (int jj = ii + 1; jj < size; jj++)
                {
                    XYZ startPoint = curves[jj].GetEndPoint(0);
                    if (_sixteenth > startPoint.DistanceTo(endPoint))
                    {
                        // we are done if jj uis already (ii+1)
                        if (ii + 1 == jj)
                        {
                            break;
                        }

                        // swap jj and (ii+1)
                        Curve tempCurve = curves[ii + 1];
                        curves[ii + 1] = curves[jj];
                        curves[jj] = tempCurve;
                        break;
                    }
                    // A match at the far end means the curve runs backwards, so it is reversed to
                    // keep the chain direction.
                    XYZ end = curves[jj].GetEndPoint(1);
                    if (_sixteenth > end.DistanceTo(endPoint))
                    {
                        // we are done flipping if jj uis already (ii+1)
                        if (ii + 1 == jj)
                        {
                            curves[ii + 1] = curves[jj].CreateReversed();
                            break;
                        }

                        // swap jj and (ii+1) and flip after swap
                        Curve tempCurve = curves[ii + 1];
                        curves[ii + 1] = curves[jj].CreateReversed();
                        curves[jj] = tempCurve;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Property IEnumerable Curves.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>List curves.</returns>
        public static IEnumerable<Curve> Curves(this CurveLoop curveloop)
        {
            // Invalid or null loops give an empty list, which most methods here then treat as a
            // loop with no curves.
            if (curveloop.IsValid())
            {
                CurveLoopIterator iterator = curveloop.GetCurveLoopIterator();
                List<Curve> lst = new List<Curve>();
                // The iterator is reset before reading, and each curve is cloned before being
                // returned.
                iterator.Reset();
                while (iterator.MoveNext())
                {
                    lst.Add(iterator.Current.Clone());
                }
                return lst;
            }
            return new List<Curve>();
        }
        /// <summary>
        /// CurveArray from curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>New CurveArray.</returns>
        public static CurveArray GetCurveArray(this CurveLoop curveloop)
        {
            // Needs the active document to create the array; the loop is enumerated directly and
            // each curve is cloned into the array.
            CurveArray curvearray = McDocument.ActiveDocument.Application.Create.NewCurveArray();
            foreach (Curve item in curveloop)
            {
                curvearray.Append(item.Clone());
            }
            return curvearray;
        }
        /// <summary>
        /// Face from curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>New curveloop.</returns>
        public static Face ToFace(this CurveLoop curveloop)
        {
            // The loop is extruded along its normal, so the cap lying in the loop's own plane has
            // the outward normal opposite to the loop normal; that cap is chosen, with the first
            // face as fallback, and null is returned when the solid is invalid.
            Solid block = curveloop.ToSolid();
            XYZ norm = curveloop.Normal();
            if (block.IsValid())
            {
                Face face = block.GetFaces().Where((x) => x.Normal().Negate().IsAlmostEqualTo(norm, 1e-4)).FirstOrDefault();
                if (face != null)
                {
                    return face;
                }
                return block.GetFaces()[0];
            }
            return null;
        }
        /// <summary>
        /// Union 2 curveloops.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="loop2">Source curveloop 2.</param>
        /// <returns>New curveloop.</returns>
        public static CurveLoop Union(this CurveLoop curveloop, CurveLoop loop2)
        {
            // Both loops must be planar; the non-short-circuit & evaluates both checks.
            if (curveloop.HasPlane() & loop2.HasPlane())
            {
                if (curveloop.Normal().IsAlmostEqualTo(loop2.Normal(), 1e-4))
                {
                    // Same normals: both are extruded CaltatraConverter.ToFt(1) the same way,
                    // unioned, and the largest face becomes the result loop.
                    return curveloop.ToSolid(CaltatraConverter.ToFt(1)).Union(loop2.ToSolid(CaltatraConverter.ToFt(1))).
                               GetFaces().OrderByDescending((x) => x.Area).
                               First().CurveloopBase();
                }
                if (curveloop.Normal().Negate().IsAlmostEqualTo(loop2.Normal(), 1e-4))
                {
                    // Opposite normals: the negative height makes ToSolid extrude the first loop
                    // along its negated normal, so both solids go the same way before the union.
                    return curveloop.ToSolid(CaltatraConverter.ToFt(-1)).Union(loop2.ToSolid(CaltatraConverter.ToFt(1))).
                               GetFaces().OrderByDescending((x) => x.Area).
                               First().CurveloopBase();
                }
            }
            // Non-planar loops, or normals neither parallel nor opposite, give null.
            return null;
        }
        /// <summary>
        /// Intersect 2 curveloops.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="loop2">Source curveloop 2.</param>
        /// <returns>New curveloop.</returns>
        public static CurveLoop Intersect(this CurveLoop curveloop, CurveLoop loop2)
        {
            // Only loops with the same normal are intersected; opposite normals give null, unlike
            // Union.
            if (curveloop.HasPlane() & loop2.HasPlane())
            {
                if (curveloop.Normal().IsAlmostEqualTo(loop2.Normal(), 1e-4))
                {
                    // Both loops are extruded CaltatraConverter.ToFt(1) and the largest face of their
                    // common solid becomes the result.
                    return curveloop.ToSolid(CaltatraConverter.ToFt(1)).Intersect(loop2.ToSolid(CaltatraConverter.ToFt(1))).
                        GetFaces().OrderByDescending((x) => x.Area).
                        First().CurveloopBase();
                }
            }
            return null;
        }
        /// <summary>
        /// Difference between curveloops.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="loop2">Source curveloop 2.</param>
        /// <returns>New curveloop.</returns>
        public static CurveLoop Difference(this CurveLoop curveloop, CurveLoop loop2)
        {
            // The second loop's extrusion is subtracted from the first's, and the largest
            // remaining face becomes the result.
            if (curveloop.HasPlane() & loop2.HasPlane())
            {
                if (curveloop.Normal().IsAlmostEqualTo(loop2.Normal(), 1e-4))
                {
                    return curveloop.ToSolid(CaltatraConverter.ToFt(1)).Difference(loop2.ToSolid(CaltatraConverter.ToFt(1))).
                        GetFaces().OrderByDescending((x) => x.Area).
                        First().CurveloopBase();
                }
            }
            return null;
        }
        /// <summary>
        /// Reverse a curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>New Curveloop.</returns>
        public static CurveLoop CreateReversed(this CurveLoop curveloop)
        {
            // The curve order is reversed and each curve is flipped, so the chain stays contiguous
            // with opposite direction. Example: p→q, q→r becomes r→q, q→p.
            IEnumerable<Curve> lcurves = curveloop.Curves();
            lcurves = lcurves.Reverse();
            List<Curve> curves = new List<Curve>();
            foreach (Curve item in lcurves)
            {
                curves.Add(item.CreateReversed());
            }
            return curves.ToCurveloop();
        }
        /// <summary>
        /// Solid from curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>New Solid.</returns>
        public static Solid ToSolid(this CurveLoop curveloop)
        {
            // Default extrusion of CaltatraConverter.ToFt(1) along the loop normal.
            return curveloop.ToSolid(CaltatraConverter.ToFt(1));
        }

        /// <summary>
        /// Solid from curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="h">Extrusion height (feet).</param>
        /// <param name="normal">Extrusion direction.</param>
        /// <returns>New Solid.</returns>
        public static Solid ToSolid(this CurveLoop curveloop, double h, XYZ normal)
        {
            // The direction comes from normal and the sign of h is ignored; a failed extrusion is
            // retried once on the Overlay of the loop, and null is returned if both fail.
            try
            {
                return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { curveloop }, normal, Math.Abs(h));
            }
            catch
            {
                try
                {
                    return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { curveloop.Overlay() }, normal, Math.Abs(h));
                }
                catch
                {
                }
            }
            return null;
        }

        internal static Solid ToSolid(this CurveLoop curveloop, bool both)
        {
            // The loop is moved CaltatraConverter.ToFt(1) against its normal and extruded
            // CaltatraConverter.ToFt(2) along it, so the solid spans both sides of the original plane
            // equally. Example: a plane at Z 0 with normal +Z gives a solid from
            // −CaltatraConverter.ToFt(1) to +CaltatraConverter.ToFt(1).
            Transform up = Transform.CreateTranslation(CaltatraConverter.ToFt(1) * curveloop.Normal().Negate());
            return curveloop.CreateTransformed(up).ToSolid(CaltatraConverter.ToFt(2));
        }

        /// <summary>
        /// Solid from curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <param name="h">Extrusion height (feet).</param>
        /// <returns>New Solid.</returns>
        public static Solid ToSolid(this CurveLoop curveloop, double h)
        {
            // A zero normal means no plane, and null is returned.
            XYZ normal = curveloop.Normal();
            if (!normal.IsAlmostEqualTo(XYZ.Zero))
            {
                // A negative height extrudes against the normal by the same amount.
                if (h < 0)
                {
                    normal = normal.Negate();
                }
                try
                {
                    return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { curveloop }, normal, Math.Abs(h));
                }
                catch
                {
                    try
                    {
                        // The retry uses the loop after Overlay has merged folded-back lines.
                        return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { curveloop.Overlay() }, normal, Math.Abs(h));
                    }
                    catch
                    {
                    }
                }
                return null;
            }
            else { return null; }
        }
        /// <summary>
        /// IsValid curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>Boolean.</returns>
        public static bool IsValid(this CurveLoop curveloop)
        {
            // False for null and for Revit objects that are no longer valid.
            if (curveloop == null)
            {
                return false;
            }
            if (curveloop.IsValidObject == false)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Create base curve at curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>New curve.</returns>
        public static Curve BaseCurve(this CurveLoop curveloop)
        {
            // All tessellated points are flattened to the lowest Z, the point farthest from their
            // midpoint is found, and a point 100 units beyond it along the direction from the
            // midpoint is built; sorting by distance to that point gives the nearest and farthest
            // points, which bound a line across the loop's widest extent.
            List<XYZ> lstXYZ = curveloop.Curves().SelectMany((x) => x.Tessellate()).ToList();

            double z = lstXYZ.ToBoundingBox().Min.Z;
            XYZ center = lstXYZ.MidPoint().TransformZ(ZType.MoveTo, z);

            lstXYZ = lstXYZ.Select((x) => x.TransformZ(ZType.MoveTo, z)).ToList();

            XYZ max = lstXYZ.OrderByDescending((x) => x.DistanceTo(center)).First();
            XYZ ptmax = max.TransformXY(AnglePlus.Ang0, center.GetAngle(max), 100);
            lstXYZ = lstXYZ.OrderBy((x) => x.DistanceTo(ptmax)).ToList();
            return Line.CreateBound(lstXYZ[0], lstXYZ[lstXYZ.Count - 1]);
        }
        /// <summary>
        /// List curveloop tessellate.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>List nodes.</returns>
        public static List<XYZ> Tessellate(this CurveLoop curveloop)
        {
            // The last point of each curve equals the next curve's first, so it is dropped.
            // Example: a closed rectangle of four lines gives four vertices, each listed once.
            if (curveloop.IsValid())
            {
                List<XYZ> cloop_nodes = new List<XYZ>();
                foreach (Curve itemcurve in curveloop.Curves())
                {
                    List<XYZ> nodes = itemcurve.Tessellate().ToList();
                    nodes.RemoveAt(nodes.Count - 1);
                    cloop_nodes.AddRange(nodes);
                }
                return cloop_nodes;
            }
            return new List<XYZ>();
        }
        /// <summary>
        /// Normal for curveloop.
        /// </summary>
        /// <param name="curveloop">Source curveloop.</param>
        /// <returns>Vector XYZ.</returns>
        public static XYZ Normal(this CurveLoop curveloop)
        {
            // XYZ.Zero marks "no plane", and Offset and ToSolid test for that value.
            if (curveloop == null)
            {
                return XYZ.Zero;
            }
            if (curveloop.HasPlane())
            {
                return curveloop.GetPlane().Normal;
            }
            return XYZ.Zero;
        }
    }
}
