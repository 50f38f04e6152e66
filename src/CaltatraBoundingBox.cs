/*
 * Builds Revit axis-aligned boxes from point lists, faces, curve loops and elements, and derives
 * face loops, solids, heights and offset boxes from them. Many helpers round-trip through a
 * two-point list: Tessellate turns a box into its Min and Max, and ToBoundingBox sends any point
 * list through ToPnts and then GetBox, which reads entries 0 and 1. Element boxes come from
 * get_BoundingBox, except for family instances hosted in a curtain wall, which are boxed from
 * their visible curves. When a link instance is given, all eight corners are moved by the link's
 * total transform and boxed again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public static partial class CaltatraBoundingBox
    {
        /// <summary>
        /// Entry 0 becomes Min and entry 1 becomes Max with no reordering, so the list must already
        /// be in that order; later entries are ignored and fewer than two entries throws.
        /// </summary>
        private static BoundingBoxXYZ GetBox(List<XYZ> pnts)
        {
            return new BoundingBoxXYZ() { Min = pnts[0], Max = pnts[1] };
        }
        /// <summary>
        /// Yields only the two stored corners, Min first, in the box's own coordinates; the box
        /// Transform is not applied.
        /// </summary>
        public static List<XYZ> Tessellate(this BoundingBoxXYZ bb)  // JalmeLix
        {
            return new List<XYZ>() { bb.Min, bb.Max };
        }
        public static BoundingBoxXYZ ToBoundingBox(this List<XYZ> lst) // JalmeLix
        {
            return GetBox(lst.ToPnts());
        }
        public static XYZ MidPoint(this BoundingBoxXYZ bb) // JalmeLix
        {
            return bb.ToOutline().MidPoint();
        }
        public static BoundingBoxXYZ GetBoundingBoxXYZ(this Face face)
        {
            return face.Tessellate().ToBoundingBox();
        }
        public static BoundingBoxXYZ GetBoundingBoxXYZ(this CurveLoop curveloop)
        {
            return curveloop.Tessellate().ToBoundingBox();
        }

        /// <summary>
        /// The element's box in model coordinates (moved by the link's transform); a family instance in
        /// a curtain wall is boxed by its visible lines, viewers have none.
        /// </summary>
        public static BoundingBoxXYZ GetBoundingBoxXYZ(this Element elem, RevitLinkInstance rlink = null)
        {
            // Null elements and elements in the viewer category get no box (null).
            if (elem == null || OfClass_Viewer(elem)) return null;
            // Curtain-hosted instances use their tessellated visible curves; if that does not
            // reduce to exactly two points, the code falls back to the element's own box below.
            if (elem is FamilyInstance fi && IsHostCurtain(fi))
            {
                var pnts = elem.GetBoundingBoxXYZCurves(rlink, null);
                if (pnts.Count == 2) return GetBox(pnts);
            }
            var bb = elem.get_BoundingBox(null);
            // Without a link the model box is returned as is, including a null box.
            if (bb == null || rlink == null) return bb;
            // All eight corners are transformed, not just Min and Max, so a rotated link still
            // gets a box enclosing the whole element: under a 90° turn about Z, the old Min and
            // Max alone would no longer be the extreme corners.
            var t = rlink.GetTotalTransform();
            return (from x in new[] { bb.Min.X, bb.Max.X } from y in new[] { bb.Min.Y, bb.Max.Y } from z in new[] { bb.Min.Z, bb.Max.Z }
                    select t.OfPoint(new XYZ(x, y, z))).ToList().ToBoundingBox();
        }
        public static XYZ BBMax(this Element elem)
        {
            return elem.GetBoundingBoxXYZ().Max;
        }

        /// <summary>
        /// Matches on the category id against OST_Viewers; an element without a category counts as
        /// not a viewer.
        /// </summary>
        private static bool OfClass_Viewer(Element e)
        {
            if (e == null) return false;
            if (e.Category == null) return false;
            if (e.Category.Id.IntegerValue.Equals((int)BuiltInCategory.OST_Viewers)) return true;
            return false;
        }
        /// <summary>
        /// True only when the host is a Wall that reports IsCurtain; other hosts and unhosted
        /// instances give false.
        /// </summary>
        private static bool IsHostCurtain(FamilyInstance e)
        {
            Wall wallfi = e.Host as Wall;
            if (wallfi != null && wallfi.IsCurtain()) return true;
            return false;
        }
        /// <summary>
        /// Gathers visible curves from each subcomponent first, then from the element itself,
        /// tessellates every curve into points and reduces the whole set through ToPnts; the view
        /// argument is passed straight to GetCurves.
        /// </summary>
        private static List<XYZ> GetBoundingBoxXYZCurves(this Element elem, RevitLinkInstance rlink, View view)
        {
            List<Curve> lst = new List<Curve>();

            if (elem is FamilyInstance)
            {
                foreach (Element se in (elem as FamilyInstance).GetSubComponents())
                {
                    lst.AddRange(se.GetCurves(rlink, view, GeometryVisibility.Visible));
                }
            }
            lst.AddRange(elem.GetCurves(rlink, view, GeometryVisibility.Visible));

            var result = new List<XYZ>();
            foreach (Curve cur in lst) result.AddRange(cur.Tessellate());
            return result.ToPnts();
        }

        #region Transform   (Меняется BoundingBox после трансформации, как будто это AABB)
        /// <summary>
        /// Builds a closed rectangle on one face of the box from Min and Max only, ignoring the box
        /// Transform; Bottom and Top lie at Min.Z and Max.Z, Left and Right at the X bounds, Front
        /// and Back at the Y bounds. For Min (0,0,0) and Max (2,3,4), Top runs through (0,0,4),
        /// (2,0,4), (2,3,4) and (0,3,4).
        /// </summary>
        public static CurveLoop CurveLoop(this BoundingBoxXYZ b, FaceType type)
        {
            if (type == FaceType.Bottom || type == FaceType.Top)
            {
                double Z = b.Min.Z;
                if (type == FaceType.Top) Z = b.Max.Z;
                return new List<XYZ>()
                {
                    new XYZ(b.Min.X, b.Min.Y, Z),
                    new XYZ(b.Max.X, b.Min.Y, Z),
                    new XYZ(b.Max.X, b.Max.Y, Z),
                    new XYZ(b.Min.X, b.Max.Y, Z)
                }.ToCurveloop();
            }

            if (type == FaceType.Left) return new List<XYZ>()
            {
                new XYZ(b.Min.X, b.Min.Y, b.Min.Z),
                new XYZ(b.Min.X, b.Max.Y, b.Min.Z),
                new XYZ(b.Min.X, b.Max.Y, b.Max.Z),
                new XYZ(b.Min.X, b.Min.Y, b.Max.Z)
            }.ToCurveloop();
            if (type == FaceType.Right) return new List<XYZ>()
            {
                new XYZ(b.Max.X, b.Min.Y, b.Min.Z),
                new XYZ(b.Max.X, b.Max.Y, b.Min.Z),
                new XYZ(b.Max.X, b.Max.Y, b.Max.Z),
                new XYZ(b.Max.X, b.Min.Y, b.Max.Z)
            }.ToCurveloop();
            if (type == FaceType.Front) return new List<XYZ>()
            {
                new XYZ(b.Min.X, b.Min.Y, b.Min.Z),
                new XYZ(b.Max.X, b.Min.Y, b.Min.Z),
                new XYZ(b.Max.X, b.Min.Y, b.Max.Z),
                new XYZ(b.Min.X, b.Min.Y, b.Max.Z)
            }.ToCurveloop();
            if (type == FaceType.Back) return new List<XYZ>()
            {
                new XYZ(b.Min.X, b.Max.Y, b.Min.Z),
                new XYZ(b.Max.X, b.Max.Y, b.Min.Z),
                new XYZ(b.Max.X, b.Max.Y, b.Max.Z),
                new XYZ(b.Min.X, b.Max.Y, b.Max.Z)
            }.ToCurveloop();
            // Any face type not handled above gives null.
            return null;
        }
        /// <summary>
        /// Unlike the face overload, the bottom rectangle at Min.Z is passed through bb.Transform.
        /// The (i + 1) % 4 index closes the loop by joining corner 3 back to corner 0.
        /// </summary>
        public static CurveLoop CurveLoop(this BoundingBoxXYZ bb)   // JalmeLix
        {
            XYZ[] Pnts = new XYZ[4];
            Transform tf = bb.Transform;
            Pnts[0] = tf.OfPoint(bb.Min);
            Pnts[1] = tf.OfPoint(new XYZ(bb.Max.X, bb.Min.Y, bb.Min.Z));
            Pnts[2] = tf.OfPoint(new XYZ(bb.Max.X, bb.Max.Y, bb.Min.Z));
            Pnts[3] = tf.OfPoint(new XYZ(bb.Min.X, bb.Max.Y, bb.Min.Z));

            CurveLoop crl = new CurveLoop();
            // A box with no width in X or Y gives coincident corners, and Line.CreateBound rejects
            // such a degenerate line.
            for (int i = 0; i < 4; i++) { crl.Append(Line.CreateBound(Pnts[i], Pnts[(i + 1) % 4])); }
            return crl;
        }
        public static double Height(this BoundingBoxXYZ bb)     // JalmeLix
        {
            // Measured in the box's own coordinates, so a Transform on the box does not change the
            // height.
            return bb.Max.Z - bb.Min.Z;
        }
        public static Solid GetSolid(this BoundingBoxXYZ bb)    // JalmeLix
        {
            // Extrudes the transformed bottom rectangle by the untransformed Z extent.
            return bb.CurveLoop().ToSolid(bb.Height());
        }

        public static BoundingBoxXYZ GetBoundingBoxXYZ(this McElement mcelem)   // JalmeLix
        {
            // The element is boxed in host coordinates via its link instance, if any.
            return mcelem.Element.GetBoundingBoxXYZ(mcelem.LinkElement);
        }
        public static BoundingBoxXYZ GetBoundingBoxXYZ(this List<McElement> elems) // JalmeLix
        {
            // Pools the two corners of every member's box and reboxes them; each member must yield
            // a box, because a null box (for example a viewer) fails in Tessellate.
            return elems.SelectMany(x => x.Element.GetBoundingBoxXYZ(x.LinkElement).Tessellate()).ToList().ToBoundingBox();
        }
        public static BoundingBoxXYZ Offset(this BoundingBoxXYZ bb, double offsetXY, double offsetZ)// JalmeLix
        {
            List<XYZ> TESS = bb.Tessellate();
            XYZ P1 = TESS[0];
            XYZ P2 = TESS[1];
            double AngleXY = CaltatraMath.GetAngle(P1.TransformZ(ZType.MoveTo, 0), P2.TransformZ(ZType.MoveTo, 0));

            // The first corner is moved by offsetXY twice, with angles π and 3π/2; the second
            // corner is moved with angles 0 and π/2.
            XYZ findpnt1 = P1.TransformXY(AnglePlus.Ang0, Math.PI, offsetXY);
            findpnt1 = findpnt1.TransformXY(AnglePlus.Ang0, Math.PI + Math.PI / 2, offsetXY);
            XYZ findpnt2 = P2.TransformXY(AnglePlus.Ang0, 0, offsetXY);
            findpnt2 = findpnt2.TransformXY(AnglePlus.Ang0, Math.PI / 2, offsetXY);

            // The first corner is shifted by -offsetZ and the second by +offsetZ. For example, Z
            // bounds 0 and 3 with offsetZ 1 end up as -1 and 4.
            findpnt1 = findpnt1.TransformZ(ZType.Add, -offsetZ);
            findpnt2 = findpnt2.TransformZ(ZType.Add, +offsetZ);
            return new List<XYZ> { findpnt1, findpnt2 }.ToBoundingBox();
        }
        #endregion
    }
}
