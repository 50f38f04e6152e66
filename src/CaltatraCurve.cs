/*
 * Extension helpers for Revit curves, lines, elements and geometry: direction and angle, point
 * sampling along a curve, rotation and length offsets, conversion to lines and curve loops,
 * projection, and gathering curves from element geometry. Many helpers build on one another:
 * StartPoint, EndPoint and IsValid use the curve's tessellation, and ToLine, MidPoint and those
 * end points feed rotation, projection and loop building. Divide, CreateCurveLoop and the Offset
 * methods read the short-curve tolerance of the active document's application through McDocument,
 * so a document must be open when they run. Most Revit API failures are caught and turned into
 * empty lists, nulls or a fallback path instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
 
namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Static holder of the helpers; the private IsZero, IsEqual, IsSameDirection and
    /// IsOppositeDirection at the end serve IsParallel.
    /// </summary>
    public static class CaltatraCurve
    {
        /// <summary>
        /// The vector from the curve's start point to its end point.
        /// </summary>
        public static XYZ GetVector(this Curve curve)
        {
            // For an arc this is the chord, not a tangent, so Angle, AngleDegrees and
            // AngleDegrees180 measure the chord direction.
            return curve.GetEndPoint(1) - curve.GetEndPoint(0);
        }
        /// <summary>
        /// The points where two curves cross (none when they miss or overlap).
        /// </summary>
        public static List<XYZ> IntersectWith(this Curve curve, Curve other)
        {
            var result = new List<XYZ>();
            // Revit reports a crossing at discrete points as Overlap; any other comparison result
            // leaves the list empty.
            if (curve.Intersect(other, out IntersectionResultArray points) == SetComparisonResult.Overlap)
                foreach (IntersectionResult point in points) result.Add(point.XYZPoint);
            return result;
        }
        /// <summary>
        /// The closed band between the chain of curves and the same chain offset back by width in the
        /// XY plane, joined at both ends.
        /// </summary>
        public static CurveLoop CreateCurveLoop(this List<Curve> curves, double width)
        {
            // Each curve is offset by -width about the Z axis and reversed, and the list order is
            // reversed too, so the back chain runs from the far end of the chain toward its start.
            var back = curves.Select(x => x.CreateOffset(-width, XYZ.BasisZ).CreateReversed()).Reverse().ToList();
            // Only endpoints are collected: the start of each curve plus the end of the last, then
            // the same for the back chain. Two lines (0,0)-(10,0) and (10,0)-(10,10) give three
            // front points and three back points. Any bulge of an arc between its ends is not
            // carried into this point list.
            var points = curves.Select(x => x.GetEndPoint(0)).Concat(new[] { curves.Last().GetEndPoint(1) })
                .Concat(back.Select(x => x.GetEndPoint(0))).Concat(new[] { back.Last().GetEndPoint(1) }).ToList();
            // The point list passes through the tolerance-taking Distinct before ToCurveloop
            // builds the loop from it.
            return points.Distinct(McDocument.ActiveDocument.Application.ShortCurveTolerance).ToCurveloop();
        }
        /// <summary>
        /// Tolerance for IsZero; IsParallel applies it to the dot product of unit directions.
        /// </summary>
        private const double _eps = 1.0e-9;
        /// <summary>
        /// Lazily yields points spaced by step along the curve's raw parameter range; as an
        /// iterator it runs only when enumerated, and the tolerance is read at that time. step must
        /// be positive for the loop to advance.
        /// </summary>
        public static IEnumerable<XYZ> Divide(this Curve curve, double step)
        {
            // A curve no longer than step yields just its two endpoints.
            if(curve.Length > step)
            {
            var stVal = curve.GetEndParameter(0);
            var enVal = curve.GetEndParameter(1);
            // Converts the length step into a parameter step, treating the parameter as linear in
            // length. A curve of length 10 with parameters 0..10 and step 2.5 gives a parameter
            // step of 2.5, yielding points at 0, 2.5, 5 and 7.5.
            var parameterStep = (enVal - stVal) / curve.Length * step;
            var tempVal = stVal;
                do
                {
                    // normalized is false, so tempVal is a raw parameter between the curve's end
                    // parameters.
                    yield return curve.Evaluate(tempVal, false);
                    tempVal += parameterStep;
                }
                while (tempVal < enVal);
                // tempVal - parameterStep is the last sampled parameter; in the example above that
                // is 7.5, which is 2.5 from the end, so the end point is added. It is skipped only
                // when the last sample already sits at the end within the tolerance.
                if (Math.Abs(tempVal - parameterStep - enVal) > McDocument.ActiveDocument.Application.ShortCurveTolerance)
                {
                    yield return curve.GetEndPoint(1);
                }
            }
            else
            {
                yield return curve.GetEndPoint(0);
                yield return curve.GetEndPoint(1);
            }
        }

        /// <summary>
        /// Builds an id of at most 8 characters from the curve's shape; an invalid or null curve
        /// gives "0".
        /// </summary>
        public static string UniqueId(this Curve curve)
        {
            if (!curve.IsValid())
                return "0";
            // Points are sorted by X, then Y, then Z before joining, so the same point set gives
            // the same string whichever way the curve runs; the joined text goes through
            // McString.GetGuid and its bytes are taken.
            var id = McString.GetGuid(CaltatraMath.Join(curve.Tessellate().OrderBy(x => x[0]).ThenBy(x => x[1]).ThenBy(x => x[2]).Select(x => CaltatraMath.PointTo(x)).ToList(), "")).ToByteArray();
            // The first four GUID bytes are read as an Int32 and made non-negative, giving at most
            // 10 digits.
            Int64 val = Math.Abs(BitConverter.ToInt32(id, 0));
            var revit_id = McString.PostZero(val.ToString(), 8);
            // Substring(0, 8) needs PostZero to return at least 8 characters; keeping only 8 means
            // different curves can share an id.
            return revit_id.Substring(0, 8);
        }

        public static string UniqueId(this XYZ point)
        {
            // double.ToString follows the current culture and prints full precision, so tiny
            // coordinate differences or a different culture change the id.
            var id = McString.GetGuid(CaltatraMath.Join(new List<string>{point.X.ToString(), point.Y.ToString(), point.Z.ToString() }, "")).ToByteArray();
            Int64 val = Math.Abs(BitConverter.ToInt32(id, 0));
            var revit_id = McString.PostZero(val.ToString(), 8);
            return revit_id.Substring(0, 8);
        }

        /// <summary>
        /// Quarter turn about the vertical axis through the line's midpoint.
        /// </summary>
        public static Line Rotate(this Line curve)
        {
            return curve.Rotate(Math.PI / 2);
        }

        public static Curve Rotate(this Curve curve)
        {
            return curve.Rotate(Math.PI / 2);
        }

        public static Line Rotate(this Line curve, double angle)
        {
            // The axis is vertical through MidPoint, so a line along X turns to run along Y around
            // the same centre.
            Transform tsfm = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, curve.MidPoint());
            // CreateTransformed returns a Curve; ToLine gives back the Line type.
            return curve.CreateTransformed(tsfm).ToLine();
        }

        public static Curve Rotate(this Curve curve, double angle)
        {
            Transform tsfm = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, curve.MidPoint());
            return curve.CreateTransformed(tsfm);
        }

        /// <summary>
        /// Rotates about a horizontal axis perpendicular to the line in plan. A line from (0,0,0)
        /// to (2,0,0) gets the Y direction as its axis through (1,0,0), so a quarter turn makes it
        /// vertical.
        /// </summary>
        public static Line RotateZ(this Line curve)
        {
            Transform tsfm = Transform.CreateRotationAtPoint(curve.Rotate().ToLine().Direction, Math.PI / 2, curve.MidPoint());
            return curve.CreateTransformed(tsfm).ToLine();
        }

        public static Line RotateZ(this Line curve, double angle)
        {
            Transform tsfm = Transform.CreateRotationAtPoint(curve.Rotate().ToLine().Direction, angle, curve.MidPoint());
            return curve.CreateTransformed(tsfm).ToLine();
        }

        /// <summary>
        /// For a non-line curve the axis comes from the chord of the plan-rotated curve.
        /// </summary>
        public static Curve RotateZ(this Curve curve)
        {
            Transform tsfm = Transform.CreateRotationAtPoint(curve.Rotate().ToLine().Direction, Math.PI / 2, curve.MidPoint());
            return curve.CreateTransformed(tsfm);
        }

        public static Curve RotateZ(this Curve curve, double angle)
        {
            Transform tsfm = Transform.CreateRotationAtPoint(curve.Rotate().ToLine().Direction, angle, curve.MidPoint());
            return curve.CreateTransformed(tsfm);
        }

        public static Line SetLength(this Line line, double length)
        {
            // Keeps the midpoint and direction; the XYZ ToLine helper builds the new line from
            // them and the length.
            var center = line.MidPoint();
            var direction = line.Direction;
            return center.ToLine(direction, length);
        }

        /// <summary>
        /// Samples by normalized parameter, so step and offsets are divided by the length. Length
        /// 10, step 3, offsets 1 and 2 give step 0.3, start 0.1 and limit 0.8, so samples fall at
        /// 0.1, 0.4 and 0.7.
        /// </summary>
        public static List<XYZ> Tessellate(this Curve curve, double step, double start_offset, double end_offset)
        {
            var step_par = step / curve.Length;
            var s_offset = start_offset / curve.Length;
            var e_offset = end_offset / curve.Length;
            var temp_par = s_offset;
            var result = new List<XYZ>();
            while (temp_par <= 1 - e_offset)
            {
                try
                {
                    // An Evaluate failure ends sampling and keeps the points gathered so far.
                    result.Add(curve.Evaluate(temp_par, true));
                }
                catch
                {
                    break;
                }
                temp_par += step_par;
            }
            // Last() needs at least one sample, so start_offset must not pass length minus
            // end_offset. The end point is appended only when no end offset is asked for.
            if (!result.Last().IsAlmostEqualTo(curve.EndPoint()) && end_offset == 0)
            {
                result.Add(curve.EndPoint());
            }

            return result;
        }

        /// <summary>
        /// Same as above without offsets. Length 10 and step 4 sample 0, 0.4 and 0.8, then the end
        /// is appended, giving 4 points.
        /// </summary>
        public static List<XYZ> Tessellate(this Curve curve, double step)
        {
            var step_par = step / curve.Length;
            var temp_par = 0.0d;
            var result = new List<XYZ>();
            while (temp_par <= 1)
            {
                try
                {
                    result.Add(curve.Evaluate(temp_par, true));
                }
                catch
                {
                    break;
                }
                temp_par += step_par;
            }
            if (!result.Last().IsAlmostEqualTo(curve.EndPoint()))
            {
                result.Add(curve.EndPoint());
            }

            return result;
        }

        /// <summary>
        /// Equal parameter steps of 1/count_segment: 4 segments give 0, 0.25, 0.5, 0.75 and 1, five
        /// points. A count of 0 makes the step infinite, so only the start is sampled and the end
        /// is appended.
        /// </summary>
        public static List<XYZ> Tessellate(this Curve curve, int count_segment)
        {
            var step_par = 1.0d / count_segment;
            var temp_par = 0.0d;
            var result = new List<XYZ>();
            while (temp_par <= 1)
            {
                try
                {
                    result.Add(curve.Evaluate(temp_par, true));
                }
                catch
                {
                    break;
                }
                temp_par += step_par;
            }
            // Covers sums that stop just short of 1 through floating-point rounding: the end is
            // added when the last sample misses it.
            if (!result.Last().IsAlmostEqualTo(curve.EndPoint()))
            {
                result.Add(curve.EndPoint());
            }

            return result;
        }

        public static List<XYZ> Tessellate(this Curve curve, int count_segment, double start_offset, double end_offset)
        {
            // The step is a fraction of the whole curve, not of the trimmed span. Count 4 with
            // offsets 1 and 1 on length 10 samples 0.1, 0.35, 0.6 and 0.85, stopping before 0.9.
            var step_par = 1.0d / count_segment;
            var s_offset = start_offset / curve.Length;
            var e_offset = end_offset / curve.Length;
            var temp_par = s_offset;
            var result = new List<XYZ>();
            while (temp_par <= 1-e_offset)
            {
                try
                {
                    result.Add(curve.Evaluate(temp_par, true));
                }
                catch
                {
                    break;
                }
                temp_par += step_par;
            }
            if (!result.Last().IsAlmostEqualTo(curve.EndPoint()) && end_offset == 0)
            {
                result.Add(curve.EndPoint());
            }

            return result;
        }

        public static bool IsCurve(this Element el)
        {
           var cat = el.BuiltCategory();
           // Elements with a curve location count, and so do columns, structural columns, windows
           // and doors, whatever their location kind.
           if (el.Location is LocationCurve || cat == BuiltInCategory.OST_Columns || cat == BuiltInCategory.OST_StructuralColumns || cat == BuiltInCategory.OST_Windows  || cat == BuiltInCategory.OST_Doors)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsCurveLoop(this Element el)
        {
            var cat = el.BuiltCategory();
            // Floors, ceilings, footprint roofs, beam systems, area and fabric reinforcement and
            // spatial elements such as rooms count as loop-shaped.
            if (el is Autodesk.Revit.DB.Floor || el is Autodesk.Revit.DB.Ceiling || el is Autodesk.Revit.DB.FootPrintRoof  || el is Autodesk.Revit.DB.BeamSystem || el is AreaReinforcement || el is FabricArea || el is SpatialElement)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Collects curves at the top level and, through recursion, from instance symbol geometry
        /// moved into place by each instance's transform; solids and other objects are ignored.
        /// </summary>
        public static IList<Curve> GetCurves(this GeometryElement geomElem)
        {
            var curves = new List<Curve>();
            foreach (var geomObj in geomElem)
            {
                if (geomObj is Curve)
                {
                    var curve = (Curve) geomObj;
                    curves.Add(curve);
                }
                else if (geomObj is GeometryInstance)
                {
                    var geomInst = (GeometryInstance)geomObj;
                    foreach (var gc in geomInst.SymbolGeometry.GetTransformed(geomInst.Transform).GetCurves())
                    {
                        curves.Add(gc);
                    }
                }
            }
            return curves;
        }

        /// <summary>
        /// Only Invisible is passed on as Invisible; any other value becomes Visible. The element's
        /// link instance goes along so linked geometry is transformed.
        /// </summary>
        public static List<Curve> GetCurves(this McElement mcelem, View view, GeometryVisibility type = GeometryVisibility.Visible)
        {
            GeometryVisibility t = GeometryVisibility.Visible;
            if (type == GeometryVisibility.Invisible)
                t = GeometryVisibility.Invisible;

            return mcelem.Element.GetCurves(mcelem.LinkElement, view, t);
        }

        /// <summary>
        /// Visible geometry is read with options; the Invisible case goes to GetCurvesNonVisible.
        /// </summary>
        public static List<Curve> GetCurves(this Element elem, RevitLinkInstance rlink, View view, GeometryVisibility type = GeometryVisibility.Visible)
        {
            Options options;
            GeometryElement geomElems;
            Transform transfLink;
            if (type == GeometryVisibility.Visible)
            {
                options = new Options();
                if (view != null)
                {
                    options.View = view;
                }
                // A null view is not a View3D either, so model geometry read without a view also
                // asks for Fine detail.
                if (view is View3D == false)
                {
                    try
                    {
                        // Setting DetailLevel can throw; the error is swallowed and geometry is
                        // still read.
                        options.DetailLevel = ViewDetailLevel.Fine;
                    }
                    catch
                    {
                    }
                }
                // References are computed so the returned curves can carry references.
                options.ComputeReferences = true;
                geomElems = elem.get_Geometry(options);
                // A family instance with no geometry from the first read falls back to its
                // original family geometry, which Revit returns before the instance transform is
                // applied.
                if (geomElems == null && elem is FamilyInstance)
                {
                    options = new Options();
                    try
                    {
                        options.DetailLevel = ViewDetailLevel.Fine;
                    }
                    catch
                    {
                    }
                    geomElems = ((FamilyInstance)elem).GetOriginalGeometry(options);
                }
                if (geomElems != null)
                {
                    if (rlink != null)
                    {
                        // Moves geometry from the linked document's coordinates into the host's.
                        transfLink = rlink.GetTotalTransform();
                        geomElems = geomElems.GetTransformed(transfLink);
                    }
                    return geomElems.GetCurves().ToList();
                }
                else
                {
                    return new List<Curve>();
                }
            }
            else
            {
                List<Curve> hidden_curves;
                // The hidden-curve output is not used here.
                return elem.GetCurvesNonVisible(rlink, view, out hidden_curves);
            }
        }

        /// <summary>
        /// No link and no view: visible model geometry in the element's own document coordinates.
        /// </summary>
        public static List<Curve> GetCurves(this Element elem)
        {
            return elem.GetCurves(null, null);
        }

        /// <summary>
        /// A curve counts as valid when it is not null and Revit can tessellate it; UniqueId
        /// depends on this check.
        /// </summary>
        public static bool IsValid(this Curve curve)
        {
            if (curve == null)
                return false;
            try
            {
                curve.Tessellate();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static XYZ StartPoint(this Curve curve)
        {
            // Tessellates the whole curve on each call to get its first point.
            return curve.Tessellate().First();
        }

        public static XYZ MidPoint(this Curve curve)
        {
            try
            {
                // Normalized 0.5 is the halfway parameter; if Evaluate throws, the list MidPoint
                // helper on the tessellated points is used.
                return curve.Evaluate(0.5, true);
                
            }
            catch
            {
               return curve.Tessellate().ToList().MidPoint();
            }
        }

        public static double Angle(this Curve cur)
        {
            var vector = cur.GetVector();
            // GetAngle's value is multiplied by π/180, converting degrees to radians: 90 becomes
            // about 1.5708.
            return vector.X.GetAngle(vector.Y) / (180 / Math.PI);
        }

        public static double AngleDegrees(this Curve cur)
        {
            var vector = cur.GetVector();
            var angle = vector.X.GetAngle(vector.Y);
            // Values that round to 0.0 at one decimal snap to 0, so -0.04 gives 0 instead of
            // 359.96; other negatives wrap, so -90 gives 270.
            if (Math.Round(angle, 1).Equals(0))
            {
                angle = 0;
            }
            else if (angle < 0)
            {
                angle = 360 + angle;
            }

            return angle;
        }
        public static double AngleDegrees180(this Curve cur)
        {
            var vector = cur.GetVector();
            var angle = vector.X.GetAngle(vector.Y);
            // Rounding happens first, and the result is folded into [0, 180): -45 gives 135, 200
            // gives 20, and 180 gives 0, so opposite directions share a value.
            angle = Math.Round(angle, 1);
            if (angle.Equals(0))
            {
                angle = 0;
            }
            else if (angle < 0)
            {
                angle = 180 + angle;
            }
            else if (angle >= 180)
            {
                angle = angle - 180;
            }

            return angle;
        }

        public static XYZ EndPoint(this Curve curve)
        {
            // Last tessellated point; like StartPoint it tessellates on each call.
            return curve.Tessellate().Last();
        }

        /// <summary>
        /// Thickens a curve into a closed band of the given width. Arcs keep their own normal; any
        /// other curve is replaced by its chord line.
        /// </summary>
        public static CurveLoop ToCurveloop(this Curve cur, double width)
        {
            XYZ normal = XYZ.Zero;
            if (cur is Arc)
            {
                 normal = (cur as Arc).Normal;
            }

            var s_pt = cur.StartPoint();
            var e_pt = cur.EndPoint();
            Curve c;
            if (cur is Arc)
            {
                // The arc is rebuilt through its start, end and midpoint before thickening.
                c = (Curve) Arc.Create(cur.StartPoint(), cur.EndPoint(), cur.Evaluate(0.5, true));
                return CurveLoop.CreateViaThicken(c, width, normal);
            }
            else
            {
                c = cur.ToLine();
                // Start and end within CaltatraConverter.ToFt(1) of each other in both X and Y
                // mark a near-vertical chord. CreateViaThicken needs a normal perpendicular to the
                // curve, so BasisY is used there instead of BasisZ.
                if (s_pt.X.IsEquals(e_pt.X, CaltatraConverter.ToFt(1)) && s_pt.Y.IsEquals(e_pt.Y, CaltatraConverter.ToFt(1)))
                {
                    return CurveLoop.CreateViaThicken(c, width, XYZ.BasisY);
                }
                else
                {
                    return CurveLoop.CreateViaThicken(c, width, XYZ.BasisZ);
                }
            }
        }

        public static CurveLoop ToCurveloop(this List<Curve> curves, double shortcurve)
        {
            // A zero threshold skips rebuilding and returns the plain loop, or null if Revit
            // rejects the curves.
            if (shortcurve == 0)
            {
                try
                {
                    return CurveLoop.Create(curves);
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                try
                {
                    // Rebuilding runs when any curve is shorter than the threshold or the closing
                    // gap is below it. A chain that already closes has a gap of zero, so any
                    // positive threshold sends closed chains here too.
                    if (curves.Where(x => x.Length < shortcurve).Count() > 0 ||
                        curves[(curves.Count - 1)].EndPoint().DistanceTo(curves[0].StartPoint()) < shortcurve)
                    {
                        var finded_curves = new List<Curve>();
                        var point = curves[0].StartPoint();
                        foreach (var c in curves)
                        {
                            // Lines shorter than the threshold are dropped, and each kept line
                            // starts where the previous kept curve ended, so a dropped gap is
                            // absorbed. Lines of length 10, 0.001 and 10 with threshold 0.01 lose
                            // the middle line, and the third is rebuilt from the first line's end.
                            if (c is Line)
                            {
                                var end_point = c.EndPoint();
                                if (c.Length >= shortcurve)
                                {
                                    finded_curves.Add(Line.CreateBound(point, end_point));
                                    point = end_point;
                                }
                            }
                            else
                            {
                                // Non-line curves are kept unchanged and only move the running
                                // point to their end.
                                finded_curves.Add(c);
                                point = c.EndPoint();
                            }
                        }
                        // Closes any remaining gap. A leading line is rebuilt to start at the last
                        // curve's end; otherwise the last curve becomes a line from its start to
                        // the first curve's start. An empty list throws here and is caught by the
                        // outer catch.
                        if (finded_curves[0].StartPoint().DistanceTo(finded_curves.Last().EndPoint()) > 0)
                        {
                            if (finded_curves[0] is Line)
                                finded_curves[0] = Line.CreateBound(finded_curves.Last().EndPoint(), finded_curves[0].EndPoint());
                            else
                                finded_curves[finded_curves.Count - 1] = Line.CreateBound(finded_curves.Last().StartPoint(), finded_curves[0].StartPoint());
                        }
                        try
                        {
                            // If the rebuilt loop fails or is invalid, control falls through to a
                            // plain loop from the untouched input.
                            var curveloop_tmp = CurveLoop.Create(finded_curves);
                            if (curveloop_tmp != null && curveloop_tmp.IsValidObject)
                            {
                                return curveloop_tmp;

                            }
                        }
                        catch
                        {

                        }
                    }
                    
                }
                catch
                {

                }
                try
                {
                    return CurveLoop.Create(curves);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Zero threshold: no short-curve rebuilding.
        /// </summary>
        public static CurveLoop ToCurveloop(this List<Curve> curves)
        {
            return curves.ToCurveloop(0);
        }

        public static bool IsVertical(this Curve curve)
        {
            // Uses the chord direction for non-line curves.
            return curve.ToLine().Direction.IsVertical();
        }
        public static bool IsHorizontal(this Curve curve)
        {
            return curve.ToLine().Direction.IsHorizontal();
        }
        public static bool IsHorizontalX(this Curve curve)
        {
            // Exact comparison with no tolerance: a direction X of 0.9999999999 gives false,
            // unlike the 0.0001 tolerance in IsHorizontalY.
            if (Math.Abs(curve.ToLine().Direction.X).Equals(1))
            {
                return true;
            }
            return false;
        }
        public static bool IsHorizontalY(this Curve curve)
        {
            if (curve is Line)
            {
                // Both branches apply the same test, since ToLine returns a Line unchanged.
                return Math.Abs((curve as Line).Direction.Y).IsEquals(1, 0.0001);
            }
            else if (Math.Abs(curve.ToLine().Direction.Y).IsEquals(1, 0.0001))
            {
                return true;
            }
            return false;
        }

        public static Line ToLine(this Curve curve)
        {
            if (curve is Line)
            {
                return curve as Line;
            }
            else
            {
                // The chord from the tessellated ends. A closed curve such as a full circle has
                // coincident ends, which Line.CreateBound rejects.
                return Line.CreateBound(curve.StartPoint(), curve.EndPoint());
            }
        }

        public static Curve ProjectXY(this Curve curve3d)
        {
            if (curve3d is Line)
            {
                // Start, end and midpoint go through TransformZ(ZType.MoveTo, 0) before the curve
                // is rebuilt; only lines and arcs are handled, and other types give null.
                return Line.CreateBound(curve3d.StartPoint().TransformZ(ZType.MoveTo, 0), curve3d.EndPoint().TransformZ(ZType.MoveTo, 0));
            }
            else if (curve3d is Arc)
            {
                return Arc.Create(curve3d.StartPoint().TransformZ(ZType.MoveTo, 0), curve3d.EndPoint().TransformZ(ZType.MoveTo, 0), curve3d.MidPoint().TransformZ(ZType.MoveTo, 0));
            }
            else
            {
                return null;
            }
        }

        public static BoundingBoxXYZ GetBoundingBoxXYZ(this Curve curve)
        {
            // The box encloses the tessellated points, so it depends on tessellation density for
            // curved shapes.
            return curve.Tessellate().ToList().ToBoundingBox();
        }

        public static Curve Project(this Curve curve, Plane plan)
        {
           if (curve is Line)
           {
                // Lines are projected by their ends, arcs by start, end and midpoint as a new
                // three-point arc; other curve types give null.
                return Line.CreateBound((curve as Line).StartPoint().Project(plan), (curve as Line).EndPoint().Project(plan));
           }
           else if (curve is Arc)
            {
                var arc = curve as Arc;
                return Arc.Create(arc.GetEndPoint(0).Project(plan), arc.GetEndPoint(1).Project(plan), arc.Evaluate(0.5, true).Project(plan));
            }

            else
            {
                return null;
            }
        }

        public static XYZ Center(this Curve curve)
        {
            // Arcs and ellipses report their own centre; any other curve falls back to its chord
            // midpoint.
            if (curve is Arc)
                return (curve as Arc).Center;
            else if (curve is Ellipse)
                return (curve as Ellipse).Center;
            else
            {
                return curve.ToLine().MidPoint();
            }
        }

        public static double Radius(this Curve curve)
        {
            if (curve is Arc)
                return (curve as Arc).Radius;
            else if (curve is Ellipse)
            {
                var el = curve as Ellipse;
                var pt = el.Center;
                // For an ellipse, the result is the largest of its two radii and the distance from
                // the centre to the farthest tessellated point; non-conic curves give 0.
                var distance_pt = curve.Tessellate().OrderByDescending(x => x.DistanceTo(pt)).First().DistanceTo(pt);
                return Math.Max(Math.Max(el.RadiusX, el.RadiusY), distance_pt);
            }
            else
            {
                return 0;
            }
        }

        public static double ProjectDistance(this Line curve, XYZ pnt)
        {
            // -1 marks a failed projection, since a real distance is never negative.
            var project = curve.Project(pnt);
            if (project != null)
                return project.XYZPoint.DistanceTo(pnt);
            else
                return -1;
        }

        public static XYZ ProjectXYZ(this Line curve, XYZ pnt)
        {
            var project = curve.Project(pnt);
            if (project != null)
                return project.XYZPoint;
            else
                return null;
        }

        public static XYZ ProjectXYZ(this Curve curve, XYZ pnt)
        {
            var project = curve.Project(pnt);
            if (project != null)
                return project.XYZPoint;
            else
                return null;
        }
        /// <summary>
        /// Moves both ends outward along the direction by offset, so the length becomes len +
        /// 2·offset: 10 with offset 1 gives 12, and offset -4.5 gives 1. A result below the
        /// short-curve tolerance returns the original line unchanged.
        /// </summary>
        public static Line Offset(this Line line, double offset)
        {
            var len = line.Length;
            if (len + offset * 2 >= McDocument.ActiveDocument.Application.ShortCurveTolerance)
            {
                var direction_line = line.Direction.Multiply(offset);
                var start_point = line.GetEndPoint(0).Add(direction_line.Negate());
                var end_point = line.GetEndPoint(1).Add(direction_line);
                return Line.CreateBound(start_point, end_point);
            }
            else
                return line;
            
        }

        /// <summary>
        /// Any XYZType other than StartPoint or EndPoint returns the line unchanged.
        /// </summary>
        public static Line Offset(this Line line, XYZType type, double offset)
        {
            if (type == XYZType.StartPoint)
                return line.OffsetStart(offset);
            else if (type == XYZType.EndPoint)
                return line.OffsetEnd(offset);
            else return line;
        }

        private static Line OffsetStart(this Line line, double offset)
        {
            var len = line.Length;
            // The guard uses len + 2·offset even though only the start moves. Length 1 with offset
            // -0.6 fails the guard at -0.2 and stays unchanged, though moving one end would leave
            // 0.4.
            if (len + offset * 2 >= McDocument.ActiveDocument.Application.ShortCurveTolerance)
            {
                var direction_line = line.Direction.Multiply(offset);
                var start_point = line.GetEndPoint(0).Add(direction_line.Negate());
                var end_point = line.GetEndPoint(1);
                return Line.CreateBound(start_point, end_point);
            }
            else
                return line;

        }

        private static Line OffsetEnd(this Line line, double offset)
        {
            var len = line.Length;
            // Same guard as OffsetStart; only the end point moves, by offset along the direction.
            if (len + offset * 2 >= McDocument.ActiveDocument.Application.ShortCurveTolerance)
            {
                var direction_line = line.Direction.Multiply(offset);
                var start_point = line.GetEndPoint(0);
                var end_point = line.GetEndPoint(1).Add(direction_line);
                return Line.CreateBound(start_point, end_point);
            }
            else
                return line;
        }

        /// <summary>
        /// Finds a normal from the tessellation using the chord d from the first to the last point.
        /// </summary>
        public static XYZ Normal(this Curve curve)
        {
            var tess_cur = curve.Tessellate();
            var n = tess_cur.Count;
            var origin = tess_cur[0];
            var d = tess_cur[n - 1] - origin;
            XYZ e;
            XYZ normal = null;
            if (2 == n)
            {
                // Two points means a straight chord: it is crossed with Z, or with Y when the
                // chord is nearly vertical. d = (1,0,0) crossed with Z gives (0,-1,0).
                e = ( Math.Abs(d.X) + Math.Abs(d.Y) > CaltatraMath.TolPointOnPlane ) ? XYZ.BasisZ : XYZ.BasisY;
                normal = d.CrossProduct(e).Normalize();
            }
            else
            {
                var i = 0;
                // Uses the first intermediate point not collinear with the chord. If every point
                // is collinear, or the curve closes so d is zero, the unnormalized zero vector is
                // returned.
                while (++i < n - 1)
                {
                    e = tess_cur[i] - origin;
                    normal = d.CrossProduct(e);
                    if (!normal.IsZeroLength())
                    {
                        normal = normal.Normalize();
                        break;
                    }
                }
            }

            return normal;
        }

        public static bool InOutLine(this Curve curve, Outline outline)
        {
            // Every tessellated point must lie in the outline; the first point outside gives
            // false.
            foreach (var pt in curve.Tessellate())
            {
                if (!CaltatraOutline.IsPointIn(outline, pt))
                    return false;
            }
            return true;
        }

        public static List<Curve> Intersect(this Curve curve, Solid solid, SolidCurveIntersectionMode type)
        {
            var options = new SolidCurveIntersectionOptions();
            // The result type decides whether segments inside or outside the solid are returned; a
            // null intersection gives an empty list.
            options.ResultType = type;
            var intersection = solid.IntersectWithCurve(curve, options);
            var curves = new List<Curve>();
            if (intersection != null)
            {
                for (int i = 0; i < intersection.SegmentCount; ++i)
                {
                    curves.Add(intersection.GetCurveSegment(i));
                }
            }
            return curves;
        }

        public static bool IsParallel(this Line lin1, Line lin2)
        {
            var dir1 = lin1.Direction;
            var dir2 = lin2.Direction;
            // The dot product of unit directions must be within 1e-9 of +1 or -1, which allows an
            // angle of about 4.5e-5 radians. (1,0,0) and (-1,0,0) count as parallel.
            if (dir1.IsSameDirection(dir2)|| dir1.IsOppositeDirection(dir2))
            {
                return true;
            }
            return false;
        }

        private static bool IsZero(double a, double tolerance)
        {
            // Strict comparison: a value exactly equal to the tolerance is not zero.
            return tolerance > Math.Abs(a);
        }

        private static bool IsZero(double a)
        {
            return IsZero(a, _eps);
        }

        private static bool IsEqual(double a, double b)
        {
            return IsZero(b - a);
        }

        private static bool IsOppositeDirection(this XYZ firstVec, XYZ secondVec)
        {
            var firstNormalized = firstVec.Normalize();
            var secondNormalized = secondVec.Normalize();
            return IsEqual(firstNormalized.DotProduct(secondNormalized), -1);
        }

        private static bool IsSameDirection(this XYZ firstVec, XYZ secondVec)
        {
            var firstNormalized = firstVec.Normalize();
            var secondNormalized = secondVec.Normalize();
            return IsEqual(firstNormalized.DotProduct(secondNormalized), +1);
        }
    }
}
