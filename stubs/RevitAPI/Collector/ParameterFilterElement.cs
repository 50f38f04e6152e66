// Stand-in for the Revit 2022 host API: ParameterFilterElement, a named filter (categories and an element filter)
// stored in the document. Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public partial class ParameterFilterElement : Element
{
    List<ElementId> categories = new List<ElementId>();
    ElementFilter filter;

    public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories, ElementFilter elementFilter)
    {
        if (document.AllElements.OfType<ParameterFilterElement>().Any(f => f.Name == name)) throw new ArgumentException("The name '" + name + "' is already used by another filter.");
        var f = document.AddElement(new ParameterFilterElement { categories = categories.ToList(), filter = elementFilter });
        f.Name = name;
        return f;
    }
    public ICollection<ElementId> GetCategories() => categories.ToList();
    public ElementFilter GetElementFilter() => filter;
}
