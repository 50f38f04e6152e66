using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;


namespace Quavevia.Revit.DB
{
		#region Documentation
		/// <summary>
		/// Set of methods that extend Revit API methods for Geometric Outline Class
		/// highlevel of Bounding Box
		/// </summary>
		#endregion
		public static class CaltatraOutline
		{
				#region Documentation
				/// <summary>
				/// Convert cross XYZ to Outline
				/// </summary>
				/// <param name="pnt">Geometry XYZ</param>
				/// <returns>Geometry Outline</returns>
				#endregion
				public static Outline ToOutline(this XYZ pnt)
				{
					var minPoint = pnt
						.TransformXY(AnglePlus.Ang180, 0d, CaltatraConverter.ToFt(0.5))
						.TransformXY(AnglePlus.Ang270, 0d, CaltatraConverter.ToFt(0.5))
						.TransformZ(ZType.Add, -CaltatraConverter.ToFt(0.5));
					var maxPoint = pnt
						.TransformXY(AnglePlus.Ang0, 0d, CaltatraConverter.ToFt(0.5))
						.TransformXY(AnglePlus.Ang90, 0d, CaltatraConverter.ToFt(0.5))
						.TransformZ(ZType.Add, CaltatraConverter.ToFt(0.5));
					return new Outline(minPoint, maxPoint);
				}

				#region Documentation
				/// <summary>
				/// Convert  BasicBoundingbox  to Outline
				/// </summary>
				/// <param name="bb">BasicBoundingbox</param>
				/// <returns>Geometry Outline</returns>
				#endregion
				public static Outline ToOutline(this BoundingBoxXYZ bb)
				{
					var pnts = CaltatraBoundingBox.Tessellate(bb).ToPnts();

					return new Outline(pnts[0], pnts[1]);
				}

				#region Documentation
				/// <summary>
				/// Convert  McElement  to Outline
				/// </summary>
				/// <param name="mcelem">McElement</param>
				/// <returns>Geometry Outline</returns>
				#endregion
				public static Outline ToOutline(this McElement mcelem)
				{

					return mcelem.Element.GetBoundingBoxXYZ(mcelem.LinkElement).ToOutline();
				}

				#region Documentation
				/// <summary>
				/// Convert  Element to Outline
				/// </summary>
				/// <param name="elem">Element</param>
				/// <returns>Geometry Outline</returns>
				#endregion
				public static Outline ToOutline(this Element elem)
				{

					return elem.GetBoundingBoxXYZ((RevitLinkInstance)null).ToOutline();
				}

				#region Documentation
				/// <summary>
				/// Convert  Single Curve to Outline
				/// </summary>
				/// <param name="cloop">Single Curve</param>
				/// <returns>Geometry Outline</returns>
				#endregion
				public static Outline ToOutline(this Curve cloop)
				{
					var pnts = CaltatraCurve.GetBoundingBoxXYZ(cloop).Tessellate();


					List<XYZ> lstpnts = new List<XYZ>();

					var p1 = pnts[0];
					var p2 = pnts[1];

					lstpnts.Add(new XYZ(
						p1.X - CaltatraConverter.ToFt(1d),
						p1.Y - CaltatraConverter.ToFt(1d),
						p1.Z));

					lstpnts.Add(new XYZ(
						p2.X + CaltatraConverter.ToFt(1d),
						p2.Y + CaltatraConverter.ToFt(1d),
						p2.Z));
					return new Outline(lstpnts[0], lstpnts[1]);
				}

				#region Documentation
				/// <summary>
				/// Convert  Single Edge to Outline
				/// </summary>
				/// <param name="edge">Single Edge</param>
				/// <returns>Geometry Outline</returns>
				#endregion
				public static Outline ToOutline(this Edge edge)
				{
					return edge.GetCurve().ToOutline();
				}
			    
				#region Documentation
				/// <summary>
				/// Create Outline around a point with horizontal and vertical offset
				/// </summary>
				/// <param name="pnt">Geometry XYZ</param>
				/// <param name="offset">horizontal offset</param>
				/// <param name="Zoffset">vertical offset</param>
				/// <returns>Geometry Outline</returns>
				#endregion
				public static Outline ToOutline(this XYZ pnt,double offset,double Zoffset)
				{
					if (offset < CaltatraConverter.ToFt(2d))
					    offset = CaltatraConverter.ToFt(4d);
					
					var transform = pnt.TransformXY(AnglePlus.Ang0, Math.PI, offset).TransformXY(AnglePlus.Ang0, Math.PI * 1.5, offset);
					var transform1 = pnt.TransformXY(AnglePlus.Ang0, 0d, offset).TransformXY(AnglePlus.Ang0, Math.PI / 2, offset);

					var cross1 = transform.TransformZ(ZType.Add, -Zoffset);
					transform1 = transform1.TransformZ(ZType.Add, Zoffset);
					
					return new Outline(cross1, transform1);
				}

				#region Documentation
				/// <summary>
				/// Convert  Single CurveLoop to Outline
				/// </summary>
				/// <param name="cloop">Single CurveLoop</param>
				/// <returns>Geometry Outline</returns>
				#endregion
				public static Outline ToOutline(this CurveLoop cloop)
				{
					var pnts = CaltatraBoundingBox.Tessellate(cloop.GetBoundingBoxXYZ());

					List<XYZ> lstpnts = new List<XYZ>();

					var p1 = pnts[0];
					var p2 = pnts[1];

					lstpnts.Add(new XYZ(
						p1.X - CaltatraConverter.ToFt(1d),
						p1.Y - CaltatraConverter.ToFt(1d),
						p1.Z));

					lstpnts.Add(new XYZ(
						p2.X + CaltatraConverter.ToFt(1d),
						p2.Y + CaltatraConverter.ToFt(1d),
						p2.Z));
					return new Outline(lstpnts[0], lstpnts[1]);
				}

				#region Documentation
				/// <summary>
				/// Convert  Single Solid to Outline
				/// </summary>
				/// <param name="e">Single Solid</param>
				/// <returns>Geometry Outline</returns>
				#endregion
				public static Outline ToOutline(this Solid e)
				{
					var pnt = e.GetBoundingBoxXYZ().Tessellate();
					return new Outline(pnt[0], pnt[1]);
				}


				#region Documentation
				/// <summary>
				///  Get BoundingBoxXYZ of a Single Solid by its Tessellation
				/// </summary>
				/// <param name="solid">Single Solid</param>
				/// <returns>BoundingBoxXYZ</returns>
				#endregion
				public static BoundingBoxXYZ GetBoundingBoxXYZ(this Solid solid)
				{
					return CaltatraSolid.Tessellate(solid).ToBoundingBox();
				}

				#region Documentation
				/// <summary>
				/// Set  Offset quboic on Outline
				/// </summary>
				/// <param name="outline">Outline</param>
				/// <param name="offset">Offset type double like 0.23 feet</param>
				/// <returns>Offset geometry of Outline</returns>
				#endregion
				public static Outline Offset(this Outline outline, double offset)
				{
					var line = Line.CreateBound(outline.MinimumPoint, outline.MaximumPoint)
						.Offset(offset);
					return line.ToOutline();
				}

				#region Documentation
				/// <summary>
				/// Convert Outline to Solid
				/// </summary>
				/// <param name="outline">Outline</param>
				/// <param name="tolerance">tolerance type double like 0.23 feet</param>
				/// <returns>Solid Geometry</returns>
				#endregion
				public static Solid ToSolid(this Outline outline, double tolerance)
				{
					if (outline == null) return null;
					Line line = Line.CreateBound(outline.MinimumPoint, outline.MaximumPoint);
					line = line.Offset(tolerance);

					try
					{
						XYZ[] points = new XYZ[4];
						points[0] = line.StartPoint();
						points[1] = new XYZ(line.EndPoint().X, line.StartPoint().Y, line.StartPoint().Z);
						points[2] = new XYZ(line.EndPoint().X, line.EndPoint().Y, line.StartPoint().Z);
						points[3] = new XYZ(line.StartPoint().X, line.EndPoint().Y, line.StartPoint().Z);

						var dir = new XYZ(line.StartPoint().X, line.StartPoint().Y, line.EndPoint().Z) - line.StartPoint();
						var height = dir.GetLength();
						dir = dir.Normalize();

						var curveLoop = new CurveLoop();

						for (int i = 0; i < 4; i++)
						{
							curveLoop.Append(Line.CreateBound(points[i], points[(i + 1) % 4]));
						}
						var loop = new List<CurveLoop> { curveLoop };

						return GeometryCreationUtilities.CreateExtrusionGeometry(loop, dir, height);
					}
					catch
					{
						return null;
					}
				}
				
				
				#region Documentation
				/// <summary>
				/// Convert Outline to Solid
				/// </summary>
				/// <param name="outline">Outline</param>
				/// <returns>Solid Geometry</returns>
				#endregion
				public static Solid ToSolid(this Outline outline)
				{
					return outline.ToSolid(0d);
				}

				#region Documentation
				/// <summary>
				/// Convert Outline to Line
				/// </summary>
				/// <param name="outline">Outline</param>
				/// <returns>Line Geometry</returns>
				#endregion
				public static Line GetLine(this Outline outline)
				{
					XYZ min = outline.MinimumPoint;
					XYZ max = outline.MaximumPoint;
					return Line.CreateBound(min, max);
				}

				#region Documentation
				/// <summary>
				/// Get form Outline the Midle Point
				/// </summary>
				/// <param name="outline">Outline</param>
				/// <returns>Mid Point of Outline</returns>
				#endregion
				public static XYZ MidPoint(this Outline outline)
				{
					XYZ min = outline.MinimumPoint;
					XYZ max = outline.MaximumPoint;
					return Line.CreateBound(min, max).MidPoint();
				}


				#region Documentation
				/// <summary>
				/// Apply Projection from Outline
				/// </summary>
				/// <param name="outline">Outline</param>
				/// <returns>projected points from Outline</returns>
				#endregion
		    public static List<XYZ> Project(this Outline outline)
				{
					Line line = outline.GetLine();
					Plane plane = XYZ.BasisZ.GetPlaneByNormalAndOrigin(outline.MinimumPoint);
					return line.Project(plane).Tessellate().ToList();
				}

				#region Documentation
				/// <summary>
				/// Get Plane rectangle from Outline
				/// </summary>
				/// <param name="outline">Outline</param>
				/// <returns>rectangle corner points from Outline</returns>
				#endregion
				public static List<XYZ> GetRectanglePlane(this Outline outline)
				{
					XYZ point1 = outline.MinimumPoint;
					XYZ point3 = outline.MaximumPoint;

					XYZ point2 = new XYZ(point1.X, point3.Y, point1.Z);
					XYZ point4 = new XYZ(point3.X, point1.Y, point1.Z);

					point3 = point3.TransformZ(ZType.MoveTo, point1.Z);

					return new List<XYZ> { point1, point2, point3, point4 };
				}

				#region Documentation
				/// <summary>
				/// Get Plane rectangle from Outline
				/// </summary>
				/// <param name="outline">Outline</param>
				/// <returns>rectangle CurveLoop from Outline</returns>
				#endregion
				public static CurveLoop GetCurveloopPlane(this Outline outline)
				{
					return GetRectanglePlane(outline).ToCurveloop();
				}

				#region Documentation
				/// <summary>
				/// Intersection of two types of Outlines; Instance Outlines
				/// </summary>
				/// <param name="outline">current Outline</param>
				/// <param name="outline2">to compare Outline</param>
				/// <param name="tolerance">tolerance</param>
				/// <returns>true false evaluation</returns>
				#endregion
				public static bool IsIntersectOrContains(this Outline outline, Outline outline2, double tolerance)
				{
					return outline.Intersects(outline2, tolerance) || outline.ContainsOtherOutline(outline2, tolerance) || outline2.ContainsOtherOutline(outline, tolerance);
				}

				#region Documentation
				/// <summary>
				/// Intersection of two types of Outlines; Instance Outlines without Tolerance
				/// </summary>
				/// <param name="outline">current Outline</param>
				/// <param name="outline2">to compare Outline</param>
				/// <returns>true false evaluation</returns>
				#endregion
				public static bool IsIntersectOrContains(this Outline outline, Outline outline2)
				{
					return outline.Intersects(outline2, 0d) || outline.ContainsOtherOutline(outline2, 0d) || outline2.ContainsOtherOutline(outline, 0d);
				}

				#region Documentation
		        /// <summary>
		        /// Is on point of Outline
		        /// </summary>
		        /// <param name="bb">Outline</param>
		        /// <param name="p">XYZ point</param>
		        /// <returns>true false evaluate point of outline</returns>
		        #endregion
		        public static bool IsPointIn(this Outline bb,XYZ p)
		        {
		            return p.Z >= bb.MinimumPoint.Z && p.Z <= bb.MaximumPoint.Z && (0 > CaltatraMath.Compare(bb.MinimumPoint, p) && 0 > CaltatraMath.Compare(p, bb.MaximumPoint));
		        }
		}
}
