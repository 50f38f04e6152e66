/*
 * Removes from a parameter list every entry whose GUID is a system parameter GUID or belongs to a
 * property returned by CaltatraHub.GetProperties.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public static class McParameterUtils
    {
        //Исключить системные праметры
        public static List<McParameter> ExcludeSystemParameters(List<McParameter> lst_pars)
        {
            List<System.Guid> lst_guid = UpdateProperties.GetGuidSystemParameters();
            lst_guid.AddRange(CaltatraHub.GetProperties().Select(x => x._Guid));
            // Only GUIDs are compared, so entries are kept or dropped whatever their names; the
            // input list is not changed.
            return lst_pars.Where(x => lst_guid.Contains(x._Guid) == false).ToList();
        }
    }
}
