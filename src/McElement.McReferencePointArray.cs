/*
 * Finds every reference point hosted on the same edge as a given point, sorts them by offset, and
 * derives array-like measures from the group: item count, spacing, start and end gaps, and the
 * length of the hosting curve. The constructor gets the items from GetArray, and GetArraySpacing
 * and GetArrayOffset each call GetArray again and read the resulting list by index. GetCurveLength
 * tries several curve sources in turn and falls back to reading and toggling parameters on the
 * point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public class McReferencePointArray
    {
        public double Spacing { get; }
        public int Count { get; }
        public bool IsReverse { get; }
        public IEnumerable<ReferencePoint> Items { get; }

        public double StartOffset { get; }
        public double EndOffset { get; }
        public double CurveLength { get; }
        /// <summary>
        /// Parametric Array for the ReferencePoint Family
        /// </summary>
        public McReferencePointArray(ReferencePoint pt)
        {
            // Items holds a deferred LINQ query, so Count() runs it and each later enumeration
            // queries the document again.
            Items = GetArray(pt);
            StartOffset = GetArrayOffset(pt, ReferencePointArrayOffsetType.Start);
            EndOffset = GetArrayOffset(pt, ReferencePointArrayOffsetType.End);
            Count = Items.Count();
            Spacing = GetArraySpacing(pt);
            CurveLength = GetCurveLength(pt);
            // Spacing and offsets were computed from the ascending order, so reversing Items here
            // does not swap StartOffset and EndOffset.
            IsReverse = pt.GetLocationType() == PointOnCurveMeasureFrom.End;
            if (IsReverse)
                Items = Items.Reverse();
        }

        private IEnumerable<ReferencePoint> GetArray(ReferencePoint pt)
        {
            var host = pt.GetHost();
            var doc = host.Document;
            if (pt.IsEdge())
            {
                // The edge is identified by its stable representation string, and a point belongs
                // to the group only when its own reference yields the same string.
                var id = pt.GetReference().ConvertToStableRepresentation(doc);

                return host.Document
                    .GetElementsBy(typeof(ReferencePoint), BuiltInCategory.OST_AdaptivePoints)
                        .Where(x => x is ReferencePoint)
                        .Cast<ReferencePoint>()
                        .Where(x => x.IsEdge())
                        .Select(x =>
                        {
                            var reference = x.GetReference();
                            return (reference != null && reference.ConvertToStableRepresentation(doc) == id) ? x : null;
                        })
                        .Where(x => x != null)
                        .OrderBy(x => x.GetOffset());
            }
            // A point not hosted on an edge gives an empty group, which makes Count, Spacing and
            // both offsets zero.
            return new List<ReferencePoint>();
        }

        /// <summary>
        /// With three points at offsets 0, 2 and 5, the result is max(3, 2) = 3. With four or more,
        /// only the second-to-third gap is used, so offsets 1, 2, 4, 6 give 2, because the first
        /// and last gaps are reported as start and end offsets.
        /// </summary>
        private double GetArraySpacing(ReferencePoint pt)
        {
            var array = GetArray(pt).ToList();
            if (array.Count() <= 1)
                return 0;
            if (array.Count() == 2)
                return array[1].GetOffset() - array[0].GetOffset();
            if (array.Count() == 3)
                return Math.Max(array[array.Count -1].GetOffset() - array[array.Count -2].GetOffset(), array[1].GetOffset() - array[0].GetOffset());
            return array[2].GetOffset() - array[1].GetOffset();

        }
        /// <summary>
        /// Fewer than three points give 0. For offsets 0, 1, 3, 5, Start returns 1 and End returns
        /// 2.
        /// </summary>
        private double GetArrayOffset(ReferencePoint pt, ReferencePointArrayOffsetType type)
        {
            var array = GetArray(pt).ToList();
            if (array.Count() <= 1)
                return 0;
            if (array.Count() == 2)
                return 0;
            else

                switch (type)
                {
                    case ReferencePointArrayOffsetType.Start:
                        return array[1].GetOffset() - array[0].GetOffset();
                    case ReferencePointArrayOffsetType.End:
                        return array[array.Count - 1].GetOffset() - array[array.Count - 2].GetOffset();
                    default:
                        return array[1].GetOffset() - array[0].GetOffset();
                }
        }
        private double GetCurveLength(ReferencePoint pt)
        {
            double result = 0.0;
            Curve curve = null;
            Element host = pt.GetHost().Element;
            PointOnEdge point = pt.GetPointElementReference() as PointOnEdge;
            // Any exception while looking up the curve is swallowed and leaves curve null, so the
            // fallbacks below run.
            try
            {
                if (host is CurveElement)
                {
                    curve = ((CurveElement)host).GeometryCurve;
                }
                else if (host != null && host.Name.Equals("Rtls_ReferenceLine"))
                {
                    // If GetCurves fails, the curve comes from the point's edge reference. When
                    // point is not a PointOnEdge it is null, the access throws, and the outer
                    // catch handles it.
                    try
                    {
                        curve = host.GetCurves()[0];
                    }
                    catch
                    {
                        curve = point.GetEdgeReference().ToEdge().GetCurve();
                    }
                }
                else if (host != null && host.Name.Equals("Rtls_ReferenceArc"))
                {
                    try
                    {
                        curve = host.GetCurves()[0];
                    }
                    catch
                    {
                        curve = point.GetEdgeReference().ToEdge().GetCurve();
                    }
                }
                else
                {
                    curve = point.GetEdgeReference().ToEdge().GetCurve();
                }
            }
            catch
            {
            }
            if (curve != null)
            {
                result = curve.Length;
            }
            else
            {
                // The second fallback uses the length of the host's base curve.
                try
                {
                    result = pt.GetHost().BaseCurve().Length;
                }
                catch
                {
                    // The last fallback reads the along-length offset, sets the flag to the other
                    // value to read the offset again, adds the two readings (3.0 and 7.0 give
                    // 10.0), and then restores the original flag.
                    if (pt.get_Parameter(BuiltInParameter.REFERENCE_LINE_IS_REFERENCED).AsInteger() == 1L)
                    {
                        double length = pt.get_Parameter(BuiltInParameter.DIMENSION_OFFSET_FROM_BASE_ALONGLENGTH).AsDouble();
                        pt.get_Parameter(BuiltInParameter.REFERENCE_LINE_IS_REFERENCED).Set(2);
                        double length2 = pt.get_Parameter(BuiltInParameter.DIMENSION_OFFSET_FROM_BASE_ALONGLENGTH).AsDouble();
                        result = length + length2;
                        pt.get_Parameter(BuiltInParameter.REFERENCE_LINE_IS_REFERENCED).Set(1);
                    }
                    else
                    {
                        double length3 = pt.get_Parameter(BuiltInParameter.DIMENSION_OFFSET_FROM_BASE_ALONGLENGTH).AsDouble();
                        pt.get_Parameter(BuiltInParameter.REFERENCE_LINE_IS_REFERENCED).Set(1);
                        double length4 = pt.get_Parameter(BuiltInParameter.DIMENSION_OFFSET_FROM_BASE_ALONGLENGTH).AsDouble();
                        result = length3 + length4;
                        pt.get_Parameter(BuiltInParameter.REFERENCE_LINE_IS_REFERENCED).Set(2);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses whether GetArrayOffset returns the gap at the first pair of points or at the
        /// last pair.
        /// </summary>
        private enum ReferencePointArrayOffsetType
        {
            Start,
            End
        }

    }
}
