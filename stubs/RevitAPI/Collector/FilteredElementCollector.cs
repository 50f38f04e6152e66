// Stand-in for the Revit 2022 host API: FilteredElementCollector, a query over the document's elements (or the
// elements a view reports it shows) that applies its filters to each. Written for this project; not the host's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public partial class FilteredElementCollector : IEnumerable<Element>, IDisposable
{
    readonly Document doc;
    readonly List<Func<Element, bool>> tests = new List<Func<Element, bool>>();
    readonly View view;

    public FilteredElementCollector(Document document) { doc = document ?? throw new ArgumentNullException(nameof(document)); }
    public FilteredElementCollector(Document document, ElementId viewId) : this(document)
    {
        view = document.GetElement(viewId) as View ?? throw new ArgumentException("viewId is not a view of the document.");
    }
    public FilteredElementCollector(Document document, ICollection<ElementId> elementIds) : this(document)
    {
        if (elementIds == null || elementIds.Count == 0) throw new ArgumentException("The input element id set is empty.");
        var ids = new HashSet<ElementId>(elementIds);
        tests.Add(e => ids.Contains(e.Id));
    }

    FilteredElementCollector Add(Func<Element, bool> test) { tests.Add(test); return this; }
    public FilteredElementCollector WherePasses(ElementFilter filter) => Add((filter ?? throw new ArgumentNullException(nameof(filter))).PassesFilter);
    public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
    public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
    public FilteredElementCollector OwnedByView(ElementId viewId) => WherePasses(new ElementOwnerViewFilter(viewId));
    public FilteredElementCollector WhereElementIsNotElementType() => Add(e => e is not ElementType);
    public FilteredElementCollector WhereElementIsElementType() => Add(e => e is ElementType);
    public FilteredElementCollector WhereElementIsCurveDriven() => Add(e => e.Location is LocationCurve);
    public FilteredElementCollector Excluding(ICollection<ElementId> idsToExclude)
    {
        if (idsToExclude == null || idsToExclude.Count == 0) throw new ArgumentException("The input element id set is empty.");
        var ids = new HashSet<ElementId>(idsToExclude);
        return Add(e => !ids.Contains(e.Id));
    }

    // The host refuses to extract elements from a collector that has no filter at all.
    IEnumerable<Element> Elements()
    {
        if (tests.Count == 0 && view == null) throw new InvalidOperationException("The collector does not have a filter applied. Extraction or iteration of elements is not permitted without a filter.");
        return (view?.ElementsInView() ?? doc.AllElements).Where(e => tests.All(t => t(e))).OrderBy(e => e.Id.IntegerValue);
    }
    public IList<Element> ToElements() => Elements().ToList();
    public ICollection<ElementId> ToElementIds() => Elements().Select(e => e.Id).ToList();
    public Element FirstElement() => Elements().FirstOrDefault();
    public IEnumerator<Element> GetEnumerator() => Elements().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    /// <summary>
    /// Dispose does nothing in this stub, whereas the host's collector releases the native object
    /// behind it.
    /// </summary>
    public void Dispose() { }
}
