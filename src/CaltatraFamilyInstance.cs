/*
 * Family instance helpers: a nested instance (one with a super component).
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB;

public static class CaltatraFamilyInstance
{
    public static bool IsSuperComponent(this Element element) => element is FamilyInstance fi && fi.SuperComponent != null;
}
