/*
 * Extension helpers for Revit XYZ points and point lists. They build geometry from points
 * (bounding corners and Outlines, square and circular CurveLoops, a revolved sphere Solid, lines,
 * planes) and also sort, project, deduplicate and test whether a point is inside a solid. Many
 * methods chain together: list ToCurveloop turns points into a closed loop of lines, and GetPlane,
 * IsClockWise and Get3PointsTriangle then query that loop. Get3PointsTriangle falls back through
 * IsClockWise and Distinct when the loop route gives nothing. ToCurveloop, ToLine and
 * Pnts2MaxDistance read the short-curve tolerance from McDocument.ActiveDocument, so an active
 * document must exist before they are called.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
namespace Quavevia.Revit.DB
{
	public static class CaltatraXYZ
	{
	    /// <summary>
	    /// проверяет, проецируется ли точка на линию, не совпадая при этом с её концами
	    /// </summary>
	    /// <param name="pnt"></param>
	    /// <param name="line"></param>
	    /// <returns></returns>
	    public static bool IsProjectOnTo(this XYZ pnt, Line line)
	        {
	
	            // Line.Project returns the closest point on the bound line, so a point beyond
	            // either end lands on that end. A point past an end and a point exactly over an
	            // end both give false, using the IsAlmostEqualTo tolerance.
	            var pr = line.Project(pnt).XYZPoint;
	            if (pr.IsAlmostEqualTo(line.StartPoint()) || pr.IsAlmostEqualTo(line.EndPoint()))
	                return false;
	            else
	                return true;
	        }

	    /// <summary>
	    /// возвращает крайние точки по самому дальнему рассстоянии, где первая - с которой началось сравнение
	    /// </summary>
	    /// <param name="points"></param>
	    /// <returns></returns>
	    public static List<XYZ> GetPointsExtents(this List<XYZ> points)
	    {
	        // Two passes: p_m is the point farthest from the first element, and p_l is the point
	        // farthest from p_m. Only p_m and p_l are returned. Example: (0,0,0), (5,0,0),
	        // (-3,0,0) gives p_m=(5,0,0) and p_l=(-3,0,0). An empty list throws in First().
	        var p_f = points.First();
	        var p_m = points.OrderByDescending(x => x.DistanceTo(p_f)).First();
	        var p_l = points.OrderByDescending(x => x.DistanceTo(p_m)).First();
	        return new List<XYZ>()
	        {
	            p_m,
	            p_l
	        };
	    }

	    /// <summary>
	    /// Equals max Z minus min Z over all points, so it is never negative. Example: Z values 2,
	    /// 7 and 4 give 5.
	    /// </summary>
	    public static double Height(this List<XYZ> lst)
	    {
	        var pts = ToPnts(lst);
	        return pts[1].Z - pts[0].Z;
	    }

	    /// <summary>
	    /// Minima and maxima are taken per axis independently, so the two corners need not be input
	    /// points. An empty list throws in Min.
	    /// </summary>
	    internal static List<XYZ> ToPnts(this List<XYZ> pts)
	    {
	        return new List<XYZ>()
	        {
	            new XYZ(pts.Min(pt => pt.X), pts.Min(pt => pt.Y), pts.Min(pt => pt.Z)), 
	            new XYZ(pts.Max(pt => pt.X), pts.Max(pt => pt.Y), pts.Max(pt => pt.Z))
	            
	        };
	    }
		/// <summary>
		/// возвращает Outline от точек
		/// </summary>
		/// <param name="lst_pt">коллекция точек</param>
		/// <returns>контур</returns>
		public static Outline ToOutline(this IList<XYZ> lst_pt)
		{
			// Index 0 of ToPnts is always the componentwise minimum, which is the corner order the
			// Outline constructor takes.
			var pts = ToPnts(lst_pt.ToList());
			return new Outline(pts[0], pts[1]);
		}	
	    /// <summary>
		/// возвращает массив точек полилинии четырехугольника
		/// </summary>
		/// <param name="pt">точка</param>
		/// <param name="offset">расстояние от точки в четыре стороны</param>
		/// <returns></returns>
		public static CurveLoop ToCurveloopXY(this XYZ pt, double offset)
		{
			// Delegates with 0 as the ug angle.
			return pt.ToCurveloopXY(0, offset);
		}
		/// <summary>
		/// st and pt4 are taken from pt at angles ug and ug+π. Each is then shifted by width at
		/// ug±π/2 to give the four corners, so a square about pt whose orientation follows ug.
		/// </summary>
		public static CurveLoop ToCurveloopXY(this XYZ pt, double ug, double offset)
		{
			double width = offset;
			XYZ st = CaltatraTransform.TransformXY(pt, AnglePlus.Ang0, ug, width);
			XYZ pt2 = CaltatraTransform.TransformXY(st, AnglePlus.Ang0, ug - Math.PI / 2, width);
			XYZ pt3 = CaltatraTransform.TransformXY(st, AnglePlus.Ang0, Math.PI / 2 + ug, width);
			XYZ pt4 = CaltatraTransform.TransformXY(pt, AnglePlus.Ang0, Math.PI + ug, width);
			XYZ pt5 = CaltatraTransform.TransformXY(pt4, AnglePlus.Ang0, ug + Math.PI / 2, width);
			pt4 = CaltatraTransform.TransformXY(pt4, AnglePlus.Ang0, ug - Math.PI / 2, width);
			// The lines chain end to start (pt3→pt2→pt4→pt5→pt3), which CurveLoop.Append needs to
			// accept each curve into a contiguous loop.
			Line geom = Line.CreateBound(pt3, pt2);
			Line line = Line.CreateBound(pt2, pt4);
			Line line2 = Line.CreateBound(pt4, pt5);
			Line line3 = Line.CreateBound(pt5, pt3);
			CurveLoop curveLoop = new CurveLoop();
			curveLoop.Append(geom);
			curveLoop.Append(line);
			curveLoop.Append(line2);
			curveLoop.Append(line3);
			return curveLoop;
		}
		/// <summary>
		/// возвращает полилинию окружности
		/// </summary>
		public static CurveLoop ToCurveloop(this XYZ pnt, double radius)
        {
            var crvl = new CurveLoop();
            // A full circle is built as two three-point arcs. arc1 runs from angle π to 0 through
            // π/2, and arc2 runs from 0 back to π through 1.5π, so each arc ends where the next
            // one starts.
            var arc1 = Arc.Create(pnt.TransformXY(Math.PI, radius), pnt.TransformXY(0, radius), pnt.TransformXY(Math.PI * 0.5, radius)); //first half of the circle
            var arc2 = Arc.Create( pnt.TransformXY(0, radius), pnt.TransformXY(Math.PI, radius), pnt.TransformXY(Math.PI * 1.5, radius)); //second half of circle
            crvl.Append(arc1); crvl.Append(arc2);
            return crvl;
        }
		/// <summary>
		/// The corners are origin shifted by ±offset along the plane's XVec and YVec, giving a
		/// square of side 2*offset centred on origin. For example, offset 1 gives 2×2. The corner
		/// order (+,+), (−,+), (−,−), (+,−) keeps neighbours on a shared side, and the list
		/// overload adds the closing side or returns null.
		/// </summary>
		public static CurveLoop ToCurveLoop(this XYZ origin, XYZ normal, double offset)
		{
			var pln = normal.GetPlaneByNormalAndOrigin(origin);
			var xnormal = pln.XVec;
			var ynormal = pln.YVec;

			var first = origin.Transform(xnormal, offset).Transform(ynormal, offset);
			var second = origin.Transform(xnormal.Negate(), offset).Transform(ynormal, offset);
			var third = origin.Transform(xnormal.Negate(), offset).Transform(ynormal.Negate(), offset);
			var fouth = origin.Transform(xnormal, offset).Transform(ynormal.Negate(), offset);

			return new List<XYZ>() { first, second, third, fouth }.ToCurveloop();
		}
		/// <summary>
		/// Same two-half-arc circle as ToCurveloop, but built through the TransformXY overload that
		/// takes AnglePlus.Ang0.
		/// </summary>
		public static CurveLoop ToCurveLoop(this XYZ pnt, double radius)
		{
			var crvl = new CurveLoop();
			var arc1 = Arc.Create(pnt.TransformXY(AnglePlus.Ang0, Math.PI, radius), pnt.TransformXY(AnglePlus.Ang0, 0, radius), pnt.TransformXY(AnglePlus.Ang0, Math.PI * 0.5, radius)); //first half of the circle
			var arc2 = Arc.Create(pnt.TransformXY(AnglePlus.Ang0, 0, radius), pnt.TransformXY(AnglePlus.Ang0, Math.PI, radius), pnt.TransformXY(AnglePlus.Ang0, Math.PI * 1.5, radius)); //second half of circle
			crvl.Append(arc1); crvl.Append(arc2);
			return crvl;
		}

		public static Plane GetPlaneByNormalAndOrigin(this XYZ normal, XYZ origin)
		{
			return Plane.CreateByNormalAndOrigin(normal, origin);
		}
		/// <summary>
		/// The profile is a half circle from the bottom pole to the top pole through +X, closed by
		/// the straight line between the poles. That line lies on the frame's Z axis, so revolving
		/// it through 2π gives a full sphere.
		/// </summary>
		public static Solid ToSolid(this XYZ center, double radius)
		{
			Frame frame = new Frame(center, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
			var edge = Arc.Create(center - radius * XYZ.BasisZ, center + radius * XYZ.BasisZ, center + radius * XYZ.BasisX);
			var edge1 = Line.CreateBound(edge.GetEndPoint(1), edge.GetEndPoint(0));
			CurveLoop loop = new CurveLoop();
			loop.Append(edge);
			loop.Append(edge1);
			List<CurveLoop> profileLoops = new List<CurveLoop>(1);
			profileLoops.Add(loop);

			var bigSphere = GeometryCreationUtilities.CreateRevolvedGeometry(frame, profileLoops, 0, 2 * Math.PI);
			return bigSphere;
		}
		/// <summary>
		/// The pairs from Grouping_abc_ab_bc get one extra closing pair of the last and first
		/// point. A pair closer than ShortCurveTolerance is skipped, because Line.CreateBound
		/// cannot make such a line. An empty list throws in Last().
		/// </summary>
		public static CurveLoop ToCurveloop(this List<XYZ> pnts)
        {
            var crv = new List<Curve>();
            var pntss = CaltatraLinq.Grouping_abc_ab_bc(pnts).ToList();
            pntss.Add(new List<XYZ>(){pnts.Last(), pnts[0]});
            foreach (List<XYZ> p in pntss)
            {
                if (p[0].DistanceTo(p[1]) >= McDocument.ActiveDocument.Application.ShortCurveTolerance)
                    crv.Add(Line.CreateBound(p[0], p[1]));
            }

            // Fewer than three usable lines cannot enclose an area, so the method returns null;
            // GetPlane, Get3PointsTriangle and IsClockWise all check for that null.
            if (crv.Count > 2)
            {
                var cl = CurveLoop.Create(crv);
                // If skipped short segments left a gap, a direct line from the last input point to
                // the first is appended to try to close the loop.
                if (cl.IsOpen())
                {
                    var last = pnts[pnts.Count - 1];
                    var first = pnts[0];
                    var line = Line.CreateBound(last, first);
                    cl.Append(line);
                }
                return cl;
            }
            return null;
        }
		/// <summary>
		/// находит точку расположенную по центру минимума максимума точек
		/// </summary>
		/// <param name="pts"></param>
		/// <returns></returns>
		public static XYZ MidPoint(this List<XYZ> pts)
		{
			// This is the centre of the bounding box, not the average of the points. Example:
			// (0,0,0), (1,0,0), (10,0,0) gives (5,0,0).
			XYZ min = new XYZ(pts.Min(pt => pt.X), pts.Min(pt => pt.Y), pts.Min(pt => pt.Z));
			XYZ max = new XYZ(pts.Max(pt => pt.X), pts.Max(pt => pt.Y), pts.Max(pt => pt.Z));
			return (min + max) / 2.0;
		}
		
		/// <summary>
		/// Any exception while building the loop or reading its plane is swallowed, so the method
		/// falls through to the triangle fallback.
		/// </summary>
		public static Plane GetPlane(this List<XYZ> pts)
		{
			try
			{
				var cl = pts.ToCurveloop();
				if (cl != null && cl.HasPlane())
					return cl.GetPlane();
			}
			catch
			{
				
			}
			// The recursive call receives a three-point list, which fails this Count>3 check, so a
			// second failure returns null instead of recursing again.
			if (pts.Count > 3)
			{
				var p = pts.Get3PointsTriangle();
				if(p.Count==3)
					return p.GetPlane();
			}
			return null;

		}

		/// <summary>
		/// Returns null for points within ShortCurveTolerance instead of letting Line.CreateBound
		/// throw.
		/// </summary>
		public static Line ToLine(this XYZ pt1, XYZ pt2)
		{
			if (pt1.DistanceTo(pt2) > McDocument.ActiveDocument.Application.ShortCurveTolerance)
				return Line.CreateBound(pt1, pt2);
			return null;
		}

		/// <summary>
		/// Runs from pt1 to pt1+normal*length. normal is not normalized here, so its magnitude
		/// scales the line.
		/// </summary>
		public static Line ToLineByNormal(this XYZ pt1, XYZ normal, double length)
		{
			Transform tf = Transform.CreateTranslation(normal * length);
			var pt2 = pt1.Transform(tf);
			return Line.CreateBound(pt1, pt2);
		}
		/// <summary>
		/// Centred on pt1. Example: normal (1,0,0) and length 4 at the origin give a line from
		/// (-2,0,0) to (2,0,0).
		/// </summary>
		public static Line ToLine(this XYZ pt1, XYZ normal, double length)
		{
			Transform tf = Transform.CreateTranslation(normal * length / 2.0);
			var pt2 = pt1.Transform(tf);
			tf = Transform.CreateTranslation(normal.Negate() * length / 2.0);
			return Line.CreateBound(pt1.Transform(tf), pt2);
		}

		/// <summary>
		/// возвращает три конца композитного контура, который входит в контур
		/// </summary>
		/// <param name="pts"></param>
		/// <returns></returns>
		public static List<XYZ> Get3PointsTriangle(this List<XYZ> pts)
        {
            // The order of attempts is: copy of a three-point input, a triangle from the loop's
            // triangulation, a collinearity test on unique points, Distinct, the first three raw
            // points, and finally the input itself when it has fewer than three points.
            if (pts.Count == 3)
                return new List<XYZ>() { pts[0],pts[1], pts[2] };
            var cl = pts.ToCurveloop();
            if(cl != null && cl.HasPlane())
            {
                // Takes the first planar triangle from Triangulate. If its normal differs from the
                // whole loop's normal beyond 0.01, its tessellated points are reversed so their
                // order follows the loop's orientation.
                var clts = cl.Triangulate();
                if (clts.Count() > 0)
                {
                    var cls = clts.Where(x => x.HasPlane()).FirstOrDefault();
                    if (cls != null)
                    {
                        if (cl.GetPlane().Normal.IsAlmostEqualTo(cls.GetPlane().Normal, 0.01))
                            return cls.Tessellate();
                        else
                        {
                            var n = cls.Tessellate();
                            n.Reverse();
                            return n;
                        }
                    }
                }
            }

            try
            {
                // Keeps the first point per PointTo key. The sum of the two legs minus the direct
                // distance is below 0.0001 only when k[1] lies on segment k[0]–k[2]. Example:
                // 1+1−2=0 for (0,0,0), (1,0,0), (2,0,0). Fewer than three unique points throws on
                // the index, and the empty catch falls through.
                var k = pts.GroupBy(x => x.PointTo()).Select(x => x.First()).ToList();
                if (k[0].DistanceTo(k[1]) + k[1].DistanceTo(k[2]) - k[0].DistanceTo(k[2]) < 0.0001)
                {
                    // With a fourth unique point, k[3] replaces k[2]; the IsClockWise result of k
                    // decides the order.
                    if(k.Count>3)
                    {
                        if (!k.IsClockWise())
                            return new List<XYZ>() { k[3], k[1], k[0] };
                        else
                            return new List<XYZ>() { k[0], k[1], k[3] };
                    }
                    else
                    {
                        // With exactly three unique points, the winding is read from the full pts
                        // list, not from k.
                        if (!pts.IsClockWise())
                            return new List<XYZ>() { k[2], k[1], k[0] };
                        else
                            return new List<XYZ>() { k[0], k[1], k[2] };
                    }
                    
                }
            }
            catch
            {

            }
            // Distinct keeps the first point of each cluster within 1.0.ToFt(), and the first
            // three survivors are returned.
            var cp = pts.Distinct(1.0.ToFt());
            if(cp.Count>=3)
            {
                    return new List<XYZ>() { cp[0], cp[1], cp[2] };
            }
            if (pts.Count >= 3)
            {
                    return new List<XYZ>() { pts[0], pts[1], pts[2] };
            }
                
            return pts;
        }

		/// <summary>
		/// Offsets the loop by 1.0.ToFt() along its normal and compares areas: a larger offset loop
		/// returns true. If that offset throws, it retries with the negated normal and inverts the
		/// comparison.
		/// </summary>
		public static bool IsClockWise(this List<XYZ> pnts)
		{
			var crv1 = pnts.ToCurveloop();
			if (crv1 != null)
			{
				CurveLoop crv2 = null;
				try
				{
					crv2 = CurveLoop.CreateViaOffset(crv1, 1.0.ToFt(), crv1.Normal());
				}
				catch
				{

				}
				if (crv2 != null)
				{
					if (crv2.Area() > crv1.Area())
						return true;
					else
						return false;
				}
				else
				{
					try
					{
						crv2 = CurveLoop.CreateViaOffset(crv1, 1.0.ToFt(), crv1.Normal().Negate());
					}
					catch
					{

					}
					if (crv2 != null)
					{
						if (crv2.Area() < crv1.Area())
							return true;
						else
							return false;
					}
				}
			}
			// Reached when the loop is null (fewer than three usable segments) or both offsets
			// failed.
			return true;
		}
		/// <summary>
		/// определяе центр треугольника, которая является частью контура
		/// </summary>
		/// <param name="pts"></param>
		/// <returns></returns>
		public static XYZ Center3Points(this List<XYZ> pts)
        {
            // For more than three points, it uses the centroid of the triangle from
            // Get3PointsTriangle; that recursive call gets exactly three points, so it stops.
            if (pts.Count > 3)
            {
                var tr = pts.Get3PointsTriangle();
                if (tr.Count == 3)
                    return tr.Center3Points();
            }
           // Plain average of the first three points' coordinates. Fewer than three points throws
           // on the index.
           return new XYZ((pts[0][0] + pts[1][0] + pts[2][0]) / 3.0, (pts[0][1] + pts[1][1] + pts[2][1]) / 3.0, (pts[0][2] + pts[1][2] + pts[2][2]) / 3.0);
        }

        /// <summary>
        /// сортирует коллекцию по Atan2
        /// </summary>
        /// <param name="pnts"></param>
        /// <returns></returns>
        public static List<XYZ> SortingXY(this List<XYZ> pnts)
        {
            // Atan2 is given (X, Y), so the angle is measured from the +Y axis toward +X, about
            // the world origin. Example: (0,1) gives 0, (1,0) gives π/2, (-1,0) gives −π/2, and
            // (0,-1) gives π.
            return pnts.OrderBy(x => Math.Atan2(x.X, x.Y)).ToList();
        }
		/// <summary>
		/// сортирует точки от по ближайшему удалению от 0,0,0, каждая следующяя ближайшая
		/// </summary>
		public static List<XYZ> SortByDistance(this List<XYZ> lst)
		{
			// Works on a copy so the removals below leave the caller's list intact. Builds a
			// nearest-neighbour chain that starts at the point closest to the origin.
			lst = new List<XYZ>(lst);
			var result = new List<XYZ>();
			result.Add(lst[NearestPoint(new XYZ(0, 0, 0), lst)]);
			lst.Remove(result[0]);
			// i and j always stay equal, so j < lst.Count + i reduces to lst.Count > 0, and the
			// loop runs until every point is moved into result.
			for (int i = 0, j = 0; j < lst.Count + i; i++, j++)
			{
				result.Add(lst[NearestPoint(result[result.Count - 1], lst)]);
				lst.Remove(result[result.Count - 1]);
			}
			return result;
		}
		/// <summary>
		/// возвращает ближайшую точку в коллекции
		/// </summary>         
		private static int NearestPoint(XYZ srcPt, List<XYZ> lookIn)
		{
			// With an empty list the loop never runs and index 0 is returned. Because the test is
			// strict <, ties keep the earliest index.
			KeyValuePair<double, Int32> result = new KeyValuePair<double, int>();
			for (int ptIdx = 0; ptIdx < lookIn.Count; ptIdx++)
			{
				double testDist = srcPt.DistanceTo(lookIn[ptIdx]);
				if (ptIdx == 0)
					result = new KeyValuePair<double, Int32>(testDist, ptIdx);
				else
					if (testDist < result.Key)
						result = new KeyValuePair<double, Int32>(testDist, ptIdx);
			}
			return result.Value;
		}
        /// <summary>
        /// по диапазону точек определяет верх найденного набора и отдает точки начала и конца
        /// 0,1,0.45 - 90 градусов, точки с наибольшей Z координатой по краям набора
        /// </summary>
        /// <param name="pnts"></param>
        /// <param name="ug"></param>
        /// <returns></returns>
        internal static List<XYZ> Pnts2MaxDistance(this List<XYZ> pnts, double ug)
        {
            // z is the Z of the first point of the bounding box tessellation, and it is reapplied
            // to the returned points. The points go through TransformZ(ZType.MoveTo, 0), and
            // Distinct then merges those within 1.0.ToFt().
            var z = pnts.ToBoundingBox().Tessellate()[0].Z;
            pnts = pnts.Select(x => x.TransformZ(ZType.MoveTo, 0)).ToList().Distinct(1.0.ToFt());
            // pt1from lies 1000000 away from pnts[0] at angle ug. Because it is so far off,
            // sorting by distance to it nearly orders the points along that direction, so the
            // first and last sorted points are the extremes.
            var pt1from = pnts[0].TransformXY(AnglePlus.Ang0, ug, 1000000);

            pnts.Sort((pt1, pt2) =>
            {
                double dist1 = pt1from.DistanceTo(pt1);
                double dist2 = pt1from.DistanceTo(pt2);
                if (dist1 < dist2) return -1;
                if (dist1 > dist2) return 1;
                else return 0;
            });
            // Only the first two sorted points are compared: one point, or a nearly coincident
            // nearest pair, yields a single point.
            if (pnts.Count == 1 || pnts[0].DistanceTo(pnts[1]) < McDocument.ActiveDocument.Application.ShortCurveTolerance)
                pnts = new List<XYZ>() { pnts[0].TransformZ(ZType.MoveTo, z) };

            else
            {
                var pt1 = pnts[0].TransformZ(ZType.MoveTo, z);
                var pt2 = pnts[pnts.Count - 1].TransformZ(ZType.MoveTo, z);
                pnts = new List<XYZ>() { pt1, pt2 };
            }

            return pnts;

        }

	    /// <summary>
	    /// Copies into an array so the input list's order is untouched. Array.Sort is not stable,
	    /// so points whose X values compare equal can come out in any order.
	    /// </summary>
	    public static List<XYZ> Sorting(this List<XYZ> pnts)
	    {
	        var xyz = new XYZ[pnts.Count];
	        pnts.CopyTo(xyz, 0);
	        Array.Sort(xyz, new sort3dByX());
	        return xyz.ToList();
	    }

		/// <summary>
		/// для плоскости определяет расстояние к точке
		/// </summary>
		public static double SignedDistanceTo(this Plane plane, XYZ p)
		{
			// A positive result means the point is on the normal's side. Example: origin (0,0,0),
			// normal (0,0,1) and point (3,4,5) give 5.
			XYZ v = p - plane.Origin;
			return plane.Normal.DotProduct(v);
		}

		/// <summary>
		/// проекция точки на плоскость
		/// </summary>
		public static XYZ Project(this Plane plane, XYZ p)
		{
			// Subtracting d times the normal moves the point back onto the plane. Example: (3,4,5)
			// becomes (3,4,0).
			double d = plane.SignedDistanceTo(p);
			return p - d * plane.Normal;
		}
		/// <summary>
		/// Same result as Plane.Project, with the arguments swapped.
		/// </summary>
		public static XYZ Project(this XYZ p, Plane plane)
		{
			double d = plane.SignedDistanceTo(p);
			return p - d * plane.Normal;
		}
		/// <summary>
		/// удаляет объединенные точки (ближе delta)
		/// </summary>
		/// <param name="ar"></param>
		/// <param name="delta"></param>
		/// <returns></returns>
		public static List<XYZ> Distinct(this List<XYZ> ar, double delta)
		{
			// Each input point is compared with every point already kept, and the first occurrence
			// wins, so the result depends on input order. Example: delta 1 with (0,0,0),
			// (0.5,0,0), (1.2,0,0) keeps the first and the third.
			List<XYZ> arr = new List<XYZ>();
			foreach (XYZ str in ar)
			{
				if (arr.Count > 0)
				{
					if (arr.Where(x => x.DistanceTo(str) < delta).Count() == 0)
						arr.Add(str);
				}
				else
				{
					arr.Add(str);
				}
			}
			return arr;
		}
		/// <summary>
		/// проекция точки на полилинию
		/// </summary>
		public static XYZ Project(this XYZ pnt, Line line)
		{

			// Closest point on the bound line, so it may be one of its ends.
			XYZ p_1 = line.Project(pnt).XYZPoint;
			return p_1;
		}

		/// <summary>
		/// An invalid solid gives false without any ray test.
		/// </summary>
		public static bool InSolid(this XYZ pt, Solid solid)
		{
			if (solid.IsValid())
			{
				// pt1 and pt2 are 100000 away at angles 0 and π, so the two rays point in opposite
				// directions. The second ray is cast only when the first one passes.
				var pt1 = pt.TransformXY(AnglePlus.Ang0, 0, 100000);
				var pt2 = pt.TransformXY(AnglePlus.Ang0, Math.PI, 100000);
				var l1 = Line.CreateBound(pt, pt1);
				var ints = solid.IntersectWithCurve(l1, new SolidCurveIntersectionOptions());
				// The point is inside when an inside segment of each ray starts at it.
				if (ints.Any(c => c.GetEndPoint(0).IsAlmostEqualTo(pt)))
				{
					var l2 = Line.CreateBound(pt, pt2);
					var ints1 = solid.IntersectWithCurve(l2, new SolidCurveIntersectionOptions());
					if (ints1.Any(c => c.GetEndPoint(0).IsAlmostEqualTo(pt)))
						return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Сортировка по X
		/// </summary>
		internal class sort3dByX : IComparer<XYZ>
		{
			/// <summary>
			/// Точность
			/// </summary>
			private static double Tolerance = 1e-5;

			/// <summary>
			/// Метод проверки числа на близость к нулю
			/// </summary>
			/// <param name="a"></param>
			/// <returns></returns>
			public static bool IsZero(double a)
			{
				return Math.Abs(a) < Tolerance;
			}

			/// <summary>
			/// Метод проверки двух чисел на равенство
			/// </summary>
			/// <param name="a"></param>
			/// <param name="b"></param>
			/// <returns></returns>
			public static bool IsEqual(double a, double b)
			{
				return IsZero(b - a);
			}

			public int Compare(XYZ a, XYZ b)
			{
			    // Points whose X values differ by less than 1e-5 compare equal, and Y and Z never
			    // affect the order. Example: X values 1.000001 and 1.000004 return 0.
			    if (IsEqual(a.X, b.X)) return 0;
			    else if (a.X < b.X) return -1;
			    else return 1;
			}
		}

	}
}
