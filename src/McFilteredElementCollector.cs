/*
 * Builds element queries over the active model and linked models and turns their results into a
 * de-duplicated list of McElement. Each constructor runs one FilteredElementCollectorUtil chain in
 * a fixed order of class, category, non-type, outline, service-solid and parameter steps, each
 * step taking the same UseActiveModel and UseLinks flags, and stores the outcome in the collector
 * list. GetElements and IntersectWithIterator split that list by McMemberTypes into excluded
 * entries, model items and link items. They drop every item whose document and element id match an
 * excluded entry and return the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;

namespace Quavevia.Revit.DB
{
    using UIAPI;

    /// <summary>
    /// Filters cannot be added after construction, so each combination of class, category, outline,
    /// solid and parameter filters has its own constructor overload; pick the one that matches the
    /// filter set needed.
    /// </summary>
    public class McFilteredElementCollector
    {
        #region Members
        /// <summary>
        /// Entries are told apart only by lst_McMemberType (NotIds, ModelItem or LinkItem), and
        /// every query method merges all entries of the same type, so the order of this list does
        /// not affect results.
        /// </summary>
        List<FilteredElementCollectorUtil> collector;
        #endregion

        #region Constructor
        #region McFilteredElementCollector(RevitLinkInstance rlink)
        public McFilteredElementCollector(RevitLinkInstance rlink)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
            };
        }
        #endregion
        #region McFilteredElementCollector(List<Element> elems)
        /// <summary>
        /// Inverse selection: the ids of the given elements go to excludeIds, and its three results
        /// are stored so GetElements can tell excluded entries from model and link items by their
        /// member type. Enumerating the ids throws if elems is null.
        /// </summary>
        public McFilteredElementCollector(List<Element> elems)
        {
            var ids = from a in elems select a.Id;
            var items = new FilteredElementCollectorUtil().excludeIds(ids.ToList());
            this.collector = new List<FilteredElementCollectorUtil>
            {
                items.NotIds,
                items.modelItems,
                items.linkItems
            };
        }
        #endregion
        #region McFilteredElementCollector(List<Element> elems,Outline outline)
        /// <summary>
        /// Works like the list-only overload, but the outline also goes to excludeIds, so the
        /// candidate model and link items come from that call with the outline applied.
        /// </summary>
        public McFilteredElementCollector(List<Element> elems, Outline outline)
        {
            var ids = from a in elems select a.Id;
            var items = new FilteredElementCollectorUtil().excludeIds(ids.ToList(), outline);
            this.collector = new List<FilteredElementCollectorUtil>
            {
                items.NotIds,
                items.modelItems,
                items.linkItems
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks)
        /// <summary>
        /// Broadest query: only element types are removed, with no category, class, outline or
        /// parameter limit.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
                new FilteredElementCollectorUtil().WhereElementIsNotElementType(UseActiveModel, UseLinks),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic)
        /// <summary>
        /// The category step runs before WhereElementIsNotElementType, the same order every
        /// overload in this class keeps.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
                new FilteredElementCollectorUtil()
                .OfCategory(UseActiveModel, UseLinks, bic)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics)
        /// <summary>
        /// The whole category list goes to one OfCategory call, so a single chain covers all the
        /// categories.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
                new FilteredElementCollectorUtil()
                .OfCategory(UseActiveModel, UseLinks, bics)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, BuiltInCategory bic)
        /// <summary>
        /// OfClass comes first in the chain, then the category and non-type steps narrow what it
        /// returned.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, System.Type Class, BuiltInCategory bic)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
                new FilteredElementCollectorUtil()
                .OfClass(UseActiveModel, UseLinks, Class)
                .OfCategory(UseActiveModel, UseLinks, bic)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, BuiltInCategory bic, List<McParameterValueProvider> lst_McParameterValueProvider)
        /// <summary>
        /// Where applies the McParameterValueProvider rules last, so they only see elements that
        /// already passed the class, category and non-type steps.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, System.Type Class, BuiltInCategory bic, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
                new FilteredElementCollectorUtil()
                .OfClass(UseActiveModel, UseLinks, Class)
                .OfCategory(UseActiveModel, UseLinks, bic)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks)
                .Where(UseActiveModel,UseLinks,lst_McParameterValueProvider),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, List<McParameterValueProvider> lst_McParameterValueProvider)
        /// <summary>
        /// Same chain as the class-plus-category overload above, without the category step.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks,System.Type Class, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
                new FilteredElementCollectorUtil()
                .OfClass(UseActiveModel, UseLinks, Class)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks)
                .Where(UseActiveModel,UseLinks,lst_McParameterValueProvider),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<McParameterValueProvider> lst_McParameterValueProvider)
        /// <summary>
        /// Parameter rules are applied to every non-type element, with no class or category step
        /// before them.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
                new FilteredElementCollectorUtil()
                .WhereElementIsNotElementType(UseActiveModel, UseLinks)
                .Where(UseActiveModel,UseLinks,lst_McParameterValueProvider),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, Outline outline)
        /// <summary>
        /// IntersectWithOutline is added after the category and non-type steps, so only elements of
        /// the listed categories are tested against the outline.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, Outline outline)
        {
            this.collector = new List<FilteredElementCollectorUtil> {
                new FilteredElementCollectorUtil()
                .OfCategory(UseActiveModel, UseLinks, bics)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks)
                .IntersectWithOutline(UseActiveModel, UseLinks, outline),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, BuiltInCategory bic, Outline outline)
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, BuiltInCategory bic, Outline outline)
        {
            this.collector = new List<FilteredElementCollectorUtil> {
                new FilteredElementCollectorUtil()
                .OfClass(UseActiveModel, UseLinks, Class)
                .OfCategory(UseActiveModel, UseLinks, bic)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks)
                .IntersectWithOutline(UseActiveModel, UseLinks, outline),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, BuiltInCategory bic, Outline outline, List<McParameterValueProvider> lst_McParameterValueProvider)
        /// <summary>
        /// Most restrictive chain: class, category, non-type, outline and then parameter rules,
        /// each step narrowing what the previous one returned.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, Type Class, BuiltInCategory bic, Outline outline, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
                new FilteredElementCollectorUtil()
                .OfClass(UseActiveModel, UseLinks, Class)
                .OfCategory(UseActiveModel, UseLinks, bic)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks)
                .IntersectWithOutline(UseActiveModel, UseLinks, outline)
                .Where(UseActiveModel,UseLinks,lst_McParameterValueProvider),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, Outline outline, List<McParameterValueProvider> lst_McParameterValueProvider)
        /// <summary>
        /// Multi-category form of the outline-plus-parameter chain; its order matches the
        /// single-category overload further down.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, Outline outline, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
                            this.collector = new List<FilteredElementCollectorUtil>
                {          
                new FilteredElementCollectorUtil()
                .OfCategory(UseActiveModel, UseLinks, bics)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks)
                .IntersectWithOutline(UseActiveModel, UseLinks, outline)
                .Where(UseActiveModel,UseLinks,lst_McParameterValueProvider),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic, Outline outline)
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic, Outline outline)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
                new FilteredElementCollectorUtil()
                .OfCategory(UseActiveModel, UseLinks, bic)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks)
                .IntersectWithOutline(UseActiveModel, UseLinks, outline),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic, Outline outline, List<McParameterValueProvider> lst_McParameterValueProvider)
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic, Outline outline, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
                new FilteredElementCollectorUtil()
                .OfCategory(UseActiveModel, UseLinks, bic)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks)
                .IntersectWithOutline(UseActiveModel, UseLinks, outline)
                .Where(UseActiveModel,UseLinks,lst_McParameterValueProvider),
            };
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, List<McParameterValueProvider> lst_McParameterValueProvider)
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, List<McParameterValueProvider> lst_McParameterValueProvider)
        {
            this.collector = new List<FilteredElementCollectorUtil>
            {
                new FilteredElementCollectorUtil()
                .OfCategory(UseActiveModel, UseLinks, bics)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks)
                .Where(UseActiveModel,UseLinks,lst_McParameterValueProvider),
            };
        }
        #endregion
        #endregion
    

        #region GetElements()
        /// <summary>
        /// Model items are kept unless some excluded entry has the same document and element id.
        /// Link items are handled per link instance, comparing excluded entries against that link's
        /// own document. Each test scans the whole excluded list with PLINQ, so cost grows with
        /// items times excluded entries. Example: model items 10, 11, 12 and an excluded entry for
        /// id 11 in the same document give 10 and 12.
        /// </summary>
        public List<McElement> GetElements()
        {
            var elements = new List<McElement>();
            var included = new List<McElement>();
            var excluded = collector.Where(a => a.lst_McMemberType == McMemberTypes.NotIds).SelectMany(b => b.lst_McElement).ToList();
            var modelitems = collector.Where(a => a.lst_McMemberType == McMemberTypes.ModelItem).SelectMany(b => b.lst_McElement).ToList();
            var linkitems = collector.Where(a => a.lst_McMemberType == McMemberTypes.LinkItem).SelectMany(b => b.lst_McElement).ToList();
            foreach (var item in modelitems)
            {
                // Both document and id must match: the same id value can occur in different
                // documents, and comparing ids alone would also drop elements from the other
                // document.
                if (!excluded.AsParallel().Any(a => a.doc.Equals(item.doc) && a.elementId.Equals(item.elementId)))
                    included.Add(item);
            }
            // Each distinct link instance is processed once, and its link document is fetched once
            // and reused for all of its items.
            foreach (var rlink in linkitems.Select(a => a.rlink).Distinct())
            {
                // Links rejected by RevitLinkRepository.CheckLinkExists are skipped before
                // GetLinkDocument is called, so their items never reach the result.
                if (!RevitLinkRepository.CheckLinkExists(rlink)) continue;
                var doc = rlink.GetLinkDocument();
                // Items are matched to the current link by its Name, not by instance, so instances
                // that share a name pick up each other's items.
                foreach(var item in linkitems.Where(a => a.rlink.Name.Equals(rlink.Name)))
                {
                    // The comparison uses the link's document rather than item.doc, so an excluded
                    // entry must carry the linked document to remove a link item.
                    if (!excluded.AsParallel().Any(a => a.doc.Equals(doc) && a.elementId.Equals(item.elementId)))
                        included.Add(item);
                }
            }
            // McElementComparer decides which items count as the same element, so repeats are
            // removed, for example when one element arrives through more than one entry.
            elements.AddRange(included.Distinct(new McElementComparer()));
            return elements;
        }
        #endregion
        #region IntersectWithIterator(Solid solid)
        /// <summary>
        /// Runs lazily: nothing is filtered until the caller enumerates, and the collector is read
        /// at that time. Only model items are considered here, after the same document-and-id
        /// exclusion that GetElements uses. Results are yielded one at a time on the calling
        /// thread.
        /// </summary>
        public IEnumerable<McElement> IntersectWithIterator(Solid solid)
        {
            var included = new List<McElement>();
            var excluded = collector.Where(a => a.lst_McMemberType == McMemberTypes.NotIds).SelectMany(b => b.lst_McElement).ToList();
            var modelitems = collector.Where(a => a.lst_McMemberType == McMemberTypes.ModelItem).SelectMany(b => b.lst_McElement).ToList();
            foreach (var item in modelitems)
            {
                if (!excluded.AsParallel().Any(a => a.doc.Equals(item.doc) && a.elementId.Equals(item.elementId)))
                    included.Add(item);
            }
            // Each remaining candidate's element geometry is tested against the solid in turn,
            // and only candidates whose geometry intersects it are yielded.
            foreach (var item in included.Distinct(new McElementComparer()).Where(a => a.Element.Geometry().Intersect(solid)))
                yield return item;
        }
        #endregion

        #region CollectExclude(List<ElementId> ids)
        /// <summary>
        /// Gathers the element ids of every excluded entry and adds an excluded entry for each given
        /// id that ElementId.Equals does not find among them, so GetElements leaves it out.
        /// </summary>
        public void CollectExclude(List<ElementId> ids)
        {
            var excluded = collector.Where(a => a.lst_McMemberType == McMemberTypes.NotIds).SelectMany(b => b.lst_McElement.Select(c => c.elementId)).ToList();
            collector.Add(new FilteredElementCollectorUtil().excludeIds((from a in ids where !excluded.Any(b => b.Equals(a)) select a).ToList()).NotIds);
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic, Solid solid_base)
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, BuiltInCategory bic, Solid solid_base)
        {
            this.collector = new List<FilteredElementCollectorUtil>();
        }
        #endregion
        #region McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, Solid solid_base)
        /// <summary>
        /// IntersectWithService with the base solid runs after the category and non-type steps, so
        /// only elements of the listed categories are tested against the solid.
        /// </summary>
        public McFilteredElementCollector(bool UseActiveModel, bool UseLinks, List<BuiltInCategory> bics, Solid solid_base)
        {
            collector = new List<FilteredElementCollectorUtil> {
                new FilteredElementCollectorUtil()
                .OfCategory(UseActiveModel, UseLinks, bics)
                .WhereElementIsNotElementType(UseActiveModel, UseLinks)
                .IntersectWithService(UseActiveModel, UseLinks, solid_base),
            };
        }
        #endregion
    }
}
