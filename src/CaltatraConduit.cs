/*
 * Lists the conduit sizes for a conduit or conduit type by passing the routing preference
 * manager's PreferredJunctionType through ById and GetValidSizes(0).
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
return type.RoutingPreferenceManager.PreferredJunctionType.ById().GetValidSizes(0).ToList();
        }
    }
}
