/*
 * Extension helpers for Revit rebar elements read bar count and spacing, lengthen a bar, and turn
 * a Rebar or RebarInSystem into centerline curves, a distribution line and one curve loop per bar
 * position. When a RevitLinkInstance is passed, each geometric result is carried into host
 * coordinates with the link's total transform, while null keeps the element's own coordinates.
 * CurveLoops chains the others: it builds one loop from the first bar's centerline curves and
 * copies it along the direction of the line from BaseLine, spaced by MaxSpacing. Offset edits the
 * model, so like any Revit change it needs an open transaction.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Quavevia.Revit.DB
{
    public static class CaltatraRebar
    {
        /// <summary>
        /// Provides information if Rebar consists of single line of bars.
        /// </summary>
        /// <param name="rebar">e.x. "doc.GetElement(new ElementId(4124463))" rebar element that is checked for single line of bars</param>
        public static bool IsSingleLine(this Rebar rebar)
        {
            // True only when the layout rule is Single and Count reports exactly one bar; Count
            // gives 1 when the quantity parameter is absent, so such a rebar passes on its layout
            // alone.
            return rebar.LayoutRule == RebarLayoutRule.Single && rebar.Count() == 1;
        }

        /// <summary>
        /// Adds length, in feet (Revit's internal unit), to a writable length parameter; with
        /// XYZType.StartPoint the element is also moved by length against its base curve direction
        /// before the parameter grows. E.g. a parameter at 10 ft with length 0.5 ends at 10.5 ft.
        /// If no writable length parameter is found, nothing is moved or set.
        /// </summary>
        public static void Offset(this Rebar rebar_line, XYZType type, double length /*feet*/)
        {
            var param = rebar_line.get_Parameter(BuiltInParameter.REBAR_ELEM_LENGTH);

            // Получаем правый параметр для удлинения
            if (param.IsReadOnly)
            {
                // Candidates are the instance's writable parameters of the reinforcement-length
                // type, in the element's parameter order.
                var myparams = rebar_line.GetOrderedParameters().Where(x => x.Definition.ParameterType == ParameterType.ReinforcementLength).Where(x => !x.IsReadOnly);
                var len = param.AsDouble();
                // Prefer the candidate whose value matches the total length within 0.0001 ft;
                // otherwise take the one with the largest value.
                var correct = myparams.Where(x => CaltatraMath.IsEquals(x.AsDouble(), len, 0.0001)).FirstOrDefault();
                if (correct != null)
                {
                    param = correct;
                }
                else
                {
                    param = myparams.OrderByDescending(x => x.AsDouble()).FirstOrDefault();
                }

                // No writable length parameter on the instance: the same search runs on the
                // rebar's type element, whose parameters are shared by every instance of that
                // type.
                if (param == null)
                {
                    myparams = rebar_line.GetTypeElement().GetOrderedParameters().Where(x => x.Definition.ParameterType == ParameterType.ReinforcementLength).Where(x => !x.IsReadOnly);
                    correct = myparams.Where(x => CaltatraMath.IsEquals(x.AsDouble(), len, 0.0001)).FirstOrDefault();
                    if (correct != null)
                    {
                        param = correct;
                    }
                    else
                    {
                        param = myparams.OrderByDescending(x => x.AsDouble()).FirstOrDefault();
                    }
                }
            }

            // param is null only when both searches came up empty, and then the rebar is left
            // untouched.
            if (param != null && !param.IsReadOnly)
            {
                if (type == XYZType.StartPoint)
                {
                    // The move uses McDocument.ActiveDocument, so the rebar must belong to that
                    // document for MoveElement to find it by Id.
                    var direct = rebar_line.BaseCurve().ToLine().Direction;
                    ElementTransformUtils.MoveElement(McDocument.ActiveDocument, rebar_line.Id, direct.Negate() * length);
                }
                // Adds to the chosen parameter's current value, so when a segment parameter was
                // picked only that segment grows by length.
                param.Set(param.AsDouble() + length);
            }
        }

        public static int Count(this Rebar rebar)
        {
            // Falls back to 1 when the element has no quantity parameter.
            if (rebar.get_Parameter(BuiltInParameter.REBAR_ELEM_QUANTITY_OF_BARS) != null)
            {
                return rebar.get_Parameter(BuiltInParameter.REBAR_ELEM_QUANTITY_OF_BARS).AsInteger();
            }
            return 1;
        }

        public static double Spacing(this Rebar rebar)
        {
            // Returns 0.0 when the spacing parameter is absent; otherwise the value is in feet.
            if (rebar.get_Parameter(BuiltInParameter.REBAR_ELEM_BAR_SPACING) != null)
            {
                return rebar.get_Parameter(BuiltInParameter.REBAR_ELEM_BAR_SPACING).AsDouble();
            }
            return 0.0;
        }

        internal static IList<Curve> CenterlineCurves(this RebarInSystem rebar, RevitLinkInstance rlink)
        {
            // The flags are adjust for self-intersection, suppress hooks and suppress bend radius,
            // so hooks are omitted and bends come out as sharp corners.
            var originCurves = rebar.GetCenterlineCurves(true, true, true).ToList();
            if (rlink != null)
            {
                // GetTotalTransform maps the link's coordinates into the host model, so the
                // returned curves are in host coordinates.
                var trf = rlink.GetTotalTransform();
                originCurves = originCurves.Select(x => x.CreateTransformed(trf)).ToList();
            }
            return originCurves;
        }

        /// <summary>
        /// Shorthand for the element's own coordinates, with no link transform.
        /// </summary>
        internal static IList<Curve> CenterlineCurves(Rebar rebar)
        {
            return CenterlineCurves(rebar, null);
        }

        internal static IList<Curve> CenterlineCurves(this Rebar rebar, RevitLinkInstance rlink)
        {
            // Same flags as the RebarInSystem version, keeping only planar curves of bar position
            // 0, the first bar of the set.
            var originCurves = rebar.GetCenterlineCurves(true, true, true, MultiplanarOption.IncludeOnlyPlanarCurves, 0).ToList();
            if (rlink != null)
            {
                var trf = rlink.GetTotalTransform();
                originCurves = originCurves.Select(x => x.CreateTransformed(trf)).ToList();
            }
            return originCurves;
        }

        /// <summary>
        /// Provides 2D visualisation of rebar by set of curves.
        /// </summary>
        /// <param name="rebar">"example: var rebar = doc.GetElement(new Autodesk.Revit.DB.ElementId(1879019)) as Rebar;" </param>
        /// <returns>Returns list of Curvelooops. For single line of rebars or nonarray elements returns Curveloop list with one element. Assuming it's 2-dimensional</returns>
        public static List<CurveLoop> CurveLoops(this Rebar rebar, RevitLinkInstance rlink)
        {
            var normal = rebar.GetShapeDrivenAccessor().Normal;
            // The first bar's centerline curves become the template loop cl0, which every later
            // loop copies.
            var cl0 = CenterlineCurves(rebar, rlink).ToList().ToCurveloop();
            var barPositions = rebar.NumberOfBarPositions;
            var spacing = 0.0;
            // If reading MaxSpacing throws, spacing stays 0 and every copy coincides with cl0.
            try { spacing = rebar.MaxSpacing; }
            catch { }
            var distrLine = rebar.BaseLine(rlink);
            Transform transform = null;
            var curveLoops = new List<CurveLoop>() { cl0 };
            // Copy i+1 is shifted by (i+1)·spacing along the distribution line; e.g. 4 positions
            // at 0.5 ft give shifts of 0.5, 1.0 and 1.5 ft, four loops in total. With one or zero
            // positions the list holds only cl0.
            for (int i = 0; i < barPositions - 1; i++)
            {
                transform = Transform.CreateTranslation(spacing * (i + 1) * distrLine.Direction);
                curveLoops.Add(cl0.CreateTransformed(transform));
            }
            return curveLoops;
        }

        /// <summary>
        /// Provides 2D visualisation of rebar by set of curves.
        /// </summary>
        /// <param name="rebar">example: var rebar = doc.GetElement(new Autodesk.Revit.DB.ElementId(1879019)) as Rebar; </param>
        /// <returns>Returns list of Curvelooops. For single line of rebars or nonarray elements returns Curveloop list with one element. Assuming it's 2-dimensional</returns>
        public static List<CurveLoop> CurveLoops(this Rebar rebar)
        {
            return rebar.CurveLoops(null);
        }

        /// <summary>
        /// Provides 2D visualisation of rebarInSystem by set of curves.
        /// </summary>
        public static List<CurveLoop> CurveLoops(this RebarInSystem rebar, RevitLinkInstance rlink)
        {
            var normal = rebar.Normal;
            // Curves gives the same flags and link handling as the RebarInSystem CenterlineCurves
            // extension.
            var cl0 = (Curves(rebar, rlink)).ToList().ToCurveloop();
            var barPositions = rebar.NumberOfBarPositions;
            var spacing = 0.0;
            try { spacing = rebar.MaxSpacing; }
            catch { }
            // This BaseLine is not relocated the way the Rebar one is, but only its direction is
            // used below, so its position does not affect the loops.
            var distrLine = rebar.BaseLine(rlink);
            Transform transform = null;
            var curveLoops = new List<CurveLoop>() { cl0 };
            for (int i = 0; i < barPositions - 1; i++)
            {
                transform = Transform.CreateTranslation(spacing * (i + 1) * distrLine.Direction);
                curveLoops.Add(cl0.CreateTransformed(transform));
            }
            return curveLoops;
        }

        /// <summary>
        /// Provides 2D visualisation of rebarInSystem by set of curves.
        /// </summary>
        public static List<CurveLoop> CurveLoops(this RebarInSystem rebar)
        {
            return rebar.CurveLoops(null);
        }

        /// <summary>
        /// Get BaseLine Direction of Rebar
        /// </summary>
        public static Line BaseLine(this Rebar rebar, RevitLinkInstance rlink)
        {
            // The path is moved into host coordinates before the bounding box is read, and
            // GetBoundingBoxXYZ receives rlink so both are in the same coordinates.
            var Cl = rebar.GetShapeDrivenAccessor().GetDistributionPath();
            if (rlink != null)
            {
                Cl = Cl.CreateTransformed(rlink.GetTotalTransform()).ToLine();
            }
            // The line keeps its direction and length but is translated by tp − currentTP; tp is
            // the box's MidPoint passed through TransformZ with MoveTo and the box's minimum Z.
            // E.g. currentTP (1,1,5) and tp (2,1,0) give a shift of (1,0,−5).
            var bb = rebar.GetBoundingBoxXYZ(rlink);
            var minZ = bb.Min.Z;
            var tp = bb.MidPoint().TransformZ(ZType.MoveTo, minZ);
            var currentTP = Cl.MidPoint();
            var trf = Transform.CreateTranslation(tp - currentTP);
            // If the translation or the conversion to Line fails, the result is null, so callers
            // must handle a null line.
            try
            {
                Cl = Cl.CreateTransformed(trf).ToLine();
            }
            catch
            {
                Cl = null;
            }
            return Cl;
        }

        /// <summary>
        /// Get BaseLine Direction of Rebar
        /// </summary>
        public static Line BaseLine(this Rebar rebar)
        {
            return rebar.BaseLine(null);
        }

        /// <summary>
        /// Get BaseLine Direction of RebarInSyetem.
        /// </summary>
        public static Line BaseLine(this RebarInSystem rebar, RevitLinkInstance rlink)
        {
            // Without a link the distribution path is returned as is; with one, a failed transform
            // or conversion gives null.
            var Cl = rebar.GetDistributionPath();
            if (rlink != null)
            {
                var trf = rlink.GetTotalTransform();
                try
                {
                    Cl = Cl.CreateTransformed(trf).ToLine();
                }
                catch
                {
                    Cl = null;
                }
            }
            return Cl;
        }

        /// <summary>
        /// Get BaseLine Direction of RebarInSyetem
        /// </summary>
        public static Line BaseLine(this RebarInSystem rebar)
        {
            return rebar.BaseLine(null);
        }

        /// <summary>
        /// Variant with caller-chosen flags, taking planar curves of bar position 0 and applying
        /// the link transform when rlink is given.
        /// </summary>
        private static IList<Curve> CenterlineCurves(Rebar rebar, RevitLinkInstance rlink, bool adjust, bool suppressHooks, bool suppressBendRadius)
        {
            var originCurves = rebar.GetCenterlineCurves(adjust, suppressHooks, suppressBendRadius, MultiplanarOption.IncludeOnlyPlanarCurves, 0).ToList();
            if (rlink != null)
            {
                var trf = rlink.GetTotalTransform();
                originCurves = originCurves.Select(x => x.CreateTransformed(trf)).ToList();
            }
            return originCurves;
        }

        /// <summary>
        /// Same result as the RebarInSystem CenterlineCurves extension; CurveLoops for
        /// RebarInSystem goes through this one.
        /// </summary>
        private static IList<Curve> Curves(RebarInSystem rebar, RevitLinkInstance rlink)
        {
            var originCurves = rebar.GetCenterlineCurves(true, true, true).ToList();
            if (rlink != null)
            {
                var trf = rlink.GetTotalTransform();
                originCurves = originCurves.Select(x => x.CreateTransformed(trf)).ToList();
            }
            return originCurves;
        }
    }
}
