/*
 * Moves points, lines, arcs, curves and curve loops in model space. Planar moves go through Polar,
 * which places a point at a distance from a base point and rotates it about the vertical axis
 * through that base; the AnglePlus variants add a quarter, half or three-quarter turn before
 * calling it. The MoveType overloads turn those planar or vertical moves into a translation vector
 * measured from the first tessellated point and apply it with CreateTransformed. Z changes either
 * add an offset or set an absolute height, and the link overloads map geometry by a link
 * instance's total transform.
 */
using Autodesk.Revit.DB;
using Quavevia.Revit.DB;
using System;

namespace Quavevia.Revit.DB
{
    public static class CaltatraTransform
    {
        /// <summary>
        /// Transform by angle and distance.
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="angplus"></param>
        /// <param name="angle"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static XYZ TransformXY(this XYZ pt, AnglePlus angplus, double angle, double distance)
        {
            // Ang90, Ang180 and Ang270 add pi/2, pi and 3pi/2 to the angle; any other value,
            // including Ang0, uses the plain angle.
            if (angplus == AnglePlus.Ang90)
                return pt.PolarP2(angle, distance);
            else if (angplus == AnglePlus.Ang180)
                return pt.PolarPi(angle, distance);
            else if (angplus == AnglePlus.Ang270)
                return pt.PolarP5(angle, distance);
            else
                return pt.Polar(angle, distance);
        }

        /// <summary>
        /// Transform by angle and distance.
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="angle"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static XYZ TransformXY(this XYZ pt, double angle, double distance)
        {
            return pt.Polar(angle, distance);
        }
        /// <summary>
        /// Transform Polar
        /// </summary>
        /// <param name="pnt"></param>
        /// <param name="angle"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        private static XYZ Polar(this XYZ pnt, double angle, double distance)
        {
            // A negative distance is treated as the same length in the opposite direction:
            // distance -2 at angle 0 becomes distance 2 at angle pi.
            if (distance < 0)
            {
                distance = Math.Abs(distance);
                angle += Math.PI;
            }
            // Builds the target on the +X side of the base point, then rotates it about the Z axis
            // through pnt, so Z is kept and the angle runs counterclockwise from +X; base (1,1,0),
            // angle pi/2 and distance 2 gives (3,1,0), which rotates to (1,3,0).
            var point = new XYZ(pnt[0] + distance, pnt[1], pnt[2]);
            // rotate to the desired angle
            return Autodesk.Revit.DB.Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, pnt).OfPoint(point);
        }
        private static XYZ PolarP2(this XYZ pnt, double angle, double distance)
        {
            if (distance < 0)
            {
                distance = Math.Abs(distance);
                angle += Math.PI;
            }
            // Quarter turn: angle 0 with distance 5 lands 5 units along +Y.
            angle += Math.PI / 2;

            return pnt.Polar(angle, distance);
        }
        private static XYZ PolarP5(this XYZ pnt, double angle, double distance)
        {
            if (distance < 0)
            {
                distance = Math.Abs(distance);
                angle += Math.PI;
            }
            // Three-quarter turn: angle 0 with distance 5 lands 5 units along -Y.
            angle += Math.PI * 3 / 2;
            return pnt.Polar(angle, distance);
        }
        private static XYZ PolarPi(this XYZ pnt, double angle, double distance)
        {
            if (distance < 0)
            {
                distance = Math.Abs(distance);
                angle += Math.PI;
            }
            // Half turn: angle 0 with distance 5 lands 5 units along -X.
            angle += Math.PI;
            return pnt.Polar(angle, distance);
        }
        public static XYZ Transform(this XYZ point, Autodesk.Revit.DB.Transform transform)
        {

            // Applies the affine map by hand: each coordinate scales its basis vector and the
            // origin is added, so an identity basis with origin (1,2,3) moves (0,0,0) to (1,2,3).
            double x = point.X;
            double y = point.Y;
            double z = point.Z;
            var vx = transform.BasisX;
            var vy = transform.BasisY;
            var vz = transform.BasisZ;
            var c = transform.Origin;
            var dx = x * vx.X + y * vy.X + z * vz.X + c.X;
            var dy = x * vx.Y + y * vy.Y + z * vz.Y + c.Y;
            var dz = x * vx.Z + y * vy.Z + z * vz.Z + c.Z;
            return new XYZ(dx, dy, dz);
        }
        public static XYZ Transform(this XYZ point, XYZ normal, double length)
        {
            // Translates by normal scaled by length; normal is not normalized here, so a vector of
            // length 2 doubles the move.
            var transform = Autodesk.Revit.DB.Transform.CreateTranslation(normal * length);
            return point.Transform(transform);
        }
        /// <summary>
        /// Transform By ZType.MoveTo or ZType.Add
        /// </summary>
        /// <param name="pnt"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XYZ TransformZ(this XYZ pnt, ZType type, double value)
        {
            // Add offsets the current Z; every other ZType replaces Z with value as an absolute
            // height.
            if (type == ZType.Add)
                return new XYZ(pnt.X, pnt.Y, pnt.Z + value);
            else
                return new XYZ(pnt.X, pnt.Y, value);
        }
        /// <summary>
        /// Transform By ZType.MoveTo or ZType.Add
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Line TransformZ(this Line curve, ZType type, double value)
        {
            if (type == ZType.MoveTo)
            {
                // Returns null when the moved endpoints would be closer than the active document's
                // short-curve tolerance, because Line.CreateBound rejects such short lines; for
                // example, a vertical line moved to a single height collapses to a point.
                if (curve.StartPoint().TransformZ(ZType.MoveTo, value).DistanceTo(curve.EndPoint().TransformZ(ZType.MoveTo, value)) < McDocument.ActiveDocument.Application.ShortCurveTolerance)
                    return null;

                return Line.CreateBound(curve.StartPoint().TransformZ(ZType.MoveTo, value), curve.EndPoint().TransformZ(ZType.MoveTo, value));
            }
            else
            {
                // Any type other than MoveTo shifts both ends by the same offset, which leaves the
                // length unchanged, so this check rejects lines that are already shorter than the
                // tolerance.
                if (curve.StartPoint().TransformZ(ZType.Add, value).DistanceTo(curve.EndPoint().TransformZ(ZType.Add, value)) < McDocument.ActiveDocument.Application.ShortCurveTolerance)
                    return null;

                return Line.CreateBound(curve.StartPoint().TransformZ(ZType.Add, value), curve.EndPoint().TransformZ(ZType.Add, value));
            }
        }

        /// <summary>
        /// Transform By ZType.MoveTo or ZType.Add
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Curve TransformZ(this Curve curve, ZType type, double value)
        {
            // Lines go through the Line overload and can come back null from its length check.
            if (curve is Line)
            {
                return curve.ToLine().TransformZ(type, value);
            }
            else if (curve is Arc)
            {
                // Arcs are rebuilt through their start, end and midpoint after the height change;
                // if Arc.Create throws, for example when the points become collinear after
                // flattening a vertical arc, the exception is swallowed and the method falls
                // through to null.
                try
                {
                    if (type == ZType.MoveTo)
                        return Arc.Create(
                        curve.StartPoint().TransformZ(ZType.MoveTo, value),
                            curve.EndPoint().TransformZ(ZType.MoveTo, value),
                            curve.MidPoint().TransformZ(ZType.MoveTo, value)
                        );
                    else
                        return Arc.Create(
                        curve.StartPoint().TransformZ(ZType.Add, value),
                            curve.EndPoint().TransformZ(ZType.Add, value),
                            curve.MidPoint().TransformZ(ZType.Add, value)
                        );
                }
                catch
                {
                }
            }
            // Null is also the result for every curve type other than Line and Arc.
            return null;
        }
        /// <summary>
        /// Transform By RevitLinkInstance.
        /// </summary>
        /// <param name="loc"></param>
        /// <param name="rvtlink"></param>
        /// <returns></returns>
        public static XYZ Transform(this XYZ loc, RevitLinkInstance rvtlink)
        {
            // With no link, the point is returned as given; otherwise the link instance's total
            // transform is applied to it.
            if (rvtlink != null)
                return rvtlink.GetTotalTransform().OfPoint(loc);
            else
                return loc;
        }
        /// <summary>
        /// Transform By MoveType and Value.
        /// </summary>
        /// <param name="curveloop"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CurveLoop Transform(this CurveLoop curveloop, MoveType type, double value)
        {
            var returncurveloop = curveloop;
            // The first tessellated point only serves as a reference: moving it and subtracting
            // the original gives a pure translation vector, so MoveType.X with value 3 yields
            // (3,0,0), and value -3 yields about (-3,0,0) through Polar's sign flip.
            var ptX = curveloop.Tessellate()[0];
            if (type == MoveType.X)
            {
                var transform = Autodesk.Revit.DB.Transform.CreateTranslation(ptX.TransformXY(AnglePlus.Ang0, 0, value) - ptX);
                returncurveloop = curveloop.CreateTransformed(transform);
            }
            else if (type == MoveType.Y)
            {
                // Ang90 routes to PolarP2, so angle 0 points along +Y and the vector is
                // (0,value,0).
                var transform = Autodesk.Revit.DB.Transform.CreateTranslation(ptX.TransformXY(AnglePlus.Ang90, 0, value) - ptX);
                returncurveloop = curveloop.CreateTransformed(transform);
            }
            else if (type == MoveType.Z)
            {
                var transform = Autodesk.Revit.DB.Transform.CreateTranslation(ptX.TransformZ(ZType.Add, value) - ptX);
                returncurveloop = curveloop.CreateTransformed(transform);
            }
            else if (type == MoveType.Normal && curveloop.HasPlane())
            {
                // Normal moves require a planar loop; when HasPlane is false, or for any unmatched
                // type, the original loop object is returned untouched.
                var transform = Autodesk.Revit.DB.Transform.CreateTranslation(curveloop.Normal() * value);
                returncurveloop = curveloop.CreateTransformed(transform);
            }
            else if (type == MoveType.NormalNegate && curveloop.HasPlane())
            {
                var transform = Autodesk.Revit.DB.Transform.CreateTranslation(curveloop.Normal().Negate() * value);
                returncurveloop = curveloop.CreateTransformed(transform);
            }

            return returncurveloop;
        }
        /// <summary>
        /// Transform by RevitLinkInstance
        /// </summary>
        /// <param name="curveloop"></param>
        /// <param name="rlink"></param>
        /// <returns></returns>
        public static CurveLoop Transform(this CurveLoop curveloop, RevitLinkInstance rlink)
        {
            // A null link returns the same loop object; otherwise the result is a copy transformed
            // by the link instance's total transform.
            if (rlink != null)
                return curveloop.CreateTransformed(rlink.GetTotalTransform());
            else
                return curveloop;
        }
        /// <summary>
        /// Transform By MoveType and Value
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Curve Transform(this Curve curve, MoveType type, double value)
        {
            var returnCurve = curve;
            // Uses the same reference-point scheme as the CurveLoop overload, but handles only X,
            // Y and Z; Normal and NormalNegate return the input curve itself.
            var ptX = curve.Tessellate()[0];
            if (type == MoveType.X)
            {
                var transform = Autodesk.Revit.DB.Transform.CreateTranslation(ptX.TransformXY(AnglePlus.Ang0, 0, value) - ptX);
                returnCurve = curve.CreateTransformed(transform);
            }
            else if (type == MoveType.Y)
            {
                var transform = Autodesk.Revit.DB.Transform.CreateTranslation(ptX.TransformXY(AnglePlus.Ang90, 0, value) - ptX);
                returnCurve = curve.CreateTransformed(transform);
            }
            else if (type == MoveType.Z)
            {
                var transform = Autodesk.Revit.DB.Transform.CreateTranslation(ptX.TransformZ(ZType.Add, value) - ptX);
                returnCurve = curve.CreateTransformed(transform);
            }

            return returnCurve;
        }
    }
}
