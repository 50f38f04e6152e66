/*
 * Provides Revit parameter-filter helpers, mostly as extension methods on Document, View,
 * ParameterFilterElement and the add-in's McParameterFilterElement and McParameterFilterGraphic
 * types. Lookups return filters, their names or fill patterns; CreateParameterFilter builds a
 * filter from categories plus a rule; Create attaches a filter to a view as an
 * McParameterFilterGraphic. The RemoveInView, SetIsEnabledInView, SetVisibilityInView and
 * SetEnabledInViewOnly methods take that graphic, so a graphic is obtained first and switched
 * afterwards. In the bodies shown, every method returns its type's default (null for lists,
 * sequences and objects, 0 for counts), IsFilter returns true, and the void methods change
 * nothing.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using NLog;
using Color = System.Drawing.Color;

namespace Quavevia.Revit.DB
{
    public static class CaltatraParameterFilterElement{
        private const double _eps = 0.000001;

        #region Применение фильтра
        #region Получение элементов
        /// <summary>
        /// NoInlining, here and on every method below, stops the JIT from folding a method into its
        /// callers, so each one stays a distinct frame in stack traces; this overload returns null,
        /// so a foreach over its result throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<McElement> GetElements(this ParameterFilterElement filter, RevitLinkInstance rlink)
        {
            return default;
        }
        
        /// <summary>
        /// Takes the same filter and linked instance as the GetElements overload above, but returns
        /// an int, which is 0 as shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetElementCount(this ParameterFilterElement filter, RevitLinkInstance rlink)
        {
            return default;
        }
        
        /// <summary>
        /// Extends the add-in's McParameterFilterElement rather than the Revit
        /// ParameterFilterElement, and takes no link instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<McElement> GetElements(this McParameterFilterElement filter)
        {
            return default;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetElementCount(this McParameterFilterElement filter)
        {
            return default;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<McElement> GetElements(this ParameterFilterElement filter)
        {
            return default;
        }
        #endregion

        #region Получение элементов фильтра
        /// <summary>
        /// The four overloads narrow one lookup: no criteria, a single BuiltInCategory, a list of
        /// them, or a name; each returns List&lt;ParameterFilterElement&gt;, which is null as
        /// shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ParameterFilterElement> GetParameterFilterElements(this Document doc)
        {
            return default;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ParameterFilterElement> GetParameterFilterElements(this Document doc, BuiltInCategory bic)
        {
            return default;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ParameterFilterElement> GetParameterFilterElements(this Document doc, List<BuiltInCategory> bics)
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ParameterFilterElement> GetParameterFilterElements( this Document doc, string name)
        {
            return default;
        }
        #endregion

        #region Получение имен фильтров и создание нового имени
        /// <summary>
        /// These three name helpers are plain static methods, not extensions, so callers pass the
        /// Document as an ordinary argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetListFilterNames(Document doc)
        {
            return default;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetListFilterNamesInView(Document doc)
        {
            return default;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Element> GetFilters(this View curView, string name_template)
        {
            return default;
        }
        /// <summary>
        /// Returns true for every view and every name_template, so callers never reach a branch
        /// that handles false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFilter(this View curView, string name_template)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetListFilterNamesNotView(Document doc)
        {
            return default;
        }
        #endregion

        #region Рисунки заливки и показ фильтров
        /// <summary>
        /// Static rather than an extension, like the other fill-pattern helpers; it takes the
        /// Document and a pattern name and returns null as shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FillPatternElement GetFillPatternElement(Document doc, string name)
        {
            return default;
        }
        #endregion
        #endregion

        #region Создание  фильтра
        /// <summary>
        /// The first overload matches a BuiltInParameter against a string; the second adds a
        /// StorageType and a MathOperation for the value string; the third takes a Parameter
        /// instead, so no StorageType argument is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ParameterFilterElement CreateParameterFilter(this Document doc, string FilterName, List<BuiltInCategory> bics, BuiltInParameter bip, string valueStringEqual)
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ParameterFilterElement CreateParameterFilter(this Document doc, string FilterName, List<BuiltInCategory> bics, BuiltInParameter bip, StorageType stype, MathOperation mathOperation, string value)
        {
            return default;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ParameterFilterElement CreateParameterFilter(this Document doc, string FilterName, List<BuiltInCategory> bics, Parameter par, MathOperation mathOperation, string value)
        {
            return default;
        }
        #endregion

        #region Получение графики фильтра
        /// <summary>
        /// Along with GetDoubleHatchPatternElement below, takes only the Document, so neither can
        /// be called on a View or a filter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FillPatternElement GetFillPatternSolidElement(Document doc)
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FillPatternElement GetDoubleHatchPatternElement(Document doc) 
        {
            return default;
        }
        #endregion

        #region Графика фильтра
        /// <summary>
        /// The overloads filter names step by step: first by none, then by name, then by name
        /// together with isVisible.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetParameterFilterNames(Document doc)
        {
            return default;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetParameterFilterNames(Document doc, string name)
        {
            return default;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetParameterFilterNames(Document doc, string name, bool isVisible)
        {
            return default;
        }

        /// <summary>
        /// Of the five Create overloads, only the first two take a View; the overload that takes
        /// only a colour passes neither Transparency nor IsLinesColorByFill.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic Create(this ParameterFilterElement parFilter, View view, Color color, int Transparency, bool IsLinesColorByFill)
        {
            return default;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic Create(this ParameterFilterElement parFilter, View view, Color color, int Transparency)
        {
            return default;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic Create(this ParameterFilterElement parFilter, Color color, int Transparency)
        {
            return default;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic Create(this ParameterFilterElement parFilter, Color color, int Transparency, bool IsLinesColorByFill)
        {
            return default;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic Create(this ParameterFilterElement parFilter, Color color)
        {
            return default;
        }
        #endregion

        /// <summary>
        /// Takes only the filter and no View, unlike the Create overloads that take a view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterFilterGraphic GetGraphicFilter(this ParameterFilterElement pfilter)
        {
            return default;
        }
        
        /// <summary>
        /// Both RemoveInView overloads have empty bodies, so calling them leaves every view as it
        /// was and raises no error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveInView(this McParameterFilterGraphic parFilter, View view)
        {
            
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveInView(this McParameterFilterGraphic parFilter)
        {
            
        }

        /// <summary>
        /// The enable and visibility setters, both with and without a View, have empty bodies and
        /// change no filter state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetIsEnabledInView(this McParameterFilterGraphic parFilter, View view, bool enable)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetVisibilityInView(this McParameterFilterGraphic parFilter, View view, bool visible)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetIsEnabledInView(this McParameterFilterGraphic parFilter, bool enable)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetVisibilityInView(this McParameterFilterGraphic parFilter, bool visible)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetEnabledInViewOnly(this McParameterFilterGraphic parFilter)
        {
        }

        /// <summary>
        /// Extends a whole List&lt;McParameterFilterGraphic&gt;, while the overload above extends
        /// one graphic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetEnabledInViewOnly(this List<McParameterFilterGraphic> lst_parFilter)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<McParameterFilterGraphic> GetGraphicFilters(this View view)
        {
            return default;
        }
        
        /// <summary>
        /// Returns null as shown, so enumerating the result throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Element> GetElementsInvisibleByGraphicFilters(this View view)
        {
            return default;
        }

        /// <summary>
        /// Adds IsEnable and IsVisible flags to the single-argument GetGraphicFilters above; like
        /// it, this overload returns null as shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<McParameterFilterGraphic> GetGraphicFilters(this View view, bool IsEnable, bool IsVisible)
        {
            return default;
        }
    }
}
