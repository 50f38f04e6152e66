/*
 * Collects the elements joined to a given element through structural connections. Each dependent
 * element in the two connection categories that resolves to a connection handler adds all of its
 * connected elements to one list, with no deduplication.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Quavevia.Revit.DB
{
    public static class CaltatraStructural
    {
        public static List<Element> GetStructuralConnections(this Element fi)
        {
            var filter = new ElementMulticategoryFilter(new List<BuiltInCategory> { BuiltInCategory.OST_StructConnections_Hidden, BuiltInCategory.OST_StructConnections });
            var lst_kr = new List<Element>();
            foreach (var item in fi.GetDependentElements(filter))
            {
                if(CaltatraElement.ToElement(item, fi.Document) is StructuralConnectionHandler sch)
                {
                    lst_kr.AddRange(sch.GetConnectedElementIds().ToElements(fi.Document));
                }
            }
            return lst_kr;
        }

    }
}
