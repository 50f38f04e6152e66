/*
 * Static extension helpers for Revit dimensions: merging several dimensions into one, staggering
 * segment text that does not fit between its witness lines, creating dimensions from faces or
 * references while dropping references that project to the same place, and rebuilding a
 * dimension's line when its own curve is not usable. JoinDimension snapshots each old segment's
 * text into DimReferencePrefix, keyed by the pair of references around that segment, then builds
 * one dimension through all references and copies text back onto segments whose key matches before
 * deleting the originals. EditLeaders drives EditLeaderSegment segment by segment. Element
 * creation and deletion go through McDocument.ActiveDocument, so callers need an open Revit
 * transaction on that document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public static class CaltatraDimension
    {
        /// <summary>
        /// Finds a representative point for a reference: the midpoint of a referenced edge or
        /// curve, the middle of a face, or the midpoint of a grid's base curve. It returns null
        /// when the element is not valid or the geometry is none of these kinds.
        /// </summary>
        private static XYZ Middle(Reference refx)
        {
            if (CaltatraElement.IsValid(CaltatraReference.ToMc(refx)))
            {
                var geometryObject = CaltatraReference.ToMc(refx).Element.GetGeometryObjectFromReference(refx);
                if (geometryObject is Edge)
                {
                    return CaltatraOutline.MidPoint(CaltatraOutline.ToOutline((Edge)geometryObject));
                }
                else if (geometryObject is Face)
                {
                    return CaltatraFace.Middle((Face)geometryObject);
                }
                else if (geometryObject is Curve)
                {
                    return CaltatraCurve.MidPoint((Curve)geometryObject);
                }
                else if (CaltatraReference.ToMc(refx).Element is Grid)
                {
                    return CaltatraCurve.MidPoint(CaltatraElement.BaseCurve(CaltatraReference.ToMc(refx).Element, CaltatraReference.ToMc(refx).LinkElement));
                }

            }
            return null;
        }

        /// <summary>
        /// Builds a key for the segment between two references from their stable representations,
        /// sorted first so that (A, B) and (B, A) give the same key. An old segment and a new
        /// segment spanning the same two references therefore compare equal even if the new
        /// dimension runs the other way.
        /// </summary>
        private static String UniqueSegmentID(Document doc, Reference ref1, Reference ref2)
        {
            var ref1f = ref1.ConvertToStableRepresentation(doc);
            var ref2f = ref2.ConvertToStableRepresentation(doc);
            return CaltatraMath.JoinList(new List<String> { ref1f, ref2f }.OrderBy(x => x));
        }

        /// <summary>
        /// Merges the given dimensions into one new dimension on the first one's view and line,
        /// keeps one reference per position along that line, restores matching segment text and
        /// offsets, and deletes the old dimensions once the new one is valid. The caller's list is
        /// changed: its first item is removed when it holds more than one dimension.
        /// </summary>
        public static Dimension JoinDimension(this List<Dimension> dims)
        {
            var mainDimension = dims[0];

            // The text settings are captured before anything is created or deleted. A dimension
            // with no segments gives one whole-dimension entry and a dimension with segments gives
            // one entry per segment, so the index into oldPrefixes lines up with the index into
            // oldList below.
            var oldPrefixes = dims.SelectMany(x =>
            {
                if (x.NumberOfSegments == 0)
                    return new List<DimReferencePrefix>() { new DimReferencePrefix(x) };
                else
                {
                    return GetSegments(x).Select((y, i) => new DimReferencePrefix(x, i)).ToList();
                }
            }).ToList();

            var subDimensions = new List<Dimension>();
            // With a single dimension nothing is removed, so subDimensions holds the main
            // dimension itself and its references are collected twice; the stable-representation
            // grouping further down drops those duplicates.
            if (dims.Count > 1)
                dims.RemoveAt(0);
            subDimensions = dims.ToList();

            // The merged dimension reuses the main dimension's line, rebuilt by GetCurve when the
            // stored curve is not usable, and is cast to Line because NewDimension takes a line.
            var mainNewCurve = GetCurve(mainDimension) as Line;
            var mainView = mainDimension.View;

            var allReference = new List<Reference>();
            foreach (Reference item in mainDimension.References)
            {
                allReference.Add(item);
            }
            foreach (var item in subDimensions)
            {
                foreach (Reference item2 in item.References)
                {
                    allReference.Add(item2);
                }
            }
            // For a horizontal line, each reference's point and the line are flattened to Z = 0
            // and the line is offset, so references at the same plan position but different
            // heights collapse into one group. The key is the distance in millimetres from the
            // offset line's start to the projected point, passed through RoundCust with 5, and
            // only the first reference per key is kept.
            if (CaltatraCurve.IsHorizontal(mainNewCurve)) //Ngang
            {
                var newLine_fix = CaltatraCurve.Offset(mainNewCurve, 100 * 1000);
                var pt_st = CaltatraCurve.StartPoint(newLine_fix);
                pt_st = CaltatraTransform.TransformZ(pt_st, ZType.MoveTo, 0);

                var horizontalLin = CaltatraCurve.Offset(CaltatraTransform.TransformZ(mainNewCurve, ZType.MoveTo, 0), 100 * 1000);

                // Any exception inside the grouping, for example when Middle cannot give a point,
                // abandons the assignment, so allReference keeps every collected reference.
                try
                {
                    allReference = allReference.GroupBy(x =>
                    {
                        var project = CaltatraCurve.ProjectXYZ(horizontalLin, CaltatraTransform.TransformZ(Middle(x), ZType.MoveTo, 0));
                        var projectDist = CaltatraMath.RoundCust(CaltatraConverter.ToMm(pt_st.DistanceTo(project)), 5);
                        return projectDist;
                    }).Select(x => x.First()).ToList();
                }
                catch { }
            }
            else
            {
                // For a non-horizontal line, references are projected onto a vertical line through
                // the dimension's start point reaching from -1000*1000 to +1000*1000 in Z, so
                // references at the same height collapse to one.
                var pt_st = CaltatraCurve.StartPoint(mainNewCurve);
                var linZAxis = Line.CreateBound(
                    CaltatraTransform.TransformZ(pt_st, ZType.MoveTo, -1000 * 1000),
                    CaltatraTransform.TransformZ(pt_st, ZType.MoveTo, +1000 * 1000));
                try
                {
                    allReference = allReference.GroupBy(x =>
                    {
                        var project = CaltatraCurve.ProjectXYZ(linZAxis, Middle(x));
                        var projectDist = CaltatraMath.RoundCust(CaltatraConverter.ToMm(pt_st.DistanceTo(project)), 5);
                        return projectDist;
                    }).Select(x => x.First()).ToList();
                }
                catch { }
            }

            var referenceArray = new ReferenceArray();

            var c = new List<Reference>();
            foreach (var item in allReference)
            {
                c.Add(item);
            }
            // Removes any reference still repeated, compared by stable representation, so the same
            // geometry is never appended twice to the ReferenceArray.
            c = c.GroupBy(x => x.ConvertToStableRepresentation(McDocument.ActiveDocument)).Select(x => x.First()).ToList();

            foreach (Reference item in c)
            {
                referenceArray.Append(item);
            }

            var newDimension = McDocument.ActiveDocument.Create.NewDimension(mainView, mainNewCurve, referenceArray);
            var newSubdims = GetSegments(newDimension);
            var newPrefixes = new List<DimReferencePrefix>();

            // A new dimension with no segments gets one whole-dimension entry, mirroring how the
            // old prefixes were built, so IDs built the same way can be matched.
            if (newDimension.NumberOfSegments == 0)
            {
                newPrefixes = new List<DimReferencePrefix>() { new DimReferencePrefix(newDimension) };
            }
            else
            {
                newPrefixes = GetSegments(newDimension).Select((y, i) => new DimReferencePrefix(newDimension, i)).ToList();
            }

            // oldList.IndexOf returns the first match, so if two old entries share an ID, the
            // first one's text wins.
            var oldList = oldPrefixes.Select(x => x.ID).ToList();
            foreach (var item in newPrefixes)
            {
                var checkExist = oldList.IndexOf(item.ID);
                // A null DimensionSegment marks a whole-dimension entry, so the saved text goes
                // onto the dimension itself instead of a segment.
                if (checkExist > -1 && item.DimensionSegment == null)
                {
                    newDimension.Prefix = oldPrefixes[checkExist].Prefix;
                    newDimension.Suffix = oldPrefixes[checkExist].Suffix;
                    newDimension.Above = oldPrefixes[checkExist].Above;
                    newDimension.Below = oldPrefixes[checkExist].Below;
                }
                else if (checkExist > -1)
                {
                    item.DimensionSegment.Prefix = oldPrefixes[checkExist].Prefix;
                    item.DimensionSegment.Suffix = oldPrefixes[checkExist].Suffix;
                    item.DimensionSegment.Above = oldPrefixes[checkExist].Above;
                    item.DimensionSegment.Below = oldPrefixes[checkExist].Below;
                    // The saved text and leader positions are offsets from the old origin,
                    // replayed from the new segment's origin. Each setter sits in its own try so a
                    // failure for one position does not stop the other or the remaining segments.
                    try
                    {
                        item.DimensionSegment.LeaderEndPosition = CaltatraTransform.Transform(
                            item.DimensionSegment.Origin,
                            oldPrefixes[checkExist].LeaderEndPositionTransform);
                    }
                    catch { }
                    try
                    {
                        item.DimensionSegment.TextPosition = CaltatraTransform.Transform(
                            item.DimensionSegment.Origin,
                            oldPrefixes[checkExist].TextPositionTransform);
                    }
                    catch { }
                }
            }

            try
            {

                // The old dimensions are deleted only once the new one exists and is valid, so a
                // failed creation leaves the drawing unchanged.
                if (newDimension != null && newDimension.IsValid())
                {
                    McDocument.ActiveDocument.Delete(subDimensions.Select(x => x.Id).ToList());
                    // In the single-dimension case the main dimension is also in subDimensions and
                    // was already deleted on the line above; its own try keeps that second delete
                    // from raising.
                    try { McDocument.ActiveDocument.Delete(mainDimension.Id); } catch { }
                }
            }
            catch { }

            return newDimension;
        }

        /// <summary>
        /// Lays out text for every segment of a multi-segment dimension: the first segment's text
        /// is pushed left, the last one's right, and inner segments cycle through LeftTop,
        /// RightTop, LeftBottom, RightBottom while consecutive segments keep needing to move. With
        /// one segment, index 0 is handled twice, and because EditLeaderSegment resets the text
        /// first, Right wins.
        /// </summary>
        public static void EditLeaders(this Dimension dimX)
        {
            if (dimX.NumberOfSegments > 0)
            {
                EditLeaderSegment(dimX, 0, LeaderTypeOffset.Left, 0, 0);
                EditLeaderSegment(dimX, dimX.NumberOfSegments - 1, LeaderTypeOffset.Right, 0, 0);
                var count = LeaderTypeOffset.None;
                var segments = dimX.GetSegments();
                var fixInfinity = true;
                // Example: inner segments 1 to 4 all too narrow get LeftTop, RightTop, LeftBottom,
                // RightBottom. If segment 2 fits, EditLeaderSegment returns false, count is reset,
                // and segment 3 starts again at LeftTop.
                for (int i = 1; i < dimX.NumberOfSegments - 1; i++)
                {
                    if (!fixInfinity)
                        count = LeaderTypeOffset.None;
                    if (count == LeaderTypeOffset.None)
                    {
                        count = LeaderTypeOffset.LeftTop;
                        fixInfinity = EditLeaderSegment(dimX, i, count, 0, 0);
                    }
                    else if (count == LeaderTypeOffset.LeftTop)
                    {
                        count = LeaderTypeOffset.RightTop;
                        fixInfinity = EditLeaderSegment(dimX, i, count, 0, 0);
                    }
                    else if (count == LeaderTypeOffset.RightTop)
                    {
                        count = LeaderTypeOffset.LeftBottom;
                        fixInfinity = EditLeaderSegment(dimX, i, count, 0, 0);
                    }
                    else if (count == LeaderTypeOffset.LeftBottom)
                    {
                        count = LeaderTypeOffset.RightBottom;
                        fixInfinity = EditLeaderSegment(dimX, i, count, 0, 0);
                    }
                    else if (count == LeaderTypeOffset.RightBottom)
                    {
                        count = LeaderTypeOffset.LeftTop;
                        fixInfinity = EditLeaderSegment(dimX, i, count, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// These four wrap the matching CaltatraCurve tests and apply them to the dimension's
        /// stored Curve as it is.
        /// </summary>
        public static bool IsVertical(this Dimension dimension)
        {
            return CaltatraCurve.IsVertical(dimension.Curve);
        }

        public static bool IsHorizontal(this Dimension dimension)
        {
            return CaltatraCurve.IsHorizontal(dimension.Curve);
        }

        public static bool IsHorizontalX(this Dimension dimension)
        {
            return CaltatraCurve.IsHorizontalX(dimension.Curve);
        }

        public static bool IsHorizontalY(this Dimension dimension)
        {
            return CaltatraCurve.IsHorizontalY(dimension.Curve);
        }

        /// <summary>
        /// Moves one segment's text aside when it is wider than the segment, and returns true only
        /// in that case. num_segment counts from the low end of the dimension after direction
        /// normalisation, not in Revit's stored order. dX and dY add extra width and height to the
        /// measured text.
        /// </summary>
        public static bool EditLeaderSegment(
            this Dimension dimension,
            int num_segment,
            LeaderTypeOffset type,
            double dX,
            double dY)
        {
            var fixInfinity = false;
            if (dimension.NumberOfSegments > 0)
            {
                var segments = dimension.GetSegments();
                var mainDimension_curve = GetCurve(dimension) as Line;
                var direction = mainDimension_curve.Direction;
                // Normalises direction so indexes are stable: a horizontal line running along Y is
                // made to point to +Y, any other horizontal line to +X, and a non-horizontal line
                // to +Z. Each flip reverses both the line and the segment list, so index 0 is
                // always the segment at the low end.
                if (dimension.IsHorizontal())
                {
                    if (CaltatraMath.IsEquals(direction.X, 0, 0.001))
                    {
                        if (direction.Y < 0)
                        {
                            mainDimension_curve = mainDimension_curve.CreateReversed() as Line;
                            direction = direction.Negate();
                            segments.Reverse();
                        }
                    }
                    else
                    {
                        if (direction.X < 0)
                        {
                            mainDimension_curve = mainDimension_curve.CreateReversed() as Line;
                            direction = direction.Negate();
                            segments.Reverse();
                        }
                    }
                }
                else
                {
                    if (direction.Z < 0)
                    {
                        mainDimension_curve = mainDimension_curve.CreateReversed() as Line;
                        direction = direction.Negate();
                        segments.Reverse();
                    }

                }
                var newSegment = segments[num_segment];
                // The text position is reset before moving it, so calling this repeatedly on the
                // same segment does not pile up offsets.
                newSegment.ResetTextPosition();
                // Text size is scaled by the active view's scale, not by dimension.View's, to
                // model length for comparison with the segment's value. Example: width 0.01 at
                // scale 100 gives 1.0, which exceeds a segment value of 0.8, so the text is moved.
                var segTextWidth = (CaltatraText.GetWidth(newSegment.ValueString, dimension.DimensionType) + dX) * dimension.Document.ActiveView.Scale;
                var segTextHeight = (CaltatraText.GetHeight(newSegment.ValueString, dimension.DimensionType) + dY) * dimension.Document.ActiveView.Scale;
                var segValue = (double)newSegment.Value;
                if (segTextWidth > segValue)
                {
                    fixInfinity = true;
                    // The text is shifted along the line by half its width plus its height, enough
                    // to clear the witness line on that side.
                    var minus = Transform.CreateTranslation(direction.Negate() * (segTextWidth / 2 + segTextHeight));
                    var plus = Transform.CreateTranslation(direction * (segTextWidth / 2 + segTextHeight));
                    Transform xform = null;
                    if (type == LeaderTypeOffset.Left)
                    {
                        newSegment.TextPosition = CaltatraTransform.Transform(newSegment.TextPosition, minus);
                    }
                    else if (type == LeaderTypeOffset.Right)
                    {
                        newSegment.TextPosition = CaltatraTransform.Transform(newSegment.TextPosition, plus);
                    }
                    else
                    {
                        Transform heightOffset = null;
                        // For a vertical dimension, every Top and Bottom type just moves the text
                        // by its height along the view's right direction, with no shift along the
                        // line.
                        if (dimension.IsVertical())
                        {
                            heightOffset = Transform.CreateTranslation(dimension.View.RightDirection * segTextHeight);
                            newSegment.TextPosition = CaltatraTransform.Transform(newSegment.TextPosition, heightOffset);
                        }
                        else
                        {
                            Transform firstRotaion = null;
                            if (type == LeaderTypeOffset.LeftTop)
                            {
                                // The line is turned 90 degrees about Z at its midpoint only to
                                // get a perpendicular direction: +90 for the Top types and -90 for
                                // the Bottom types. The text is then moved by its height along
                                // that perpendicular and by the along-line shift chosen here.
                                firstRotaion = Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI / 2, CaltatraCurve.MidPoint(mainDimension_curve));
                                xform = minus;
                            }
                            else if (type == LeaderTypeOffset.RightTop)
                            {
                                firstRotaion = Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI / 2, CaltatraCurve.MidPoint(mainDimension_curve));
                                xform = plus;
                            }
                            else if (type == LeaderTypeOffset.LeftBottom)
                            {
                                firstRotaion = Transform.CreateRotationAtPoint(XYZ.BasisZ, -Math.PI / 2, CaltatraCurve.MidPoint(mainDimension_curve));
                                xform = minus;
                            }
                            else if (type == LeaderTypeOffset.RightBottom)
                            {
                                firstRotaion = Transform.CreateRotationAtPoint(XYZ.BasisZ, -Math.PI / 2, CaltatraCurve.MidPoint(mainDimension_curve));
                                xform = plus;
                            }
                            heightOffset = Transform.CreateTranslation((mainDimension_curve.CreateTransformed(firstRotaion) as Line).Direction * segTextHeight);
                            newSegment.TextPosition = CaltatraTransform.Transform(CaltatraTransform.Transform(newSegment.TextPosition, heightOffset), xform);
                        }

                    }
                }
            }
            return fixInfinity;
        }

        /// <summary>
        /// Creates a dimension along the curve, turned into a line, to the given faces' references,
        /// using the default type when dt is null. Faces that give the same projected distance from
        /// the line's start, raised to each face's middle height, are reduced to the first; the key
        /// is the raw double, with no rounding. On any exception during grouping all faces are
        /// kept.
        /// </summary>
        public static Dimension Create(Curve curve, List<Face> faces, View view, DimensionType dt)
        {
            var line = CaltatraCurve.ToLine(curve);
            var referenceArray = new ReferenceArray();
            try
            {
                faces = faces.GroupBy(x =>
                {
                    return CaltatraFace.ProjectDistance(
                        x,
                        CaltatraTransform.TransformZ(CaltatraCurve.StartPoint(line), ZType.MoveTo, CaltatraFace.Middle(x).Z));
                }).Select(x => x.First()).ToList();
            }
            catch { }

            // Faces with no Reference cannot be dimensioned and are skipped.
            foreach (var item in faces.Select(x => x.Reference).Where(x => x != null))
            {
                referenceArray.Append(item);

            }

            return dt == null
                ? McDocument.ActiveDocument.Create.NewDimension(view, line, referenceArray)
                : McDocument.ActiveDocument.Create.NewDimension(
                    view,
                    line,
                    referenceArray,
                    dt);
        }

        /// <summary>
        /// Dimensions a line's own length in the active view, using references to its two end
        /// points.
        /// </summary>
        private static Dimension CreateNewDimensionAlongLine(Line line)
        {
            var referenceArray = new ReferenceArray();
            referenceArray.Append(line.GetEndPointReference(0));
            referenceArray.Append(line.GetEndPointReference(1));
            return McDocument.ActiveDocument.Create.NewDimension(McDocument.ActiveDocument.ActiveView, line, referenceArray);
        }

        /// <summary>
        /// The dimension line runs from p1 to p2 and is placed in the active view of view's
        /// document; view itself only supplies that document.
        /// </summary>
        private static void CreateDimensionElement(View view, XYZ p1, Reference r1, XYZ p2, Reference r2)
        {
            var document = view.Document;

            var referenceArray = new ReferenceArray();
            referenceArray.Append(r1);
            referenceArray.Append(r2);
            var line = Line.CreateBound(p1, p2);
            McDocument.ActiveDocument.Create.NewDimension(document.ActiveView, line, referenceArray);
        }

        /// <summary>
        /// Finds a point for a reference for the position grouping in Create: the midpoint of a
        /// referenced edge first, then of a grid's curve, then of a face's base curve. For a family
        /// instance the face curve is moved into model coordinates with the instance's total
        /// transform. NLogU.Set records how far the lookup got, and any failure is logged. XYZ.Zero
        /// is returned when nothing applies, and Create filters on that value.
        /// </summary>
        private static XYZ MidPointDim(Reference refx)
        {
            try
            {
                NLogU.Set("dim1");
                var edge = CaltatraReference.ToEdge(refx);
                NLogU.Set("dim2");
                if (edge != null)
                {
                    NLogU.Set("dim2.1");
                    return CaltatraCurve.MidPoint(CaltatraEdge.GetCurve(edge));
                }

                NLogU.Set("dim3");
                try
                {
                    if (CaltatraReference.ToMc(refx).Element is Grid)
                    {
                        return CaltatraCurve.MidPoint(((Grid)CaltatraReference.ToMc(refx).Element).Curve.Clone());
                    }
                }
                catch { }

                NLogU.Set("dim4");
                var face = CaltatraReference.ToFace(refx);
                NLogU.Set("dim5");
                if (face != null)
                {
                    NLogU.Set("dim6");
                    var face_curve = CaltatraFace.BaseCurve(face);
                    if (CaltatraReference.ToMc(refx).Element is FamilyInstance)
                    {
                        var elem = CaltatraReference.ToMc(refx).Element as FamilyInstance;
                        face_curve = face_curve.CreateTransformed(elem.GetTotalTransform());
                    }
                    return CaltatraCurve.MidPoint(face_curve);
                }
            }
            catch
            {
                NLogU.SetLogger(NLogU.Get());
            }

            return XYZ.Zero;
        }

        /// <summary>
        /// Creates a dimension along the curve to the given references, with the default type when
        /// dt is null, first thinning references that land at the same place along the line.
        /// Distance_minimum is the second argument to RoundCust when building the grouping key.
        /// Grid references are left out of the counts below but still take part in grouping.
        /// </summary>
        public static Dimension Create(Curve curve, List<Reference> references, View view, DimensionType dt, double Distance_minimum)
        {
            var line = curve is Line ? curve as Line : CaltatraCurve.ToLine(curve);
            var referenceArray = new ReferenceArray();
            // The edge branch runs only when more than one non-grid reference points at an edge.
            // For a horizontal line the start point, the line and each midpoint are flattened to Z
            // = 0 first, so only plan position decides the group; the key is the distance in
            // millimetres from the line's start to the projected midpoint, passed through
            // RoundCust.
            if (references.Where(x => !(CaltatraReference.ToMc(x).Element is Grid)).Where(x => CaltatraReference.GeometryObject(x) is Edge).Count() > 1)
            {
                var newReference = references;
                try
                {
                    if (CaltatraCurve.IsHorizontal(line))
                    {
                        newReference = references.GroupBy(
                             x =>
                             {
                                 return CaltatraMath.RoundCust(
                                 CaltatraConverter.ToMm(CaltatraTransform.TransformZ(
                                 CaltatraCurve.StartPoint(line),
                                 ZType.MoveTo,
                                 0).DistanceTo(
                                         CaltatraCurve.ProjectXYZ(
                                             CaltatraTransform.TransformZ(line, ZType.MoveTo, 0),
                                             CaltatraTransform.TransformZ(MidPointDim(x), ZType.MoveTo, 0)))),
                                 Distance_minimum);
                             }).Select(x => x.First()).ToList();
                    }
                    else
                    {
                        newReference = references.GroupBy(
                            x =>
                            {
                                return CaltatraMath.RoundCust
                                        (CaltatraConverter.ToMm(
                                            CaltatraCurve.StartPoint(line).DistanceTo
                                                (CaltatraCurve.ProjectXYZ
                                                (line, MidPointDim(x)))),
                                Distance_minimum);
                            }).Select(x => x.First()).ToList();
                    }
                }
                catch { }
                // If grouping threw, newReference still points at the original list, so all
                // references are kept.
                references = newReference;
            }
            else if (references.Where(x => !(CaltatraReference.ToMc(x).Element is Grid)).Where(x => CaltatraReference.GeometryObject(x) is Face).Count() > 1)
            {
                // In the face branch, unless CaltatraMath.IsVertical holds for the view direction,
                // only references to vertical faces are kept, since other faces have no position
                // along a line in that view.
                if (!CaltatraMath.IsVertical(view.ViewDirection))
                {
                    references = references.Where(x => CaltatraFace.IsVertical(CaltatraReference.ToFace(x))).ToList();
                }
                if (CaltatraCurve.IsHorizontal(curve))
                {
                    // References whose midpoint lookup failed come back as the zero point and are
                    // dropped before grouping by the rounded projected distance. This thinning
                    // runs only when the curve is horizontal.
                    references = references.Where(x => !MidPointDim(x).IsAlmostEqualTo(new XYZ())).GroupBy(
                     x =>
                     {
                         return CaltatraMath.RoundCust(CaltatraConverter.ToMm(
                        CaltatraCurve.StartPoint(line).DistanceTo(CaltatraCurve.ProjectXYZ(line, MidPointDim(x)))),
                                 Distance_minimum);
                     }).Select(x => x.First()).ToList();
                }
            }
            foreach (var item in references)
            {
                referenceArray.Append(item);
            }
            Dimension newDim = null;
            newDim = dt == null
                ? McDocument.ActiveDocument.Create.NewDimension(view, line, referenceArray)
                : McDocument.ActiveDocument.Create.NewDimension(view, line, referenceArray, dt);
            return newDim;
        }

        /// <summary>
        /// Returns a copy of the dimension's curve when CaltatraCurve.IsValid accepts it; otherwise
        /// it rebuilds a bounded line from segment origins and values. This fallback covers stored
        /// curves that fail that test, which are not usable as a dimension line on their own.
        /// </summary>
        public static Curve GetCurve(this Dimension dimension)
        {
            var allCurve = dimension.Curve.Clone();
            if (CaltatraCurve.IsValid(allCurve))
                return allCurve;
            var segments = GetSegments(dimension);
            // With at most one segment, the line is centred on the origin along the stored
            // direction, one half value each way. Example: value 10, origin (0,0,0), direction +X
            // gives a line from (5,0,0) to (-5,0,0). A non-line curve gives null.
            if (segments.Count <= 1)
            {
                if (allCurve is Line)
                {
                    var line = allCurve as Line;
                    XYZ origin = XYZ.Zero;
                    double value = 0;

                    if (segments.Count == 1)
                    {
                        value = (double)segments[0].Value;
                        origin = segments[0].Origin;
                    }
                    else
                    {
                        value = (double)dimension.Value;
                        origin = dimension.Origin;
                    }
                    var left = Transform.CreateTranslation(line.Direction * value / 2);
                    var right = left.Inverse;
                    return Line.CreateBound(CaltatraTransform.Transform(origin, left),CaltatraTransform.Transform(origin, right));
                }
                else return null;
            }
            var firstSegmentLine = Line.CreateBound(segments[0].Origin, segments[1].Origin);

            // With several segments, the line runs from the first segment's origin to the last
            // one's, extended by half the first and half the last segment value. Example: origins
            // at x = 5 and x = 15, both values 10, give a line from 0 to 20.
            var startOffset = (double)segments[0].Value / 2;
            var endOffset = (double)segments[segments.Count - 1].Value / 2;
            return Offset(Line.CreateBound(dimension.Segments[0].Origin,
                dimension.Segments[dimension.NumberOfSegments - 1].Origin), startOffset, endOffset);
        }

        /// <summary>
        /// Lengthens a line by moving its start backward by startoffset and its end forward by
        /// endoffset along its direction.
        /// </summary>
        private static Line Offset(Line curve, double startoffset, double endoffset)
        {
            Transform t_start = Transform.CreateTranslation((startoffset) * curve.Direction.Negate());
            Transform t_end = Transform.CreateTranslation((endoffset) * curve.Direction);
            var posA = CaltatraTransform.Transform(CaltatraCurve.StartPoint(curve), t_start);
            var posB = CaltatraTransform.Transform(CaltatraCurve.EndPoint(curve), t_end);
            var new_mainDimension_curve = Line.CreateBound(posA, posB);
            return new_mainDimension_curve;
        }

        /// <summary>
        /// Copies the segments into a list. A dimension whose NumberOfSegments is zero yields an
        /// empty list, and callers treat that as one whole-dimension value.
        /// </summary>
        public static List<DimensionSegment> GetSegments(this Dimension dimension)
        {
            var list = new List<DimensionSegment>();
            if (dimension.NumberOfSegments > 0)
            {
                foreach (DimensionSegment item in dimension.Segments)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        public static List<Reference> GetReferences(this Dimension dim)
        {
            ReferenceArray refs = dim.References;
            List<Reference> list = new List<Reference>();
            foreach (Reference item in refs)
            {
                list.Add(item);
            }
            return list;
        }
        /// <summary>
        /// Snapshot of one dimension's or segment's text settings, used by JoinDimension to put
        /// them back on a rebuilt dimension. Text and leader positions are kept as translations
        /// from the origin so they can be replayed from a new origin. DimensionSegment stays null
        /// for the whole-dimension form.
        /// </summary>
        private class DimReferencePrefix
        {
            public String Prefix { get; }
            public Transform LeaderEndPositionTransform { get; }
            public Transform TextPositionTransform { get; }
            public String ID { get; }
            public String ValueOverride { get; }
            public String Suffix { get; }
            public String Above { get; }
            public String Below { get; }
            public DimensionSegment DimensionSegment { get; }
            public DimReferencePrefix(Dimension dimension)
            {
                Prefix = dimension.Prefix;
                var refs = GetReferences(dimension);
                // For the whole-dimension form, the key spans the first and last references, that
                // is, the full measured extent.
                ID = UniqueSegmentID(dimension.Document, refs.First(), refs.Last());
                LeaderEndPositionTransform = Transform.CreateTranslation(dimension.LeaderEndPosition - dimension.Origin);
                TextPositionTransform = Transform.CreateTranslation(dimension.TextPosition - dimension.Origin);
                ValueOverride = dimension.ValueOverride;
                Suffix = dimension.Suffix;
                Above = dimension.Above;
                Below = dimension.Below;
            }
            public DimReferencePrefix(Dimension dimension, int indexsegment)
            {
                DimensionSegment = dimension.GetSegments()[indexsegment];
                LeaderEndPositionTransform = Transform.CreateTranslation(DimensionSegment.LeaderEndPosition - DimensionSegment.Origin);
                Prefix = DimensionSegment.Prefix;
                TextPositionTransform = Transform.CreateTranslation(DimensionSegment.TextPosition - DimensionSegment.Origin);
                ValueOverride = DimensionSegment.ValueOverride;
                Suffix = DimensionSegment.Suffix;
                Above = DimensionSegment.Above;
                Below = DimensionSegment.Below;
                // Segment i is keyed by references i and i+1, so this assumes the references are
                // ordered the same way as the segments.
                ID = UniqueSegmentID(dimension.Document, dimension.GetReferences()[indexsegment], dimension.GetReferences()[indexsegment + 1]);
            }
        }
    }
}
