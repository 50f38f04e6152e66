/*
 * Family instance helpers: nested instances (with a super component) and sub-components.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB;

public static class CaltatraFamilyInstance
{
    /// <summary>
    /// True only for a family instance nested in another one, meaning SuperComponent is set. Any
    /// other element gives false.
    /// </summary>
    public static bool IsSuperComponent(this Element element) => element is FamilyInstance fi && fi.SuperComponent != null;
    /// <summary>
    /// Each sub-component id is looked up in the instance's own document.
    /// </summary>
    public static List<Element> GetSubComponents(this FamilyInstance instance) => instance.GetSubComponentIds().Select(x => instance.Document.GetElement(x)).ToList();
    public static bool IsSubComponents(this FamilyInstance instance) => instance.GetSubComponentIds().Count > 0;
}
