/*
 * Builds Revit element queries that run over the host document and its loaded links together, then
 * turns their results into McElement lists. Each query target is a FilteredElementCollectorUtil,
 * which pairs a collector with the RevitLinkInstance it reads from; a null link marks the host
 * document. CollectDocs creates these entries from link lists that RevitLinks_Init keeps in shared
 * static fields. The filter helpers then narrow each collector, either in place through a ref list
 * or as chainable extensions that return the list, and some of them drop entries.
 * CollectToElements converts what remains and passes it through FilteredElementsFinal. Points,
 * outlines and solids given in host coordinates are moved into each link's own coordinates with
 * the inverse of the link's total transform before its collector is filtered.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using static Quavevia.Revit.DB.Mc_Collector;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using DBRoom = Autodesk.Revit.DB.Architecture.Room;
using DBArea = Autodesk.Revit.DB.Area;
using DBOpening = Autodesk.Revit.DB.Opening;
using DBSpace = Autodesk.Revit.DB.Mechanical.Space;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Electrical;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// 데이터 수집 도우미 클래스
    /// </summary>
    public static class Mc_Collector
    {
        #region [ RevitLinks_Init ]

        /// <summary>
        /// Loaded link instances, cached for the whole process. Entry i belongs with entry i of
        /// _LinkInstancesDocumentProject, and CollectDocs pairs the two lists by that index.
        /// </summary>
        internal static List<RevitLinkInstance> _LinkInstancesProject = new List<RevitLinkInstance>();

        /// <summary>
        /// Documents of the cached link instances, in the same order as _LinkInstancesProject. Both
        /// lists grow only inside RevitLinks_Init and nothing in this class clears them.
        /// </summary>
        internal static List<Autodesk.Revit.DB.Document> _LinkInstancesDocumentProject = new List<Autodesk.Revit.DB.Document>();

        /// <summary>
        /// Fills the shared link cache from the document it is given. The work happens only while
        /// the cache is empty, so a later call with a different document reuses whatever the first
        /// call found.
        /// </summary>
        internal static void RevitLinks_Init(Autodesk.Revit.DB.Document doc)
        {
            // The cache counts as initialised once one link has been added. If a project has no
            // loaded links, every call runs the collector again.
            if (_LinkInstancesProject.Count == 0)
            {
                var collector = new FilteredElementCollector(doc);
                var elements = collector.OfClass(typeof(RevitLinkInstance)).OfCategory(BuiltInCategory.OST_RvtLinks);
                foreach (var e in elements)
                {
                    RevitLinkInstance rli = doc.GetElement(e.Id) as RevitLinkInstance;

                    Autodesk.Revit.DB.Document ldoc = rli.GetLinkDocument();
                    
                    // Link instances whose linked document is not loaded are skipped. Both lists
                    // are appended together, so they stay the same length and in the same order.
                    if (ldoc != null)
                    {
                        _LinkInstancesDocumentProject.Add(ldoc);
                        _LinkInstancesProject.Add(rli);
                    }
                }
            }
        }


        #endregion [ RevitLinks_Init ]

        #region [ ToCollectors ]
        /// <summary>
        /// Unwraps the collectors of the entries in list order and drops their link instances. The
        /// caller can no longer tell host collectors from linked ones.
        /// </summary>
        public static List<FilteredElementCollector> ToCollectors(this List<FilteredElementCollectorUtil> collectorsUtil)
        {
            List<FilteredElementCollector> collectors = new List<FilteredElementCollector>(collectorsUtil.Count);
            foreach (var e in collectorsUtil)
            {
                collectors.Add(e.collector);
            }
            return collectors;
        }
        #endregion [ ToCollectors ]

        #region [ ToRevitLinks ]
        /// <summary>
        /// Returns each entry's link instance in list order, with null for host entries. Index i
        /// here matches index i of ToCollectors on the same list.
        /// </summary>
        internal static List<RevitLinkInstance> ToRevitLinks(this List<FilteredElementCollectorUtil> collectorsUtil)
        {
            List<RevitLinkInstance> collectors = new List<RevitLinkInstance>(collectorsUtil.Count);
            foreach (var e in collectorsUtil)
            {
                collectors.Add(e.rlink);
            }
            return collectors;
        }
        #endregion [ ToRevitLinks ]

        #region [ CollectDocs ]
        /// <summary>
        /// 도큐멘트 전처리기
        /// </summary>
        /// <param name="isThisDoc">현재 도큐멘트 포함 여부</param>
        /// <param name="islink">링크된 도큐멘트 포함 여부</param>
        /// <returns></returns>
        internal static List<FilteredElementCollectorUtil> CollectDocs(this Autodesk.Revit.DB.Document doc, bool isThisDoc, bool islink)
        {
            /// 초기 계산 - 프로젝트에 링크된 도큐멘트 및 인스턴스 수집
            RevitLinks_Init(doc);

            /// 복합적인 계산
            int len = 0;
            // Sizes the list before it is filled. For example, isThisDoc true and islink true with
            // three loaded links in the cache give a capacity of 1 + 3 = 4.
            if (isThisDoc) { len += 1; }
            if (islink) { len += _LinkInstancesDocumentProject.Count; }


            #region [ 수집기 리스트 정의부 - coll ]
            // The host entry, when present, always comes first. It has a null link, and the later
            // filters rely on that null to skip coordinate transforms and to use
            // McDocument.ActiveDocument.
            List<FilteredElementCollectorUtil> coll = new List<FilteredElementCollectorUtil>(len);

            if (isThisDoc) coll.Add(new FilteredElementCollectorUtil(
                new FilteredElementCollector(doc).WhereElementIsNotElementType(), null));

            // i walks the cached link instances in step with the cached documents, so every linked
            // collector is tagged with the instance whose transform places it in the host.
            if (islink) { int i = 0;
                foreach (var ldoc in _LinkInstancesDocumentProject)
                {
                    coll.Add(new FilteredElementCollectorUtil(
                        new FilteredElementCollector(ldoc).WhereElementIsNotElementType(), _LinkInstancesProject[i]));
                        i++; }

            }
            #endregion [ 수집기 리스트 정의부 - coll ]


            return coll;
        }
        /// <summary>
        /// 도큐멘트 전처리기
        /// </summary>
        /// 
        /// 240108 - 문서 수집 기능 리팩토링 (DB 화)
        internal static List<FilteredElementCollectorUtil> CollectDocs(this Autodesk.Revit.DB.Document doc, RevitLinkInstance link)
        {
            // Builds a single entry over one given link, filtered to element instances, and
            // ignores the doc argument. The link must have a loaded document, because its
            // GetLinkDocument result goes straight into the collector.
            return new List<FilteredElementCollectorUtil>()
            {
                new FilteredElementCollectorUtil(new FilteredElementCollector(link.GetLinkDocument()).WhereElementIsNotElementType(),link)
            };
        }
        /// <summary>
        /// Builds one host entry, with a null link, that is limited to the given element ids.
        /// Unlike CollectDocs, it adds no WhereElementIsNotElementType filter.
        /// </summary>
        internal static List<FilteredElementCollectorUtil> CollectDocsIncludeElements(this Autodesk.Revit.DB.Document doc, List<ElementId> ids)
        {
            return new List<FilteredElementCollectorUtil>()
            {
                new FilteredElementCollectorUtil(new FilteredElementCollector(doc, ids), null)
            };
        }
        #endregion [ CollectDocs ] 

        #region [ CollectCategories ] 
        /// <summary>
        /// 카테고리 전처리기
        /// </summary>
        public static List<FilteredElementCollector> CollectCategories(this List<FilteredElementCollector> collects, List<BuiltInCategory> categories, bool isWhereElementIsCurveDriven)
        {
            // One ElementMulticategoryFilter built from every category serves all collectors. Each
            // result keeps elements of any listed category.
            List<FilteredElementCollector> col = new List<FilteredElementCollector>();
            ElementMulticategoryFilter elmcf = new ElementMulticategoryFilter(categories);

            foreach (var c in collects)
            {
                // WhereElementIsCurveDriven is called on the collector itself before the category
                // filter is added, so that collector is narrowed whether or not the returned list
                // is used.
                if (isWhereElementIsCurveDriven) c.WhereElementIsCurveDriven();
                col.Add(c.WherePasses(elmcf)); 
            }

            return col;
        }
        /// <summary>
        /// 도큐멘트 전처리기
        /// 완료
        /// </summary>
        internal static void CollectCategories1(ref List<FilteredElementCollectorUtil> collects, List<BuiltInCategory> categories)
        {
            // Combines one ElementCategoryFilter per category with OR. An element passes if it
            // belongs to any listed category, and the filter is added to every entry in place.
            LogicalOrFilter lof = new LogicalOrFilter(categories.Select(bic => (ElementFilter)new ElementCategoryFilter(bic)).ToList());

            foreach (var coll in collects)
            {
                coll.collector = coll.collector.WherePasses(lof);
            }
        }
        /// <summary>
        /// Chainable form of CollectCategories1. It narrows every entry in place with the OR of the
        /// categories and returns the same list object.
        /// </summary>
        public static List<FilteredElementCollectorUtil> OfCategory(this List<FilteredElementCollectorUtil> collects, List<BuiltInCategory> categories)
        {
            LogicalOrFilter lof = new LogicalOrFilter(categories.Select(bic => (ElementFilter)new ElementCategoryFilter(bic)).ToList());

            foreach (var coll in collects)
            {
                coll.collector = coll.collector.WherePasses(lof);
            }

            return collects;
        }

        /// <summary>
        /// 도큐멘트 전처리기
        /// 완료
        /// </summary>
        public static List<FilteredElementCollectorUtil> OfCategory(this List<FilteredElementCollectorUtil> collects, BuiltInCategory category)
        {
            // Narrows every entry to one category and returns the same list. Host and linked
            // entries alike are filtered by category only, with no change of coordinates.
            foreach (var coll in collects)
            {
                coll.collector = coll.collector.OfCategory(category);
            }
            return collects;
        }
        #endregion [ CollectCategories ] 

        #region [ CollectViewSchedules ] 
        /// <summary>
        /// 도큐멘트 전처리기
        /// </summary>
        internal static void CollectViewSchedules(ref List<FilteredElementCollectorUtil> collects)
        {
            // Keeps only ViewSchedule elements in every entry. Because CollectDocs already
            // excludes element types, this runs over the view instances of each document.
            foreach (var coll in collects)
            {
                coll.collector = coll.collector.OfClass(typeof(ViewSchedule));
            }
        }
        #endregion [ CollectViewSchedules ] 

        #region [ CollectMathSymbolStringRule ] 
        /// <summary>
        /// 도큐멘트 전처리기
        /// </summary>
        internal static void MathSymbolStringElements(ref FilteredElementCollectorUtil collector,
            string NameParametr, string ruleVal, string mathSymbol, out bool isContinueCalculateFilterWhere)
        {
            // The parameter is found by name on the first element only. Every element the filter
            // then tests is matched through that parameter's id.
            Parameter _paramSheet = null;
            isContinueCalculateFilterWhere = false;


            // An empty collector or a missing parameter sets isContinueCalculateFilterWhere to
            // true and returns without changing the collector. A caller can use that flag to skip
            // this filter step.
            if (collector.collector.FirstElement() != null)
            {
                _paramSheet = collector.collector.FirstElement().LookupParameter(NameParametr);
            }
            else
            {
                isContinueCalculateFilterWhere = true;
                return;
            }
            if (_paramSheet == null)
            {
                isContinueCalculateFilterWhere = true;
                return;
            }

            ParameterValueProvider pvp = new ParameterValueProvider(_paramSheet.Id);

            FilterStringRuleEvaluator rule = null;

            // The supported symbols are >, <, =, >= and <=, each compared against ruleVal as a
            // string. These are string comparisons, not numeric ones, so a value of "10" sorts
            // before "9".
            if (mathSymbol == ">")
            {
                rule = new FilterStringGreater();
            }
            else if (mathSymbol == "<")
            {
                rule = new FilterStringLess();
            }
            else if (mathSymbol == "=")
            {
                rule = new FilterStringEquals();
            }
            else if (mathSymbol == ">=")
            {
                rule = new FilterStringGreaterOrEqual();
            }
            else if (mathSymbol == "<=")
            {
                rule = new FilterStringLessOrEqual();
            }

            // The last argument is the Revit caseSensitive flag, so matching respects letter case.
            FilterStringRule sfr = new FilterStringRule(pvp, rule, ruleVal, true);
            ElementParameterFilter filter = new ElementParameterFilter(sfr);

            collector.collector = collector.collector.WherePasses(filter);
        }
        #endregion [ CollectMathSymbolStringRule ] 

        #region [ CollectFilter ] 
        #region [ CollectClass ] 
        /// <summary>
        /// 타입 전처리기
        /// </summary>
        internal static void CollectClass(ref List<FilteredElementCollectorUtil> collects, Type type)
        {
            // Narrows every entry in place to elements of the given Revit class. CollectDocs has
            // already removed element types, so a type class passed here finds nothing.
            foreach (var c in collects)
            {
                c.collector = c.collector.OfClass(type);
            }
        }
        /// <summary>
        /// Chainable form of CollectClass. It returns the same list, with every collector now
        /// limited to the given class.
        /// </summary>
        public static List<FilteredElementCollectorUtil> OfClass(this List<FilteredElementCollectorUtil> collects, Type type)
        {
            foreach (var c in collects)
            {
                c.collector = c.collector.OfClass(type);
            }

            return collects;
        }
        #endregion [ CollectClass ] 
        #endregion [ CollectFilter ] 

        #region [ CollectToElements ] 
        /// <summary>
        /// 도큐멘트 전처리기
        /// 완료
        /// </summary>
        public static List<McElement> CollectToElements(this List<FilteredElementCollectorUtil> collects)
        {   
            // Each entry is converted with its own link instance, so every McElement knows which
            // link, if any, it came from. Sub-component removal, primary design option filtering
            // and the workset check are all switched on.
            List<McElement> lst = new List<McElement>();
            foreach (var coll in collects)
            {
                var rl = coll.rlink;
                lst.AddRange(FilteredElementsFinal(CaltatraElement.ToMc(coll.collector, rl).ToList(), true, true));
            }
            return lst;
        }

        /// <summary>
        /// Like the plain overload, but entries whose collector is null are skipped and the
        /// design-option step is chosen by the caller.
        /// </summary>
        public static List<McElement> CollectToElements(this List<FilteredElementCollectorUtil> collects, bool isPrimaryDesignOption)
        {
            List<McElement> lst = new List<McElement>();
            foreach (var coll in collects)
            {
                if (coll.collector != null)
                {
                    var rl = coll.rlink;
                    lst.AddRange(FilteredElementsFinal(CaltatraElement.ToMc(coll.collector, rl).ToList(), true, isPrimaryDesignOption));
                }
            }

            // When isPrimaryDesignOption is true, the combined list is filtered again. Elements
            // outside any design option are kept, and elements inside an option are kept only if
            // that option is primary.
            if (isPrimaryDesignOption)
            {
                List<McElement> lst2 = new List<McElement>();
                foreach (var e in lst) 
                {
                    if (e.Element.DesignOption != null) 
                    {
                        if (e.Element.DesignOption.IsPrimary)
                        {
                            lst2.Add(e);
                        }
                    }
                    else
                    {
                        lst2.Add(e);
                    }
                }

                lst = lst2;
            }

            return lst;
        }
        /// <summary>
        /// Overload for plain collectors that carry no link. Every element is converted with a null
        /// link, as if it belonged to the host.
        /// </summary>
        public static List<McElement> CollectToElements(this List<FilteredElementCollector> collects)
        {
            List<McElement> lst = new List<McElement>();
            foreach (var coll in collects)
            {
                lst.AddRange(FilteredElementsFinal(CaltatraElement.ToMc(coll, null).ToList(), true, true));
            }
            return lst;
        }
        #endregion [ CollectToElements ] 


        #region [ CollectElementIntersects ] 
        /// <summary>
        /// 도큐멘트 전처리기
        /// 완료
        /// </summary>
        internal static void CollectElementIntersects(ref List<FilteredElementCollectorUtil> collects, Solid solid)
        {
            // Every entry is filtered with the same solid as given, with no link transform. For
            // linked entries the solid must therefore already be in that link's coordinates.
            foreach (var coll in collects)
            {
                ElementIntersectsSolidFilter eisf = new ElementIntersectsSolidFilter(solid);
                coll.collector = coll.collector.WherePasses(eisf);
            }
        }

        /// <summary>
        /// 도큐멘트 전처리기
        /// </summary>
        internal static void CollectElementIntersects(ref List<FilteredElementCollectorUtil> collects, Element Element_solid)
        {
            // The geometry is read once with default Options and reused for every entry. Linked
            // entries get a copy moved by the inverse link transform so that it lines up with the
            // link's own coordinates.
            Options options = new Options();
            GeometryElement geomElement1 = Element_solid.get_Geometry(options);
            int i = 0;
            foreach (var coll in collects)
            {
                var rlink = coll.rlink;

                Solid solid = null;
                if (rlink != null)
                {
                    // Only the first valid Solid among the top-level geometry objects is used.
                    // Solids nested inside geometry instances are not searched.
                    solid = geomElement1.GetTransformed(rlink.GetTotalTransform().Inverse)
                        .OfType<Solid>().Where(s => null != (GeometryObject)s && CaltatraSolid.IsValid(s)).FirstOrDefault();
                }
                else
                {
                    solid = geomElement1
                        .OfType<Solid>().Where(s => null != (GeometryObject)s && CaltatraSolid.IsValid(s)).FirstOrDefault();
                }


                if (solid != (Solid)null)
                {
                    ElementIntersectsSolidFilter eisf = new ElementIntersectsSolidFilter(solid);
                    coll.collector = coll.collector.WherePasses(eisf);
                }
                else
                {
                    // An entry with no usable solid is marked null here and removed after the
                    // loop. The loop must not shorten the list while it is still iterating over
                    // it.
                    collects[i].collector = null;
                }
                i++;
            }
            collects.RemoveAll(x => x.collector == null);
        }
        /// <summary>
        /// Turns the element into one solid through CaltatraSolid.GetSolid with no link, then
        /// delegates to the Solid overload.
        /// </summary>
        public static List<FilteredElementCollectorUtil> IntersectWith(this List<FilteredElementCollectorUtil> collects, Element solid)
        {
            return IntersectWith(collects, CaltatraSolid.GetSolid(solid, null));
        }
        /// <summary>
        /// For a linked entry, the host-space solid is copied into the link's coordinates with the
        /// inverse total transform, because Revit evaluates the collector of a linked document in
        /// that document's own space.
        /// </summary>
        public static List<FilteredElementCollectorUtil> IntersectWith(this List<FilteredElementCollectorUtil> collects, Solid usolid_base)
        {
            int i = 0;
            foreach (var coll in collects)
            {
                var rlink = coll.rlink;

                var usolid_final = rlink != null ? SolidUtils.CreateTransformed(usolid_base, rlink.GetTotalTransform().Inverse) : usolid_base;

                if (CaltatraSolid.IsValid(usolid_final))
                {
                    ElementIntersectsSolidFilter eisf = new ElementIntersectsSolidFilter(usolid_final);
                    coll.collector = coll.collector.WherePasses(eisf);
                }
                else
                {
                    // Entries whose transformed solid fails CaltatraSolid.IsValid are dropped
                    // rather than left unfiltered. The returned list can therefore be shorter than
                    // the input.
                    collects[i].collector = null;
                }
                i++;
            }
            collects.RemoveAll(x => x.collector == null);

            return collects;
        }

        /// <summary>
        /// 도큐멘트 전처리기
        /// </summary>
        public static List<McElement> IntersectWithIterator(this List<FilteredElementCollectorUtil> collects, Solid usolid_base)
        {
            // Tests intersection element by element in memory instead of through a Revit filter,
            // and returns matching McElements rather than collectors. An invalid base solid
            // returns an empty list at once.
            List<McElement> lst = new List<McElement>();

            foreach (var coll in collects)
            {
                if (!CaltatraSolid.IsValid(usolid_base)) { return new List<McElement>(); }

                var rlink = coll.rlink;

                Solid usolid_final = null;

                if (rlink != null)
                {
                    usolid_final = usolid_base;
                }
                else
                {
                    usolid_final = usolid_base;
                }

                if (CaltatraSolid.IsValid(usolid_final))
                {
                    // Each element is converted with its link and its solid is obtained with that
                    // link passed along, then compared with the base solid through
                    // CaltatraIntersecting. The cost grows with the number of elements in each
                    // collector.
                    lst.AddRange(
                        CaltatraElement.ToMc(coll.collector, rlink)
                        .Where(x => CaltatraIntersecting.IsIntersecting(CaltatraSolid.GetSolid(x.Element, rlink), usolid_final))
                        .ToList());
                }
            }

            return lst;
        }
        #endregion [ CollectElementIntersects ] 

        #region [ CollectBoundingBox ] 
        /// <summary>
        /// 도큐멘트 전처리기2 - BoundingBox OnlyUse
        /// </summary>
        internal static void CollectBoundingBox1(ref List<FilteredElementCollectorUtil> collects, Autodesk.Revit.DB.Outline outline,
                double tolerance = 0)
        {
            // The corners are read before the loop, so each link's inverse transform is applied to
            // the original host corners and not to an outline already moved for an earlier link.
            XYZ minPoint = outline.MinimumPoint;
            XYZ maxPoint = outline.MaximumPoint;

            foreach (var coll in collects)
            {
                var rlink = coll.rlink;

                if (rlink != null)
                {
                    Autodesk.Revit.DB.Transform tr = rlink.GetTotalTransform();
                    var bpM = tr.Inverse.OfPoint(minPoint);
                    var bpN = tr.Inverse.OfPoint(maxPoint);

                    List<XYZ> pts = new List<XYZ>() { bpM, bpN };
                    // After the inverse transform, a rotated link can swap or mix up the
                    // coordinates of the two corners. The points are therefore rebuilt through
                    // CaltatraBoundingBox, and pts[0] and pts[1] serve as the new minimum and
                    // maximum.
                    pts = CaltatraBoundingBox.Tessellate(CaltatraBoundingBox.ToBoundingBox(pts));

                    outline = new Outline(pts[0], pts[1]);
                }

                BoundingBoxIntersectsFilter bif = null;

                // A tolerance of exactly 0 uses the constructor without a tolerance. Any other
                // value, including a negative one, is passed to Revit as given.
                if (tolerance.Equals(0))
                {
                    bif = new BoundingBoxIntersectsFilter(outline);
                }
                else
                {
                    bif = new BoundingBoxIntersectsFilter(outline, tolerance);
                }

                coll.collector = coll.collector.WherePasses(bif);
            }
        }

        /// <summary>
        /// Chainable form of CollectBoundingBox1. It keeps, in every entry, only elements whose
        /// bounding box intersects the outline, and it moves the outline into each link's
        /// coordinates first.
        /// </summary>
        public static List<FilteredElementCollectorUtil> OfBoundingBox(this List<FilteredElementCollectorUtil> collects, Outline outline, double tolerance = 0)
        {
            XYZ minPoint = outline.MinimumPoint;
            XYZ maxPoint = outline.MaximumPoint;

            foreach (var coll in collects)
            {
                var rlink = coll.rlink;

                if (rlink != null)
                {
                    Autodesk.Revit.DB.Transform tr = rlink.GetTotalTransform();
                    var bpM = tr.Inverse.OfPoint(minPoint);
                    var bpN = tr.Inverse.OfPoint(maxPoint);

                    List<XYZ> pts = new List<XYZ>() { bpM, bpN };
                    pts = CaltatraBoundingBox.Tessellate(CaltatraBoundingBox.ToBoundingBox(pts));

                    outline = new Outline(pts[0], pts[1]);
                }

                BoundingBoxIntersectsFilter bif = null;

                if (tolerance.Equals(0))
                {
                    bif = new BoundingBoxIntersectsFilter(outline);
                }
                else
                {
                    bif = new BoundingBoxIntersectsFilter(outline, tolerance);
                }

                coll.collector = coll.collector.WherePasses(bif);
            }

            return collects;
        }

        /// <summary>
        /// 도큐멘트 전처리기
        /// 완료
        /// </summary>
        internal static void CollectBoundingBoxContainsPointFilter(ref List<FilteredElementCollectorUtil> collects, XYZ pnt, double tolerance)
        {
            // The point is moved into each link's coordinates with the inverse total transform,
            // and host entries use it unchanged. Only elements whose bounding box contains that
            // point, within the tolerance, are kept.
            foreach (var coll in collects)
            {
                XYZ ptt;
                if (coll.rlink != null)
                {
                    ptt = coll.rlink.GetTotalTransform().Inverse.OfPoint(pnt);
                }
                else
                {
                    ptt = pnt;
                }

                BoundingBoxContainsPointFilter floorPointFilter = new BoundingBoxContainsPointFilter(ptt, tolerance);

                coll.collector = coll.collector.WherePasses(floorPointFilter);
            }
        }

        /// <summary>
        /// 포인트 전처리기
        /// </summary>

        internal static void CollectElementPoint(ref List<FilteredElementCollectorUtil> collects, XYZ pnt, double tolerance)
        {
            // Point lookup by bounding-box containment only. It does not test the elements' actual
            // geometry.
            CollectBoundingBoxContainsPointFilter(ref collects, pnt, tolerance);
        }
        #endregion [ CollectBoundingBox ] 

        #region [ CollectLevelFilter ] 
        /// <summary>
        /// 도큐멘트 전처리기
        /// </summary>
        internal static void CollectLevelFilter(ref List<FilteredElementCollectorUtil> collects, string nameLevel)
        {
            // The level is looked up by name separately in each entry's own document, the link's
            // document or the active one. Levels in different files therefore resolve to different
            // ids.
            for (int i = 0; i < collects.Count; i++)
            {
                var rli = collects[i].rlink;

                Autodesk.Revit.DB.Document doc2;
                if (rli != null)
                {
                    doc2 = rli.GetLinkDocument();
                }
                else
                {
                    doc2 = McDocument.ActiveDocument;
                }

                FilteredElementCollector col2 = new FilteredElementCollector(doc2);

                // If several levels share the name, the first one the collector returns is used.
                Element level = col2.OfClass(typeof(Level)).Where(c => c.Name == nameLevel).FirstOrDefault();
                
                col2.Dispose();

                if (level != null)
                {
                    ElementLevelFilter elf = new ElementLevelFilter(level.Id);
                    collects[i].collector = collects[i].collector.WherePasses(elf);
                }
                else
                {
                    // An entry whose document has no level with that name is dropped. For example,
                    // a name present in the host but not in a link leaves only the host entry
                    // after RemoveAll.
                    collects[i] = null;
                }
            }
            collects.RemoveAll(x => x == null);
        }
        /// <summary>
        /// Same per-document level lookup as CollectLevelFilter. Unmatched entries are set to null
        /// in the input list, and a new list without them is returned, so the input list still
        /// holds those nulls afterwards.
        /// </summary>
        public static List<FilteredElementCollectorUtil> OfLevel(this List<FilteredElementCollectorUtil> collects, string LevelName)
        {
            for (int i = 0; i < collects.Count; i++)
            {
                var rli = collects[i].rlink;

                Autodesk.Revit.DB.Document doc2;
                if (rli != null)
                {
                    doc2 = rli.GetLinkDocument();
                }
                else
                {
                    doc2 = McDocument.ActiveDocument;
                }

                FilteredElementCollector col2 = new FilteredElementCollector(doc2);

                Element level = col2.OfClass(typeof(Level)).Where(c => c.Name == LevelName).FirstOrDefault();

                col2.Dispose();

                if (level != null)
                {
                    ElementLevelFilter elf = new ElementLevelFilter(level.Id);

                    collects[i].collector = collects[i].collector.WherePasses(elf);
                }
                else
                {
                    collects[i] = null;
                }
            }
            return collects.Where(x => x != null).ToList();
        }
        /// <summary>
        /// Applies the same level id to every entry, host and linked alike, without looking the
        /// level up in each document.
        /// </summary>
        public static List<FilteredElementCollectorUtil> OfLevel(this List<FilteredElementCollectorUtil> collects, ElementId levelId)
        {
            for (int i = 0; i < collects.Count; i++)
            {
                var rli = collects[i].rlink;
                Autodesk.Revit.DB.Document doc2;
                if (rli != null)
                {
                    doc2 = rli.GetLinkDocument();
                }
                else
                {
                    doc2 = McDocument.ActiveDocument;
                }

                FilteredElementCollector col2 = new FilteredElementCollector(doc2);

                ElementLevelFilter elf = new ElementLevelFilter(levelId);

                collects[i].collector = collects[i].collector.WherePasses(elf);
            }
            return collects;
        }

        /// <summary>
        /// 도큐멘트 전처리기
        /// </summary>
        internal static void CollectLevelFilter(ref List<FilteredElementCollectorUtil> collects, ElementId levelId)
        {
            // Ref form of OfLevel with an id. One ElementLevelFilter for the given id is added to
            // each entry, and no entry is removed.
            for (int i = 0; i < collects.Count; i++)
            {
                var rli = collects[i].rlink;
                Autodesk.Revit.DB.Document doc2;
                if (rli != null)
                {
                    doc2 = rli.GetLinkDocument();
                }
                else
                {
                    doc2 = McDocument.ActiveDocument;
                }

                FilteredElementCollector col2 = new FilteredElementCollector(doc2);

                ElementLevelFilter elf = new ElementLevelFilter(levelId);

                collects[i].collector = collects[i].collector.WherePasses(elf);
            }
        }
        #endregion [ CollectLevelFilter ] 

        #region [ CollectExcludeXYZ ] 
        /// <summary>
        /// 타입 전처리기
        /// </summary>
        internal static List<FilteredElementCollectorUtil> ParameterValueProvider(this List<FilteredElementCollectorUtil> collects, BuiltInParameter bip, string mathSymbol, string value)
        {
            // Resolves the built-in parameter to its display label and filters by that name, so
            // the match depends on the label in the current Revit language.
            return ParameterValueProvider(collects, LabelUtils.GetLabelFor(bip), mathSymbol, value);
        }
        /// <summary>
        /// Runs CollectParameterNumberRule on each entry and keeps only non-null results. An entry
        /// drops out whenever its parameter cannot be found or the value cannot be read for that
        /// parameter's storage type.
        /// </summary>
        internal static List<FilteredElementCollectorUtil> ParameterValueProvider(this List<FilteredElementCollectorUtil> collects, string ParameterName, string mathSymbol, string value)
        {
            List<FilteredElementCollectorUtil> new_collectors1 = new List<FilteredElementCollectorUtil>();
            bool isValid = true;
            foreach (var collect in collects)
            {
                // isValid is overwritten on each pass and not read afterwards. Entries are
                // discarded only through the null results.
                new_collectors1.Add(CollectParameterNumberRule(collect, ParameterName, mathSymbol, value, out isValid));
            }

            return new_collectors1.Where(x => x != null).ToList();
        }

        /// <summary>
        /// Builds a parameter filter from a symbol and a text value and returns a new entry that
        /// shares the input's link. A leading "!" inverts the filter; for example "!Contains" with
        /// "Wall" keeps elements whose string parameter does not contain "Wall". The method returns
        /// null whenever the result is marked invalid.
        /// </summary>
        private static FilteredElementCollectorUtil CollectParameterNumberRule(FilteredElementCollectorUtil collect, string ParameterName, 
            string mathSymbol, string value, out bool IsValid)
        {
            // A null input produces a null result while IsValid stays true. That null is then
            // removed by ParameterValueProvider.
            FilteredElementCollectorUtil new_collect = collect == null ? null : new FilteredElementCollectorUtil(collect.collector, collect.rlink);

            Parameter _param = null;
            IsValid = true;

            // An empty collector skips all filtering, and the unfiltered new entry is returned
            // with IsValid true.
            if (collect != null && collect.collector.FirstElement() != null)
            {
                Element e0 = collect.collector.FirstOrDefault();

                if (e0 == null) { IsValid = false; collect.collector = null; return null; }

                bool isReverseVal = mathSymbol.Contains("!");
                mathSymbol = mathSymbol.Replace("!", "");

                _param = e0.LookupParameter(ParameterName);

                // If the first element does not have the parameter, its type is searched. After
                // that, every element and its type is scanned until one of them has it.
                if (_param == null && e0.GetTypeElement() != null)
                {
                    _param = e0.GetTypeElement().LookupParameter(ParameterName);
                }

                if (_param == null)
                {
                    var list = collect.collector.ToElements();

                    foreach (var el in list)
                    {
                        if (el.LookupParameter(ParameterName) != null) { _param = el.LookupParameter(ParameterName); break; }
                        else
                            if (el.GetTypeElement() != null)
                        {
                            if (el.GetTypeElement().LookupParameter(ParameterName) != null) { _param = el.GetTypeElement().LookupParameter(ParameterName); break; }
                        }
                    }
                }

                if (_param != null)
                {
                    ParameterValueProvider pvp = new ParameterValueProvider(_param.Id);
                    // The parameter's storage type decides which rule is used: string, numeric, or
                    // element id. Any other storage type makes the result invalid.
                    if (_param.StorageType == StorageType.String)
                    {
                        FilterStringRuleEvaluator rule = null;

                        // The exact tests on "=", ">" and "<" come before the Contains tests on
                        // ">=" and "<=". That way ">" does not catch ">=" and "<" does not catch
                        // "<=".
                        if (mathSymbol == "=")
                        {
                            rule = new FilterStringEquals();
                        }
                        else if (mathSymbol.Contains("Contains"))
                        {
                            rule = new FilterStringContains();
                        }
                        else if (mathSymbol.Contains("BeginsWith"))
                        {
                            rule = new FilterStringBeginsWith();
                        }
                        else if (mathSymbol.Contains("EndsWith"))
                        {
                            rule = new FilterStringEndsWith();
                        }
                        else if (mathSymbol == ">")
                        {
                            rule = new FilterStringGreater();
                        }
                        else if (mathSymbol.Contains(">="))
                        {
                            rule = new FilterStringGreaterOrEqual();
                        }
                        else if (mathSymbol == "<")
                        {
                            rule = new FilterStringLess();
                        }
                        else if (mathSymbol.Contains("<="))
                        {
                            rule = new FilterStringLessOrEqual();
                        }

                        FilterStringRule sfr = new FilterStringRule((FilterableValueProvider)pvp, rule, value, true);
                        ElementParameterFilter filter = new ElementParameterFilter(sfr, isReverseVal);

                        // In the string branch the filter is assigned to the input entry's
                        // collector, not to new_collect.
                        collect.collector = collect.collector.WherePasses(filter);
                    }
                    else if (_param.StorageType == StorageType.Double ||
                        _param.StorageType == StorageType.Integer)
                    {
                        FilterNumericRuleEvaluator rule = null;

                        if (mathSymbol == "=")
                        {
                            rule = new FilterNumericEquals();
                        }
                        else if (mathSymbol == "<")
                        {
                            rule = new FilterNumericLess();
                        }
                        else if (mathSymbol == ">")
                        {
                            rule = new FilterNumericGreater();
                        }
                        else if (mathSymbol == ">=")
                        {
                            rule = new FilterNumericGreaterOrEqual();
                        }
                        else if (mathSymbol == "<=")
                        {
                            rule = new FilterNumericLessOrEqual();
                        }

                        if (_param.StorageType == StorageType.Double)
                        {
                            double val = 0;
                            if (double.TryParse(value, out val))
                            {
                                ForgeTypeId _unitType1 = _param.GetUnitTypeId();
                                
                                // Typed numbers are divided by the unit ratio only when the
                                // project's display unit system is not metric. For example, 3000
                                // on a Millimeters parameter in such a project becomes 3000 /
                                // 304.8 ≈ 9.84 before the comparison. Metric projects compare the
                                // number unchanged.
                                if (McDocument.ActiveDocument.DisplayUnitSystem != DisplayUnit.METRIC)
                                {
                                    val /= _unitType1.ImperialDutRatio();
                                }

                                // Double values match within 0.000001 internal units, which
                                // absorbs rounding from the unit conversion.
                                FilterDoubleRule sfr = new FilterDoubleRule((FilterableValueProvider)pvp, rule, val, 0.000001);
                                ElementParameterFilter filter = new ElementParameterFilter(sfr, isReverseVal);

                                new_collect.collector = collect.collector.WherePasses(filter);
                            }
                            else
                            {
                                IsValid = false;
                            }
                        }
                        else
                        {
                            int val = 0;
                            if (int.TryParse(value, out val))
                            {
                                FilterIntegerRule sfr = new FilterIntegerRule((FilterableValueProvider)pvp, rule, val);
                                ElementParameterFilter filter = new ElementParameterFilter(sfr, isReverseVal);

                                new_collect.collector = collect.collector.WherePasses(filter);
                            }
                            else
                            {
                                IsValid = false;
                            }
                        }
                    }
                    else if (_param.StorageType == StorageType.ElementId)
                    {
                        // An element-id parameter with "=" is read as a Level id. A matching level
                        // gives an ElementLevelFilter, which the "!" prefix can invert.
                        bool isElementFilter = true;

                        if (e0 != null)
                        {
                            if (mathSymbol == "=")
                            {
                                Level level = int.TryParse(value, out int levelId) ? e0.Document.GetElement(new ElementId(levelId)) as Level : null;

                                if (level != null)
                                {
                                    ElementLevelFilter elf = new ElementLevelFilter(level.Id, isReverseVal);
                                    new_collect.collector = collect.collector.WherePasses(elf);
                                    isElementFilter = false;
                                }
                                else { IsValid = false; }
                            }
                        }

                        if (isElementFilter)
                        {
                            FilterNumericRuleEvaluator rule = null;

                            // Only "=" gives an id rule. Any other symbol leaves the entry
                            // unfiltered, and the entry is still returned as valid.
                            if (mathSymbol == "=")
                            {
                                rule = new FilterNumericEquals();
                            }

                            if (rule != null)
                            {
                                int val = 0;
                                if (int.TryParse(value, out val))
                                {
                                    FilterRule fr = new FilterElementIdRule((FilterableValueProvider)pvp, rule, new ElementId(val));
                                    new_collect.collector = collect.collector.WherePasses(new ElementParameterFilter(fr, isReverseVal));
                                }
                                else
                                {
                                    IsValid = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        IsValid = false;
                    }
                }
                else
                {
                    IsValid = false;
                }
            }

            // Every failure path ends here with null, so the caller discards this entry.
            if (!IsValid) { return null; }

            IsValid = true;

            return new_collect;
        }

        /// <summary>
        /// 타입 전처리기
        /// </summary>
        internal static bool CollectParameterNumberRule(ref FilteredElementCollectorUtil collect, string ParameterName, string mathSymbol, string value)
        {
            // Ref form that narrows the entry in place and reports success as a bool. A null entry
            // or an empty collector returns true without change.
            Parameter _param = null;

            if (collect != null && collect.collector.FirstElement() != null)
            {
                Autodesk.Revit.DB.Element e0 = collect.collector.FirstElement();

                bool isReverseVal = mathSymbol.Contains("!");
                mathSymbol = mathSymbol.Replace("!", "");

                var rli = collect.rlink;
                if (rli != null)
                {
                    var doc1 = rli.GetLinkDocument();

                    if (doc1 != null)
                    {
                        // Elements that OfClassExt_Instance accepts are searched directly for the
                        // parameter. For any other element, the parameter is resolved by its
                        // category through GetParameterBy in the matching document.
                        if (e0.OfClassExt_Instance())
                        {
                            _param = e0.LookupParameter(ParameterName);
                        }
                        else
                        {
                            var bic = CaltatraElement.BuiltCategory(e0);

                            _param = doc1.GetParameterBy(bic, ParType.InstanceOrType, ParameterName);
                        }
                    }
                }
                else
                {
                    if (e0.OfClassExt_Instance())
                    {
                        _param = e0.LookupParameter(ParameterName);
                    }
                    else
                    {
                        var bic = CaltatraElement.BuiltCategory(e0);

                        _param = McDocument.ActiveDocument.GetParameterBy(bic, ParType.InstanceOrType, ParameterName);
                    }
                }

                if (_param != null)
                {
                    ParameterValueProvider pvp = new ParameterValueProvider(_param.Id);

                    if (_param.StorageType == StorageType.Double ||
                        _param.StorageType == StorageType.Integer)
                    {
                        FilterNumericRuleEvaluator rule = null;

                        if (mathSymbol == "=")
                        {
                            rule = new FilterNumericEquals();
                        }
                        else if (mathSymbol == "<")
                        {
                            rule = new FilterNumericLess();
                        }
                        else if (mathSymbol == ">")
                        {
                            rule = new FilterNumericGreater();
                        }
                        else if (mathSymbol == ">=")
                        {
                            rule = new FilterNumericGreaterOrEqual();
                        }
                        else if (mathSymbol == "<=")
                        {
                            rule = new FilterNumericLessOrEqual();
                        }

                        if (_param.StorageType == StorageType.Double)
                        {
                            double val = 0;
                            if (double.TryParse(value, out val))
                            {
                                ForgeTypeId _unitType1 = _param.GetUnitTypeId();
                                // Here the typed number is always divided by the unit ratio,
                                // whatever the display unit system. For example, 100 on a
                                // Centimeters parameter becomes 100 / 30.48 ≈ 3.28.
                                val /= _unitType1.ImperialDutRatio();

                                FilterDoubleRule sfr = new FilterDoubleRule((FilterableValueProvider)pvp, rule, val, 0.000001);
                                ElementParameterFilter filter = new ElementParameterFilter(sfr, isReverseVal);

                                collect.collector = collect.collector.WherePasses(filter);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            int val = 0;
                            if (int.TryParse(value, out val))
                            {
                                FilterIntegerRule sfr = new FilterIntegerRule((FilterableValueProvider)pvp, rule, val);
                                ElementParameterFilter filter = new ElementParameterFilter(sfr, isReverseVal);

                                collect.collector = collect.collector.WherePasses(filter);
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    else if (_param.StorageType == StorageType.ElementId)
                    {
                        bool isElementFilter = true;

                        if (e0 != null)
                        {
                            if (mathSymbol == "=")
                            {
                                // With "=", the level is taken from the first element's own
                                // parameter value and not from the value argument. Every element
                                // is then filtered to that level.
                                Level level = e0.Document.GetElement(_param.AsElementId()) as Level;

                                if (level != null)
                                {
                                    ElementLevelFilter elf = new ElementLevelFilter(level.Id, isReverseVal);
                                    collect.collector = collect.collector.WherePasses(elf);
                                    isElementFilter = false;
                                }
                                else { return false; }
                            }
                        }

                        if (isElementFilter)
                        {
                            FilterNumericRuleEvaluator rule = null;

                            if (mathSymbol == "=")
                            {
                                rule = new FilterNumericEquals();
                            }

                            if (rule != null)
                            {
                                int val = 0;
                                if (int.TryParse(value, out val))
                                {
                                    FilterRule fr = new FilterElementIdRule((FilterableValueProvider)pvp, rule, new ElementId(val));
                                    collect.collector = collect.collector.WherePasses(new ElementParameterFilter(fr, isReverseVal));
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        #endregion [ CollectExcludeXYZ ] 

        #region [ OnlyUse ] 
        /// <summary>
        /// Returns true for schedules, sheets, spatial and electrical-system elements, project
        /// info, parts, detail and model lines, two categories given by raw id, topography, and any
        /// element without a type. The ref CollectParameterNumberRule looks parameters up directly
        /// on these elements.
        /// </summary>
        private static bool OfClassExt_Instance(this Element e)
        {
            if (e is ScheduleSheetInstance || e is ViewSchedule) { return true; }
            var kal = CaltatraElement.BuiltCategory(e);
            if (e is SpatialElement || e is ElectricalSystem || e is ProjectInfo || e is Part || e is DetailLine || e is ModelLine 
                || kal == (BuiltInCategory)(-2006060) || kal == (BuiltInCategory)(-2000077) || kal == BuiltInCategory.OST_Topography
                || e is ViewSheet || e.GetTypeId() == ElementId.InvalidElementId) { return true; }

            return false;
        }
        /// <summary>
        /// Returns how many of the given unit make one of Revit's internal units (feet, square
        /// feet, cubic feet or radians). Dividing a display value by it gives the internal value;
        /// for example, 3 m / 0.3048 ≈ 9.84 ft. Units not listed return 1, so their values pass
        /// through unchanged.
        /// </summary>
        internal static double ImperialDutRatio(this ForgeTypeId dut)
        {
            if (dut == UnitTypeId.Centimeters)
            {
                return 30.48;
            }
            else if (dut == UnitTypeId.CubicCentimeters)
            {
                return 28316.846592;
            }
            else if (dut == UnitTypeId.CubicFeet)
            {
                return 1;
            }
            else if (dut == UnitTypeId.CubicInches)
            {
                return 1728;
            }
            else if (dut == UnitTypeId.CubicMeters)
            {
                return 0.028316846592;
            }
            else if (dut == UnitTypeId.CubicMillimeters)
            {
                return 28316846.592;
            }
            else if (dut == UnitTypeId.Degrees)
            {
                return 57.2957795130823;
            }
            else if (dut == UnitTypeId.Feet)
            {
                return 1;
            }
            else if (dut == UnitTypeId.Inches)
            {
                return 12;
            }
            else if (dut == UnitTypeId.Meters)
            {
                return 0.3048;
            }
            else if (dut == UnitTypeId.Millimeters)
            {
                return 304.8;
            }
            else if (dut == UnitTypeId.Percentage)
            {
                return 100;
            }
            else if (dut == UnitTypeId.SquareCentimeters)
            {
                return 929.0304;
            }
            else if (dut == UnitTypeId.SquareFeet)
            {
                return 1;
            }
            else if (dut == UnitTypeId.SquareInches)
            {
                return 144;
            }
            else if (dut == UnitTypeId.SquareMeters)
            {
                return 0.09290304;
            }
            else if (dut == UnitTypeId.SquareMillimeters)
            {
                return 92903.04;
            }

            return 1;
        }
        /// <summary>
        /// Looks up a view by name in each entry's own document and keeps only elements owned by
        /// that view. Entries whose document has no view with that name are removed.
        /// </summary>
        internal static void CollectViewFilter(ref List<FilteredElementCollectorUtil> collects, string nameView)
        {
            for (int i = 0; i < collects.Count; i++)
            {
                var rli = collects[i].rlink;

                Autodesk.Revit.DB.Document doc2;
                if (rli != null)
                {
                    doc2 = rli.GetLinkDocument();
                }
                else
                {
                    doc2 = McDocument.ActiveDocument;
                }

                FilteredElementCollector col2 = new FilteredElementCollector(doc2);

                Element view = col2.OfClass(typeof(View)).Where(c => c.Name == nameView).FirstOrDefault();
                
                col2.Dispose();

                if (view != null)
                {
                    ElementOwnerViewFilter eovf = new ElementOwnerViewFilter(view.Id);
                    collects[i].collector = collects[i].collector.WherePasses(eovf);
                }
                else
                {
                    collects[i] = null;
                }
            }
            collects.RemoveAll(x => x == null);
        }
        /// <summary>
        /// Applies one owner-view id to every entry, and no entry is dropped.
        /// </summary>
        internal static void CollectViewFilter(ref List<FilteredElementCollectorUtil> collects, ElementId viewId)
        {
            for (int i = 0; i < collects.Count; i++)
            {
                var rli = collects[i].rlink;
                Autodesk.Revit.DB.Document doc2;
                if (rli != null)
                {
                    doc2 = rli.GetLinkDocument();
                }
                else
                {
                    doc2 = McDocument.ActiveDocument;
                }

                FilteredElementCollector col2 = new FilteredElementCollector(doc2);

                ElementOwnerViewFilter eovf = new ElementOwnerViewFilter(viewId);
                               
                collects[i].collector = collects[i].collector.WherePasses(eovf);
            }
        }

        /// <summary>
        /// 타입 전처리기
        /// </summary>
        internal static void CollectViewSheetFilter(ref List<FilteredElementCollectorUtil> collects, string nameView)
        {
            // Matches a sheet by its sheet number rather than its name, then keeps the elements
            // owned by that sheet, such as placed schedules and annotations.
            for (int i = 0; i < collects.Count; i++)
            {
                var rli = collects[i].rlink;

                Autodesk.Revit.DB.Document doc2;
                if (rli != null)
                {
                    doc2 = rli.GetLinkDocument();
                }
                else
                {
                    doc2 = McDocument.ActiveDocument;
                }

                FilteredElementCollector col2 = new FilteredElementCollector(doc2);

                Element view = col2.OfClass(typeof(ViewSheet)).Cast<ViewSheet>().Where(c => c.SheetNumber == nameView).FirstOrDefault();
                
                col2.Dispose();

                if (view != null)
                {
                    ElementOwnerViewFilter eovf = new ElementOwnerViewFilter(view.Id);
                    collects[i].collector = collects[i].collector.WherePasses(eovf);
                }
                else
                {
                    collects[i] = null;
                }
            }
            collects.RemoveAll(x => x == null);
        }

        /// <summary>
        /// 타입 전처리기
        /// </summary>
        internal static void CollectViewSheetFilter(ref List<FilteredElementCollectorUtil> collects, ElementId SheetId)
        {
            // Keeps elements owned by the given sheet id in every entry. The same id is used for
            // host and linked entries.
            for (int i = 0; i < collects.Count; i++)
            {
                var rli = collects[i].rlink;
                Autodesk.Revit.DB.Document doc2;
                if (rli != null)
                {
                    doc2 = rli.GetLinkDocument();
                }
                else
                {
                    doc2 = McDocument.ActiveDocument;
                }

                ElementOwnerViewFilter eovf = new ElementOwnerViewFilter(SheetId);
                
                collects[i].collector = collects[i].collector.WherePasses(eovf);
            }
        }

        /// <summary>
        /// 타입 전처리기
        /// </summary>
        internal static void CollectExclude(ref List<FilteredElementCollectorUtil> collects, List<ElementId> toExclude)
        {
            // Only host entries, those with a null link, get the exclusion. Linked entries are
            // left untouched.
            foreach (var coll in collects.Where(c => c.rlink == null))
            {
                coll.collector = coll.collector.Excluding(toExclude);
            }
        }

        /// <summary>
        /// Single-category form of CollectCategories. As in the list form,
        /// WhereElementIsCurveDriven changes each collector in place.
        /// </summary>
        internal static List<FilteredElementCollector> CollectCategories(this List<FilteredElementCollector> collects, BuiltInCategory category, bool isWhereElementIsCurveDriven)
        {
            List<FilteredElementCollector> col = new List<FilteredElementCollector>();
            ElementCategoryFilter elmcf = new ElementCategoryFilter(category);
            foreach (var c in collects)
            {
                if (isWhereElementIsCurveDriven) c.WhereElementIsCurveDriven();
                col.Add(c.WherePasses(elmcf));
            }

            return col;
        }
        /// <summary>
        /// A new OR filter is built for each collector from the category array. Elements of any
        /// listed category pass.
        /// </summary>
        public static List<FilteredElementCollector> CollectCategories(this List<FilteredElementCollector> collects, BuiltInCategory[] bics)
        {
            List<FilteredElementCollector> col = new List<FilteredElementCollector>();

            foreach (var c in collects)
            {
                LogicalOrFilter lof = new LogicalOrFilter(bics.Select(bic => (ElementFilter)new ElementCategoryFilter(bic)).ToList());
                col.Add(c.WherePasses(lof));
            }

            return col;
        }

        #region [ Process Filter NonSub ]
        /// <summary>
        /// NonSub
        /// SuperComponent 로드시 Revit 전체 엔진이 뻗는 알수없는 에러 발생
        /// 따라서, SuperComponent(SubComponentId) 는 무조건 수집하지 않는다.
        /// SuperComponent를 로드할 경우, Revit이 카테고리 내 특성에 따라 멈추는 현상 발생 -> 시스템이 뻗음
        /// </summary>
        internal static List<McElement> FilteredElementCollectorNoSubComponentIds(List<McElement> lst)
        {
            // Keeps the elements for which CaltatraFamilyInstance.IsSuperComponent returns false.
            return lst.Where(c => !CaltatraFamilyInstance.IsSuperComponent(c.Element)).ToList();
        }

        /// <summary>
        /// The complement of FilteredElementCollectorNoSubComponentIds: it keeps only the elements
        /// for which IsSuperComponent returns true.
        /// </summary>
        internal static List<McElement> FilteredElementCollectorOnlySubComponentIds(List<McElement> lst)
        {
            return lst.Where(c => CaltatraFamilyInstance.IsSuperComponent(c.Element)).ToList();
        }
        internal static List<McElement> FilteredElementCollectorNoSubComponentIds(IList<McElement> lst)
        {
            return lst.Where(c => !CaltatraFamilyInstance.IsSuperComponent(c.Element)).ToList();
        }
        #endregion [ Process Filter NonSub ]


        #region [ Process Filters ]
        /// <summary>
        /// - NonSub
        /// - PrimaryDesignOption
        /// - WorksetVisibility
        /// </summary>
        internal static List<McElement> FilteredElementsFinal(List<McElement> lstelems, bool isFilterNoSub, bool isPrimaryDesignOption)
        {
            // The steps run in order: sub-component removal, primary design option, then
            // schedule-instance cleanup, and finally the workset check on the return.
            List<McElement> lst = new List<McElement>();

            if (isFilterNoSub)
            {
                lstelems = FilteredElementCollectorNoSubComponentIds(lstelems);
            }
            if (isPrimaryDesignOption)
            {
                List<McElement> lstelems_new = new List<McElement>();
                foreach (var e in lstelems)
                {
                    if (e.Element.DesignOption != null)
                    {
                        if (e.Element.DesignOption.IsPrimary)
                        {
                            lstelems_new.Add(e);
                        }
                    }
                    else
                    {
                        lstelems_new.Add(e);
                    }
                }

                lstelems = lstelems_new;
            }
            if (lstelems.Count > 0)
            {
                // Whether schedule cleanup runs depends only on the first element. If that element
                // is a ScheduleSheetInstance, the whole list is cut down to schedule instances
                // that are not titleblock revision schedules.
                if (lstelems.FirstOrDefault().Element is ScheduleSheetInstance)
                {
                    lstelems = lstelems.Where(x => x.Element is ScheduleSheetInstance).Where(x => !((ScheduleSheetInstance)x.Element).IsTitleblockRevisionSchedule).ToList();
                }
            }

            lst.AddRange(lstelems);

            // 워크셋 비지블리티 체크
            return lst.Where(x => x.IsWorkSetOpen()).ToList();
        }

        private static bool OfClassExt_BoundingBox(Element e)
        {
            var kal = CaltatraElement.BuiltCategory(e);
            if (e == null) { return false; }
            else if (kal == BuiltInCategory.OST_DetailComponents || kal == BuiltInCategory.OST_Parking
                || kal == BuiltInCategory.OST_PipingSystem || e is Autodesk.Revit.DB.Electrical.ElectricalSystem
                || kal == BuiltInCategory.OST_DuctSystem || kal == BuiltInCategory.OST_ProjectInformation
                || e is Level || e is View || e is ViewSheet || e is ScheduleSheetInstance)
            {
                return false;
            }

            return true;
        }
        #endregion [ Process Filters ]
        #endregion [ OnlyUse ] 
    }
}
