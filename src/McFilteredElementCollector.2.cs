/*
 * Builds element queries over the active document and, depending on the constructor, its linked
 * models, keeping one FilteredElementCollectorUtil per source that pairs a collector with the link
 * instance it came from. Each constructor starts from Mc_Collector.CollectDocs or
 * CollectDocsIncludeElements and then narrows the entries in a fixed order: class, categories,
 * outline, parameter conditions, or a solid. GetElements and IntersectWithIterator read the list
 * as it stands. CollectExclude changes the list in place, so exclusions must be applied before
 * results are read. The private list is the only state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Quavevia.Revit.DB
{
    public class McFilteredElementCollector
    {
        /// <summary>
        /// Starts as an empty list so that the solid constructors, which skip all setup when the
        /// solid is invalid, leave an empty list rather than a null field.
        /// </summary>
        private List<FilteredElementCollectorUtil> collects = new List<FilteredElementCollectorUtil>();
        #region constructor
        /// <summary>
        /// The scope comes only from the given link instance, which is passed with the active
        /// document to CollectDocs.
        /// </summary>
        public McFilteredElementCollector(RevitLinkInstance rlink)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, rlink);
        }
        /// <summary>
        /// Restricts the query to the ids of the given elements, passed with the active document; a
        /// null list throws from Select before any collector is made.
        /// </summary>
        public McFilteredElementCollector(List<Element> elems)
        {
            collects = Mc_Collector.CollectDocsIncludeElements(McDocument.ActiveDocument, elems.Select(x => x.Id).ToList());
        }
        /// <summary>
        /// Uses the same id restriction, then narrows by the outline through CollectBoundingBox1,
        /// which updates the list by reference.
        /// </summary>
        public McFilteredElementCollector(List<Element> elems, Outline outline)
        {
            collects = Mc_Collector.CollectDocsIncludeElements(McDocument.ActiveDocument, elems.Select(x => x.Id).ToList());
            Mc_Collector.CollectBoundingBox1(ref collects, outline);
        }
        /// <summary>
        /// This is the base form that every constructor below repeats: the two flags pick the
        /// sources, then filters are layered on in a fixed order.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
        }
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectCategories1(ref collects, new List<BuiltInCategory>() { bic });
        }
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectCategories1(ref collects, bics);
        }
        /// <summary>
        /// The class filter runs before the category filter; both update the list through ref
        /// rather than returning a new one.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, BuiltInCategory bic)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectClass(ref collects, Class);
            Mc_Collector.CollectCategories1(ref collects, new List<BuiltInCategory>() { bic });
        }
        /// <summary>
        /// Each parameter condition receives the list produced by the previous one and returns its
        /// replacement, so conditions stack in list order; an empty list adds no condition and a
        /// null list throws at the foreach.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, BuiltInCategory bic, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectClass(ref collects, Class);
            Mc_Collector.CollectCategories1(ref collects, new List<BuiltInCategory>() { bic });
            foreach (McParameterValueProvider item in lst_McParameterValueProvider)
            {
                collects = Mc_Collector.ParameterValueProvider(collects, item.ParameterName, item.MathSymbol, item.Value);
            }
        }
        /// <summary>
        /// The same stacking of parameter conditions as above, after a class filter but with no
        /// category filter.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectClass(ref collects, Class);
            foreach (McParameterValueProvider item in lst_McParameterValueProvider)
            {
                collects = Mc_Collector.ParameterValueProvider(collects, item.ParameterName, item.MathSymbol, item.Value);
            }
        }
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            foreach (McParameterValueProvider item in lst_McParameterValueProvider)
            {
                collects = Mc_Collector.ParameterValueProvider(collects, item.ParameterName, item.MathSymbol, item.Value);
            }
        }
        /// <summary>
        /// Categories are applied first, then the outline, both by reference.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, Outline outline)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectCategories1(ref collects, bics);
            Mc_Collector.CollectBoundingBox1(ref collects, outline);
        }
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, BuiltInCategory bic, Outline outline)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectClass(ref collects, Class);
            Mc_Collector.CollectCategories1(ref collects, new List<BuiltInCategory>() { bic });
            Mc_Collector.CollectBoundingBox1(ref collects, outline);
        }
        /// <summary>
        /// This is the longest chain: class, category, outline, then each parameter condition in
        /// list order.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, BuiltInCategory bic, Outline outline, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectClass(ref collects, Class);
            Mc_Collector.CollectCategories1(ref collects, new List<BuiltInCategory>() { bic });
            Mc_Collector.CollectBoundingBox1(ref collects, outline);
            foreach (McParameterValueProvider item in lst_McParameterValueProvider)
            {
                collects = Mc_Collector.ParameterValueProvider(collects, item.ParameterName, item.MathSymbol, item.Value);
            }
        }
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, Outline outline, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectCategories1(ref collects, bics);
            Mc_Collector.CollectBoundingBox1(ref collects, outline);
            foreach (McParameterValueProvider item in lst_McParameterValueProvider)
            {
                collects = Mc_Collector.ParameterValueProvider(collects, item.ParameterName, item.MathSymbol, item.Value);
            }
        }
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic, Outline outline)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectCategories1(ref collects, new List<BuiltInCategory>() { bic });
            Mc_Collector.CollectBoundingBox1(ref collects, outline);
        }
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic, Outline outline, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectCategories1(ref collects, new List<BuiltInCategory>() { bic });
            Mc_Collector.CollectBoundingBox1(ref collects, outline);
            foreach (McParameterValueProvider item in lst_McParameterValueProvider)
            {
                collects = Mc_Collector.ParameterValueProvider(collects, item.ParameterName, item.MathSymbol, item.Value);
            }
        }
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
            Mc_Collector.CollectCategories1(ref collects, bics);
            foreach (McParameterValueProvider item in lst_McParameterValueProvider)
            {
                collects = Mc_Collector.ParameterValueProvider(collects, item.ParameterName, item.MathSymbol, item.Value);
            }
        }
        #endregion
        #region GetElements
        /// <summary>
        /// Flattens every source's collector through CollectToElements and wraps each hit with
        /// McElement.Create, keeping the element paired with its LinkElement value; each call
        /// builds a fresh list.
        /// </summary>
        public List<McElement> GetElements()
        {
            return Mc_Collector.CollectToElements(collects).Select(x => McElement.Create(x.Element, x.LinkElement)).ToList();
        }
        #endregion
        #region IntersectWith
        /// <summary>
        /// When the solid fails CaltatraSolid.IsValid, an empty list is returned so callers can
        /// enumerate without a null check. Otherwise the Select is deferred, and McElement objects
        /// are built only as the result is enumerated.
        /// </summary>
        public IEnumerable<McElement> IntersectWithIterator(Solid solid)
        {
            if (CaltatraSolid.IsValid(solid))
            {
                return Mc_Collector.IntersectWithIterator(collects, solid).Select(x => new McElement(x.Element, x.LinkElement));
            }
            else
            {
                return new List<McElement>();
            }
        }
        /// <summary>
        /// Changes the stored list by reference, so it affects every later GetElements or
        /// IntersectWithIterator call on this instance.
        /// </summary>
        public void CollectExclude(List<ElementId> ids)
        {
            Mc_Collector.CollectExclude(ref collects, ids);
        }
        #endregion
        #region overlapTest
        /// <summary>
        /// When solid_base fails validation, nothing is collected and the list stays empty.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic, Solid solid_base)
        {
            if (CaltatraSolid.IsValid(solid_base))
            {
                collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
                Mc_Collector.CollectCategories1(ref collects, new List<BuiltInCategory>() { bic });
                int i = 0;
                foreach (FilteredElementCollectorUtil item in collects)
                {
                    RevitLinkInstance rlink = item.rlink;
                    Solid solid = null;
                    if (rlink != null)
                    {
                        // A link's elements are in the link's own coordinates, so the host-space
                        // solid is moved by the inverse of the link's total transform before
                        // testing. For example, for a link placed 10 ft east, the solid is shifted
                        // 10 ft west.
                        solid = SolidUtils.CreateTransformed(solid_base, rlink.GetTotalTransform().Inverse);
                    }
                    else
                    {
                        solid = solid_base;
                    }
                    // The transformed copy is validated again; if it fails, that source gets a
                    // null collector instead of a solid filter.
                    if (CaltatraSolid.IsValid(solid))
                    {
                        ElementIntersectsSolidFilter solidfilter = new ElementIntersectsSolidFilter(solid);
                        item.collector = item.collector.WherePasses(solidfilter);
                    }
                    else
                    {
                        // i tracks the position of item, so this nulls the collector of the same
                        // entry.
                        collects[i].collector = null;
                    }
                    i++;
                }
            }
        }
        /// <summary>
        /// Works the same as the single-category solid overlap above, but with a list of
        /// categories.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, Solid solid_base)
        {
            if (CaltatraSolid.IsValid(solid_base))
            {
                collects = Mc_Collector.CollectDocs(McDocument.ActiveDocument, UseActiveModel, UseLinks);
                Mc_Collector.CollectCategories1(ref collects, bics);
                int i = 0;
                foreach (FilteredElementCollectorUtil item in collects)
                {
                    RevitLinkInstance rlink = item.rlink;
                    Solid solid = null;
                    if (rlink != null)
                    {
                        solid = SolidUtils.CreateTransformed(solid_base, rlink.GetTotalTransform().Inverse);
                    }
                    else
                    {
                        solid = solid_base;
                    }
                    if (CaltatraSolid.IsValid(solid))
                    {
                        ElementIntersectsSolidFilter solidfilter = new ElementIntersectsSolidFilter(solid);
                        item.collector = item.collector.WherePasses(solidfilter);
                    }
                    else
                    {
                        collects[i].collector = null;
                    }
                    i++;
                }
            }
        }
        #endregion
    }
}
