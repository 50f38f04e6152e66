/*
 * Finds parameter filter elements in a document by class, category or name, and lists their names.
 * It compares those names with the filters applied in the active view, finds fill patterns, and
 * creates a string-equality filter unless one of that name exists. Several listings reduce a
 * filter name to the part before its first '=' and keep each such base name once. View-based
 * methods give empty results for sheets and schedules.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public static partial class CaltatraParameterFilterElement
    {
        /// <summary>
        /// Collects from the link's document when rlink is given, else from the filter's own
        /// document. It takes non-type elements in the filter's categories, further narrowed by the
        /// filter's element filter if it has one. The result is passed with rlink to ToMc. Any
        /// exception gives an empty list.
        /// </summary>
        public static IEnumerable<McElement> GetElements(this ParameterFilterElement filter, RevitLinkInstance rlink)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(rlink == null ? filter.Document : rlink.GetLinkDocument());
                collector.WhereElementIsNotElementType();
                ElementMulticategoryFilter fltr = new ElementMulticategoryFilter(filter.GetCategories());
                collector.WherePasses(fltr);
                if (filter.GetElementFilter() != null)
                {
                    collector.WherePasses(filter.GetElementFilter());
                }

                return collector.ToElements().ToMc(rlink);
            }
            catch
            {
                return new List<McElement>();
            }
        }
        /// <summary>
        /// The class filter admits only ParameterFilterElement, so the cast below holds for every
        /// element.
        /// </summary>
        public static List<ParameterFilterElement> GetParameterFilterElements(this Document doc)
        {
            ElementClassFilter filter = new ElementClassFilter(typeof(ParameterFilterElement));
            List<Element> elements = new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsNotElementType().ToElements().ToList();
            List<ParameterFilterElement> filterElems = new List<ParameterFilterElement>();
            foreach (Element elem in elements)
            {
                filterElems.Add((ParameterFilterElement)elem);
            }
            return filterElems;
        }
        /// <summary>
        /// A filter matches when any of its categories has bic's integer value.
        /// </summary>
        public static List<ParameterFilterElement> GetParameterFilterElements(this Document doc,BuiltInCategory bic)
        {
            ElementClassFilter filter = new ElementClassFilter(typeof(ParameterFilterElement));
            List<Element> elements = new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsNotElementType().ToElements().ToList();
            List<ParameterFilterElement> resultelements = new List<ParameterFilterElement>();
            foreach (ParameterFilterElement elem in elements)
            {
                if(elem.GetCategories().Where(x=>x.IntegerValue == (int)bic).Count()>0)
                    resultelements.Add(elem);
            }
            return resultelements;
        }
        /// <summary>
        /// A filter matches when any of its categories is in bics; an empty bics gives an empty
        /// list.
        /// </summary>
        public static List<ParameterFilterElement> GetParameterFilterElements(this Document doc, List<BuiltInCategory> bics)
        {
            ElementClassFilter filter = new ElementClassFilter(typeof(ParameterFilterElement));
            List<Element> elements = new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsNotElementType().ToElements().ToList();
            List<ParameterFilterElement> resultelements = new List<ParameterFilterElement>();
            foreach (ParameterFilterElement elem in elements)
            {
                if (elem.GetCategories().Where(x => bics.Contains((BuiltInCategory)x.IntegerValue)).Count() > 0)
                    resultelements.Add(elem);
            }
            return resultelements;
        }

        /// <summary>
        /// Matching is a case-sensitive substring test, so "Wall" matches both "Wall=A" and "Ext
        /// Wall". An empty name matches every filter.
        /// </summary>
        public static List<ParameterFilterElement> GetParameterFilterElements(this Document doc,string name)
        {
            List<ParameterFilterElement> filterElems = new List<ParameterFilterElement>();
            foreach (Element elem in GetParameterFilterElements(doc))
            {
                if(elem.Name.Contains(name))
                {
                    filterElems.Add((ParameterFilterElement)elem);
                }
            }
            return filterElems;
        }
        /// <summary>
        /// Example: filters "Fire=1h", "Fire=2h" and "Doors" give "Fire" once, then "Doors". Names
        /// keep the order they are first met, and a name without '=' is kept whole.
        /// </summary>
        public static List<string> GetListFilterNames(Document doc)
        {
            List<string> filterNames = new List<string>();
            foreach (ParameterFilterElement elem in GetParameterFilterElements(doc))
            {
                string tmp = elem.Name.Split('=')[0];
                if (!filterNames.Contains(tmp))
                {
                    filterNames.Add(tmp);
                }
            }
            return filterNames;
        }
        /// <summary>
        /// Uses the document's active view. For a sheet or schedule the list stays empty.
        /// </summary>
        public static List<string> GetListFilterNamesInView(Document doc)
        {
            List<string> filterNames = new List<string>();
            View curView = doc.ActiveView;
            if (!(curView is ViewSheet) && !(curView is ViewSchedule))
            {
                List<ElementId> elementIds = curView.GetFilters().ToList();

                foreach (ElementId elem in elementIds)
                {
                    string tmp = doc.GetElement(elem).Name.Split('=')[0];
                    if (!filterNames.Contains(tmp))
                    {
                        filterNames.Add(tmp);
                    }
                }
            }
            return filterNames;
        }
        /// <summary>
        /// Returns the filters applied to the view whose names contain name_template, using a
        /// case-sensitive substring test.
        /// </summary>
        public static List<Element> GetFilters(this View curView,string name_template)
        {
            if (!(curView is ViewSheet) && !(curView is ViewSchedule))
            {
                Document doc = curView.Document;

                return curView.GetFilters().Select(x => doc.GetElement(x)).Where(x=>x.Name.Contains(name_template)).ToList();
            }
            return new List<Element>();
        }
        /// <summary>
        /// Uses the same test as GetFilters but stops at the first match.
        /// </summary>
        public static bool IsFilter(this View curView, string name_template)
        {
            if (!(curView is ViewSheet) && !(curView is ViewSchedule))
            {
                Document doc = curView.Document;
                foreach (Element elem in curView.GetFilters().Select(x => doc.GetElement(x)))
                {
                    if (elem.Name.Contains(name_template))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Both lists are deduplicated, so List.Remove, which removes one occurrence, removes each
        /// name in the view completely. Example: all {"Fire", "Doors"} with {"Fire"} in the view
        /// gives {"Doors"}.
        /// </summary>
        public static List<string> GetListFilterNamesNotView(Document doc)
        {
            List<string> filterNames = GetListFilterNames(doc);
            List<string> filterInView = GetListFilterNamesInView(doc);
            foreach (string el in filterInView)
            {
                filterNames.Remove(el);
            }
            return filterNames;
        }

        /// <summary>
        /// Name equality is exact and case-sensitive; the first match wins and null means none.
        /// </summary>
        public static FillPatternElement GetFillPatternElement(Document doc,string name)
        {
            ElementClassFilter filter = new ElementClassFilter(typeof(FillPatternElement));
            List<Element> elements = new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsNotElementType().ToElements().ToList();
            foreach (Element elem in elements)
            {
                if(elem.Name.Equals(name))
                    return elem as FillPatternElement;
            }
            return null;
        }

        /// <summary>
        /// A filter is reused only if its name equals FilterName exactly; the substring lookup just
        /// narrows the candidates. A reused filter keeps its own categories and rule, so bics, bip
        /// and valueStringEqual only matter when a new filter is created. A new filter matches
        /// elements whose bip value equals valueStringEqual.
        /// </summary>
        public static ParameterFilterElement CreateParameterFilter(this Document doc,string FilterName, List<BuiltInCategory> bics, BuiltInParameter bip,string valueStringEqual)
        {
            List<ParameterFilterElement> filters = GetParameterFilterElements(doc, FilterName).Where(x => x.Name == FilterName).ToList();
            if (filters.Count == 0)
            {
                ElementParameterFilter PHskFilter = new ElementParameterFilter(new FilterStringRule(new ParameterValueProvider(new ElementId(bip)), new FilterStringEquals(), valueStringEqual));
                return ParameterFilterElement.Create(doc, FilterName, bics.Select(x => new ElementId(x)).ToList(), PHskFilter);
            }
            else
            {
                return filters.First();
            }
        }
        /// <summary>
        /// Returns the first pattern with a solid fill in collector order, or null.
        /// </summary>
        public static FillPatternElement GetFillPatternSolidElement(Document doc)
        {
            ElementClassFilter filter = new ElementClassFilter(typeof(FillPatternElement));
            List<Element> elements = new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsNotElementType().ToElements().ToList();
            foreach (Element elem in elements)
            {
                FillPatternElement fillPattern = elem as FillPatternElement;
                if (fillPattern.GetFillPattern().IsSolidFill)
                    return fillPattern;
            }
            return null;
        }
        /// <summary>
        /// Returns the first pattern whose fill has exactly two line grids, or null.
        /// </summary>
        public static FillPatternElement GetDoubleHatchPatternElement(Document doc)
        {
            ElementClassFilter filter = new ElementClassFilter(typeof(FillPatternElement));
            List<Element> elements = new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsNotElementType().ToElements().ToList();
            foreach (Element elem in elements)
            {
                FillPatternElement fillPattern = elem as FillPatternElement;
                if (fillPattern.GetFillPattern().GridCount == 2)
                    return fillPattern;
            }
            return null;
        }
        /// <summary>
        /// Lists every filter name as it stands, unlike GetListFilterNames, which trims and
        /// deduplicates.
        /// </summary>
        public static List<string> GetParameterFilterNames(Document doc)
        {
            List<string> filterNames = new List<string>();
            foreach (Element elem in GetParameterFilterElements(doc))
            {
                filterNames.Add(elem.Name);
            }
            return filterNames;
        }
        public static List<string> GetParameterFilterNames(Document doc, string name)
        {
            List<string> filterNames = new List<string>();
            foreach (Element elem in GetParameterFilterElements(doc,name))
            {
                filterNames.Add(elem.Name);
            }
            return filterNames;
        }
        /// <summary>
        /// Takes only filters in the active view whose names contain name. A filter not applied to
        /// the view is skipped. A name is kept when the view's surface foreground pattern
        /// visibility for that filter equals isVisible.
        /// </summary>
        public static List<string> GetParameterFilterNames(Document doc, string name, bool isVisible)
        {
            View currentView = doc.ActiveView;
            List<string> filterNames = new List<string>();
            foreach (Element elem in GetParameterFilterElements(doc, name))
            {
                if (!currentView.IsFilterApplied(elem.Id))
                    continue;
                OverrideGraphicSettings ogs = currentView.GetFilterOverrides(elem.Id);
                if(ogs.IsSurfaceForegroundPatternVisible == isVisible)
                    filterNames.Add(elem.Name);
            }
            return filterNames;
        }
    }
}
