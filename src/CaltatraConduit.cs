/*
 * Lists the conduit sizes for a conduit or conduit type: those of the type's size standard in
 * the document's conduit size settings.
 */
using Autodesk.Revit.DB.Electrical;
using QuaveviaProc;
using NLog;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;

namespace Quavevia.Revit.DB
{
    public static class CaltatraConduit
    {
        /// <summary>
        /// Forwards only the ConduitType, so all conduits of one type get the same list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ConduitSize> GetSizes(Conduit conduit)
        {
return GetSizes(conduit.ConduitType);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ConduitSize> GetSizes(ConduitType type)
        {
return ConduitSizeSettings.GetConduitSizeSettings(type.Document).Where(x => x.Key == type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_CONDUIT_STANDARD_TYPE_PARAM).AsValueString()).SelectMany(x => x.Value).ToList();
        }
    }
}
