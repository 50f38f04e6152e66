/*
 * Lists three ClashType values, numbered 0 to 2 in declared order.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace Quavevia.NawisWorks.DB
{
    public enum ClashType
    {
        Group = 0,
        Content = 1,
        ChildRow = 2
    }
}
