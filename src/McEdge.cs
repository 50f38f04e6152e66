/*
 * Turns edges picked through references into model-space data. McEdge resolves a reference to its
 * element, its edge and a curve moved by the element's transform. CaltatraEdge adds tessellation,
 * curve extraction, horizontal and vertical tests, and an eight-character id hashed from the
 * edge's sorted points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Quavevia.Revit.DB
{
    public class McEdge
    {
        public Edge Edge { get; set; }
        public Curve Curve { get; set; }
        public McElement McElement { get; set; }

        public McEdge(Reference refer)
        {
            McElement = CaltatraReference.ToMc(refer);
            Transform trans = CaltatraElement.GetTransform(McElement);

            bool isProfile;
            Edge = CaltatraReference.ToEdge(refer, out isProfile);
            // The curve is moved by the element's transform, except for profile edges, where the
            // raw edge curve replaces it.
            Curve = Edge.AsCurve().CreateTransformed(trans);
            if (isProfile)
            {
                Curve = Edge.AsCurve();
            }
        }
    }

    public static class CaltatraEdge
    {
        #region Methods

        public static List<XYZ> Tessellate(this Edge edge)
        {
            List<XYZ> ptlist = new List<XYZ>();
            foreach (var mpt   in edge.Tessellate())
            {
                // The reference transform is looked up for each point; when it is null, the points
                // are returned unchanged.
                if (CaltatraReference.Transform(edge.Reference) != null)
                {
                    var trpt = CaltatraTransform.Transform(mpt, CaltatraReference.Transform(edge.Reference));
                    ptlist.Add(trpt);
                }
                else ptlist.Add(mpt);
            }
            return ptlist;
        }

        public static Curve GetCurve(this Edge edge)
        {
            var c = edge.AsCurve().Clone();
            var refer = edge.Reference ?? edge.Reference;
            // Any failure while resolving the element or its transform is swallowed, and the
            // untransformed clone is returned.
            try
            {
                var mc = CaltatraReference.ToMc(refer);
                if (CaltatraElement.IsValid(mc))
                {
                    c = c.CreateTransformed(CaltatraElement.GetTransform(mc));
                }
            }
            catch { }
            return c;
        }

        public static bool IsHorizontal(this Edge edge)
        {
            // Edge.Evaluate takes a normalized parameter, so 0 and 1 are the endpoints and only
            // the chord between them is tested; a curved edge is judged by that chord.
            var pt0 = edge.Evaluate(0);
            var pt1 = edge.Evaluate(1);

            return CaltatraMath.IsHorizontal(pt1 - pt0);
        }

        public static bool IsVertical(this Edge edge)
        {
            var pt0 = edge.Evaluate(0);
            var pt1 = edge.Evaluate(1);

            return CaltatraMath.IsVertical(pt1 - pt0);
        }

        public static string UniqueId(this Edge edge)
        {
            if (edge == null) return "0";

            var refer = edge.Reference;
            string uid = "";
            if (refer != null)
            {
                uid = CaltatraReference.UniqueId(refer);
            }

            // Points are sorted by X, then Y, then Z before joining, so the id does not depend on
            // tessellation direction. The reference id plus the joined point text feed
            // McString.GetGuid, whose first four bytes become an Int32 made non-negative;
            // PostZero(8) and Substring then keep eight characters.
            return Math.Abs(BitConverter.ToInt32(McString.GetGuid(uid + CaltatraMath.Join(edge.Tessellate().OrderBy(x => x[0]).ThenBy(x => x[1]).ThenBy(x => x[2]).Select(x => CaltatraMath.PointTo(x)).ToList(), "")).ToByteArray(), 0)).ToString()
                            .PostZero(8).Substring(0, 8);
        }

        public static List<Edge> ToList(this EdgeArray array)
        {
            var list = new List<Edge>();

            if (!array.IsEmpty)
            {
                foreach (Edge edge in array)
                {
                    list.Add(edge);
                }
            }
            return list;
        }

        #endregion
    }
}
