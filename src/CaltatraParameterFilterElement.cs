/*
 * Provides Revit parameter-filter helpers, mostly as extension methods on Document, View,
 * ParameterFilterElement and the add-in's McParameterFilterElement and McParameterFilterGraphic
 * types. Lookups return filters, their names or fill patterns; CreateParameterFilter builds a
 * filter from categories plus a rule; Create attaches a filter to a view as an
 * McParameterFilterGraphic. The RemoveInView, SetIsEnabledInView, SetVisibilityInView and
 * SetEnabledInViewOnly methods take that graphic, so a graphic is obtained first and switched
 * afterwards. Graphics without a View work on the filter document's active view; a graphic
 * fills surfaces and cuts with the first solid fill pattern in its colour.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using NLog;
using Color = System.Drawing.Color;

namespace Quavevia.Revit.DB
{
    public static partial class CaltatraParameterFilterElement{
        private const double _eps = 0.000001;

        #region Применение фильтра
        #region Получение элементов
        
        /// <summary>
        /// Takes the same filter and linked instance as the GetElements overload above, but returns
        /// an int: the number of those elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetElementCount(this ParameterFilterElement filter, RevitLinkInstance rlink)
        {
            return filter.GetElements(rlink).Count();
        }
        
        /// <summary>
        /// Extends the add-in's McParameterFilterElement rather than the Revit
        /// ParameterFilterElement, and takes no link instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<McElement> GetElements(this McParameterFilterElement filter)
        {
            return filter.Filter.GetElements(filter.LinkElement);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetElementCount(this McParameterFilterElement filter)
        {
            return filter.GetElements().Count();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<McElement> GetElements(this ParameterFilterElement filter)
        {
            return filter.GetElements(null);
        }
        #endregion

        #region Получение элементов фильтра
        

        #endregion

        #region Получение имен фильтров и создание нового имени
        

        #endregion

        #region Рисунки заливки и показ фильтров
        #endregion
        #endregion

        #region Создание  фильтра

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ParameterFilterElement CreateParameterFilter(this Document doc, string FilterName, List<BuiltInCategory> bics, BuiltInParameter bip, StorageType stype, MathOperation mathOperation, string value)
        {
            List<ParameterFilterElement> filters = GetParameterFilterElements(doc, FilterName).Where(x => x.Name == FilterName).ToList();
            if (filters.Count > 0)
                return filters.First();
            ParameterValueProvider pvp = new ParameterValueProvider(new ElementId(bip));
            bool inverted = mathOperation == MathOperation.NotEqual || mathOperation == MathOperation.NotContains;
            FilterRule rule;
            if (stype == StorageType.String || (mathOperation >= MathOperation.Contains && mathOperation <= MathOperation.EndsWith))
            {
                FilterStringRuleEvaluator ev;
                switch (mathOperation)
                {
                    case MathOperation.Contains: case MathOperation.NotContains: ev = new FilterStringContains(); break;
                    case MathOperation.BeginsWith: ev = new FilterStringBeginsWith(); break;
                    case MathOperation.EndsWith: ev = new FilterStringEndsWith(); break;
                    case MathOperation.Greater: ev = new FilterStringGreater(); break;
                    case MathOperation.GreaterOrEqual: ev = new FilterStringGreaterOrEqual(); break;
                    case MathOperation.Less: ev = new FilterStringLess(); break;
                    case MathOperation.LessOrEqual: ev = new FilterStringLessOrEqual(); break;
                    default: ev = new FilterStringEquals(); break;
                }
                rule = new FilterStringRule(pvp, ev, value);
            }
            else
            {
                FilterNumericRuleEvaluator ev;
                switch (mathOperation)
                {
                    case MathOperation.Greater: ev = new FilterNumericGreater(); break;
                    case MathOperation.GreaterOrEqual: ev = new FilterNumericGreaterOrEqual(); break;
                    case MathOperation.Less: ev = new FilterNumericLess(); break;
                    case MathOperation.LessOrEqual: ev = new FilterNumericLessOrEqual(); break;
                    default: ev = new FilterNumericEquals(); break;
                }
                if (stype == StorageType.Double)
                    rule = new FilterDoubleRule(pvp, ev, double.Parse(value.ToWin()), _eps);
                else if (stype == StorageType.Integer)
                    rule = new FilterIntegerRule(pvp, ev, int.Parse(value));
                else
                    rule = new FilterElementIdRule(pvp, ev, new ElementId(int.Parse(value)));
            }
            return ParameterFilterElement.Create(doc, FilterName, bics.Select(x => new ElementId(x)).ToList(), new ElementParameterFilter(rule, inverted));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ParameterFilterElement CreateParameterFilter(this Document doc, string FilterName, List<BuiltInCategory> bics, Parameter par, MathOperation mathOperation, string value)
        {
            return doc.CreateParameterFilter(FilterName, bics, (BuiltInParameter)par.Id.IntegerValue, par.StorageType, mathOperation, value);
        }
        #endregion

        #region Получение графики фильтра

        #endregion

        #region Графика фильтра
        

        /// <summary>
        /// Of the five Create overloads, only the first two take a View; the overload that takes
        /// only a colour passes neither Transparency nor IsLinesColorByFill.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic Create(this ParameterFilterElement parFilter, View view, Color color, int Transparency, bool IsLinesColorByFill)
        {
            FillPatternElement fpe = GetFillPatternSolidElement(parFilter.Document);
            Autodesk.Revit.DB.Color c = new Autodesk.Revit.DB.Color(color.R, color.G, color.B);
            OverrideGraphicSettings ogs = new OverrideGraphicSettings();
            ogs.SetSurfaceForegroundPatternColor(c);
            ogs.SetCutForegroundPatternColor(c);
            if (fpe != null)
            {
                ogs.SetSurfaceForegroundPatternId(fpe.Id);
                ogs.SetCutForegroundPatternId(fpe.Id);
            }
            ogs.SetSurfaceTransparency(Transparency);
            if (IsLinesColorByFill)
            {
                ogs.SetProjectionLineColor(c);
                ogs.SetCutLineColor(c);
            }
            view.SetFilterOverrides(parFilter.Id, ogs);
            return new McParameterFilterGraphic(parFilter, view, color, Transparency, IsLinesColorByFill);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic Create(this ParameterFilterElement parFilter, View view, Color color, int Transparency)
        {
            return parFilter.Create(view, color, Transparency, false);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic Create(this ParameterFilterElement parFilter, Color color, int Transparency)
        {
            return parFilter.Create(parFilter.Document.ActiveView, color, Transparency, false);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic Create(this ParameterFilterElement parFilter, Color color, int Transparency, bool IsLinesColorByFill)
        {
            return parFilter.Create(parFilter.Document.ActiveView, color, Transparency, IsLinesColorByFill);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic Create(this ParameterFilterElement parFilter, Color color)
        {
            return parFilter.Create(parFilter.Document.ActiveView, color, 0, false);
        }
        #endregion

        /// <summary>
        /// Takes only the filter and no View, unlike the Create overloads that take a view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic GetGraphicFilter(this ParameterFilterElement pfilter)
        {
            View view = pfilter.Document.ActiveView;
            return view.IsFilterApplied(pfilter.Id) ? McParameterFilterGraphic.Get(pfilter, view) : null;
        }
        
        /// <summary>
        /// Both RemoveInView overloads take the filter off the view (the graphic's own view without
        /// one); the filter stays in the document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveInView(this McParameterFilterGraphic parFilter, View view)
        {
            view.RemoveFilter(parFilter.Filter.Id);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveInView(this McParameterFilterGraphic parFilter)
        {
            parFilter.RemoveInView(parFilter.View);
        }

        /// <summary>
        /// The enable and visibility setters switch the filter in the given View, or else in the
        /// graphic's own view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetIsEnabledInView(this McParameterFilterGraphic parFilter, View view, bool enable)
        {
            view.SetIsFilterEnabled(parFilter.Filter.Id, enable);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetVisibilityInView(this McParameterFilterGraphic parFilter, View view, bool visible)
        {
            view.SetFilterVisibility(parFilter.Filter.Id, visible);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetIsEnabledInView(this McParameterFilterGraphic parFilter, bool enable)
        {
            parFilter.SetIsEnabledInView(parFilter.View, enable);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetVisibilityInView(this McParameterFilterGraphic parFilter, bool visible)
        {
            parFilter.SetVisibilityInView(parFilter.View, visible);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetEnabledInViewOnly(this McParameterFilterGraphic parFilter)
        {
            new List<McParameterFilterGraphic> { parFilter }.SetEnabledInViewOnly();
        }

        /// <summary>
        /// Extends a whole List&lt;McParameterFilterGraphic&gt;, while the overload above extends
        /// one graphic: in each view of the list, the listed filters are enabled and the others disabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetEnabledInViewOnly(this List<McParameterFilterGraphic> lst_parFilter)
        {
            foreach (View view in lst_parFilter.Select(x => x.View).Distinct())
                foreach (ElementId id in view.GetFilters())
                    view.SetIsFilterEnabled(id, lst_parFilter.Any(x => x.View == view && x.Filter.Id == id));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<McParameterFilterGraphic> GetGraphicFilters(this View view)
        {
            return view.GetFilters().Select(x => McParameterFilterGraphic.Get((ParameterFilterElement)view.Document.GetElement(x), view)).ToList();
        }
        
        /// <summary>
        /// The elements that the enabled, hidden filters of the view take out of it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Element> GetElementsInvisibleByGraphicFilters(this View view)
        {
            return view.GetGraphicFilters(true, false).SelectMany(x => x.Filter.GetElements()).Select(x => x.Element).Distinct();
        }

        /// <summary>
        /// Adds IsEnable and IsVisible flags to the single-argument GetGraphicFilters above: only
        /// the graphics in that state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<McParameterFilterGraphic> GetGraphicFilters(this View view, bool IsEnable, bool IsVisible)
        {
            return view.GetGraphicFilters().Where(x => x.IsEnabled == IsEnable && x.IsVisible == IsVisible).ToList();
        }
    }
}
