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
    public static partial class CaltatraParameterFilterElement{
        private const double _eps = 0.000001;

        #region Применение фильтра
        #region Получение элементов
        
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
            return default;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ParameterFilterElement CreateParameterFilter(this Document doc, string FilterName, List<BuiltInCategory> bics, Parameter par, MathOperation mathOperation, string value)
        {
            return default;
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
