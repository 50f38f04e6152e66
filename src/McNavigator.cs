/*
 * Keeps static, session-wide lists of filter elements and display elements, each keyed by the
 * model file path held in _PathFile_Current. It also looks up the selector split button's items
 * and the link instance that matches a filter. The Add and Clear methods write only under the
 * current path, so that path must be set first. The Get methods take the current path's entry;
 * without one, GetCurrentDocumentFilters and GetCurrentDocumentElements take the non-empty entry
 * with the alphabetically first key, and GetCurrentElements the largest list.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// McNavigator the all item apply to combobox over revit version 2018
    /// </summary>
    public static class McNavigator
    {
        #region Fields
        public static bool _Filters_CurrentOrLinkModel = true;

        /// <summary>
        /// Key : 파일이름
        /// </summary>
        public static Dictionary<string, List<McParameterFilterElement>> _dict_PFE_Current = new Dictionary<string, List<McParameterFilterElement>>();

        /// <summary>
        /// 현재 화면에 검색된 필터 요소
        /// 
        /// Filter -> combox only filter
        /// AllElement -> combobox all element of filter
        /// 
        /// Key
        /// Default : Default Element
        /// Filter : Filter Element
        /// AllElement : All Element
        /// </summary>
        public static Dictionary<string, List<McElement>> _dict_lst_all_combobox_elements = new Dictionary<string, List<McElement>>();

        /// <summary>
        /// Every Add and Clear method uses this as its key. It must hold the active model's path
        /// before those calls, because entries are stored and removed only under its current value.
        /// </summary>
        public static string _PathFile_Current = "";

        /// <summary>
        /// 필터 spllitbutton
        /// </summary>
        public static SplitButton ButtonSelector = null;
        #endregion Fields

        #region Methods

        #region Parameter
        /// <summary>
        /// 현재 문서의 필터를 가져온다.
        /// </summary>
        /// <returns></returns>
        public static List<McParameterFilterElement> GetCurrentDocumentFilters()
        {            
            // Returns null rather than an empty list when nothing is stored, so callers must test
            // for null.
            if (_dict_PFE_Current.Keys.Count == 0) return null;

            // Entries holding empty lists are skipped, so a file whose filters were stored as an
            // empty list never wins.
            var dict_s_b = _dict_PFE_Current.Where(itm => itm.Value.Count() > 0);

            if (dict_s_b.Count() == 0) return null;

            // Picks the entry for _PathFile_Current, else the one with the alphabetically first
            // key. ToList returns a new list that shares the same elements.
            return dict_s_b.OrderBy(x => x.Key != _PathFile_Current).ThenBy(x => x.Key).First().Value.ToList();
        }
        #endregion Parameter

        /// <summary>
        /// for Update dataGridView1 using dictionary
        /// </summary>
        /// <returns></returns>
        public static List<McElement> GetCurrentDocumentElements()
        {
            if (_dict_lst_all_combobox_elements.Keys.Count == 0) return null;

            var dict_s_b = _dict_lst_all_combobox_elements.Where(itm => itm.Value.Count() > 0);

            if (dict_s_b.Count() == 0) return null;

            // Makes the same choice as GetCurrentDocumentFilters: the current path's entry, else the
            // first non-empty entry by key order, returned as a new list.
            return dict_s_b.OrderBy(x => x.Key != _PathFile_Current).ThenBy(x => x.Key).First().Value.ToList();
        }

        /// <summary>
        /// Add Filters to Session.
        /// </summary>
        /// <param name="pfe"></param>
        public static void AddCurrentDocumentFilter(List<McParameterFilterElement> pfe)
        {
            // Replaces the whole list stored for the current path with the list passed in, rather
            // than merging the two.
            if (_dict_PFE_Current.ContainsKey(_PathFile_Current))
                _dict_PFE_Current[_PathFile_Current] = pfe;
            else
            {
                _dict_PFE_Current.Add(_PathFile_Current, pfe);
            }
        }

        /// <summary>
        /// Refresh.
        /// </summary>
        public static void ClearCurrentDocumentFilter()
        {
            // Removes only the current path's entry; lists stored for other files stay.
            if (_dict_PFE_Current.ContainsKey(_PathFile_Current))
                _dict_PFE_Current.Remove(_PathFile_Current);
        }

        /// <summary>
        /// Add Elements to Session.
        /// </summary>
        /// <param name="elems"></param>
        public static void AddCurrentDocumentFilterElements(List<McElement> elems)
        {
            if (_dict_lst_all_combobox_elements.ContainsKey(_PathFile_Current))
                _dict_lst_all_combobox_elements[_PathFile_Current] = elems;
            else
            {
                _dict_lst_all_combobox_elements.Add(_PathFile_Current, elems);
            }
        }

        /// <summary>
        /// Refresh.
        /// </summary>
        public static void ClearCurrentDocumentFilterElements()
        {
            if (_dict_lst_all_combobox_elements.ContainsKey(_PathFile_Current))
                _dict_lst_all_combobox_elements.Remove(_PathFile_Current);
        }

        #region get button

        /// <summary>
        /// Determine whether the elements are filtered by the navigator.
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsFilterByNavigator()
        {
            // True when the selector's current item is the filtered-elements one; false with no selector.
            return GetSelectorBotton()?.Name == "Display Filtered Elements";
        }

        /// <summary>
        /// Get the Selector Button.
        /// </summary>
        /// <returns></returns>
        public static PushButton GetSelectorBotton()
        {
            // Returns null while ButtonSelector is unset. Otherwise the as-cast also yields null
            // if the split button's current item is not a PushButton.
            if (ButtonSelector == null) return null;

            return ButtonSelector.CurrentButton as PushButton;
        }
        #endregion Get Button

        #region Get Button - ALL

        /// <summary>
        /// Get the All button of the selector.
        /// </summary>
        /// <returns></returns>
        public static PushButton GetSelectorBottonAll()
        {
            if (ButtonSelector == null) return null;

            // Matches the item name exactly. First throws InvalidOperationException if no item has
            // this name, and the as-cast yields null if the match is not a PushButton.
            return ButtonSelector.GetItems().Where(x => x.Name == "Display All Elements").First() as PushButton;
        }
        #endregion Get Button-ALL

        #region Get Button - Filter

        /// <summary>
        /// Get the Filter button of the selector.
        /// </summary>
        /// <returns></returns>
        public static PushButton GetSelectorBottonFilter()
        {
            if (ButtonSelector == null) return null;

            // Uses the same lookup as GetSelectorBottonAll, for the filtered-elements item.
            return ButtonSelector.GetItems().Where(x => x.Name == "Display Filtered Elements").First() as PushButton;
        }
        #endregion Get Button - Filter

        #region GET Selector Elements

        #region caldaTia

        /// <summary>
        /// Get all elements of SplitButtuon from the built-in API.
        /// All - Default
        /// Filters - Not Use
        /// </summary>
        /// <returns></returns>
        public static List<McElement> GetCurrentElements()
        {
            if (_dict_lst_all_combobox_elements.Count == 0) return null;

            // Current Document
            var dict_s_b = _dict_lst_all_combobox_elements.Where(item => item.Key == _PathFile_Current);
            // With no entry for the current path, this falls back to the largest stored list. For
            // example, entries of 4 and 10 elements with the current path absent return the
            // 10-element list. Unlike GetCurrentDocumentElements, an empty list stored for the
            // current path is returned as it is.
            if (dict_s_b.Count() == 0)
            {
                var dict_b = _dict_lst_all_combobox_elements.OrderBy(x => x.Value.Count);
                if (dict_b.Count() == 0) return null;
                return dict_b.Last().Value.ToList();
            }
            return dict_s_b.First().Value.ToList();
        }

        /// <summary>
        /// 현재 아이템일 전부 가져온다.
        /// </summary>
        /// <returns></returns>
        public static List<McElement> GetCurrentAllElements()
        {
            // Delegates unchanged to GetCurrentElements, so it shares that method's fallback to
            // the largest list.
            return GetCurrentElements();
        }

        #endregion caldaTia
        #endregion GET Selector Elements
        #region Get RevitLinkInstance By ParameterFilterElement
        /// <summary>
        /// Get RevitLinkInstance By ParameterFilterElement
        /// </summary>
        /// <param name="pfe"></param>
        /// <returns></returns>
        public static RevitLinkInstance GetLinkByParameterFilterElement(this ParameterFilterElement pfe)
        {
            // An extension method on ParameterFilterElement; a null filter gives null instead of
            // throwing.
            if (pfe == null) return null;

            // Collects the link instances in the filter's own document and returns the first whose
            // Name equals the filter's Name exactly, or null when none matches.
            return new FilteredElementCollector(pfe.Document).OfClass(typeof(RevitLinkInstance)).Where(x => (x as RevitLinkInstance).Name == pfe.Name)
                .Cast<RevitLinkInstance>().FirstOrDefault();
        }
        #endregion Get RevitLinkInstance By ParameterFilterElement
        #endregion Methods
    }
}
