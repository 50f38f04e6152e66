/*
 * Extension methods that turn the element ids Revit reports for a stair or railing into elements
 * from the same document. Each Stairs helper walks the id collection in order and builds a fresh
 * list, casting to the expected type where one is given.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

namespace Quavevia.Revit.DB
{
    public static class CaltatraStair
    {
        internal static Element GetHost(this Railing railing)
        {
            var hostId = railing.HostId;
            // -1 is Revit's invalid element id, so an unhosted railing yields null without a
            // lookup.
            if (hostId.IntegerValue == -1)
            {
                return null;
            }
            var hostDocument = railing.Document;
            return hostDocument.GetElement(hostId);
        }
        public static List<StairsLanding> GetLandings(this Stairs stairs)
        {
            var doc = stairs.Document;
            var ret = new List<StairsLanding>();
            foreach (var item in stairs.GetStairsLandings())
            {
                // The direct cast throws if an id resolves to an element of another type; a null
                // lookup result passes the cast and is added as null.
                ret.Add((StairsLanding)doc.GetElement(item));
            }
            return ret;
        }
        public static List<Railing> GetRailings(this Stairs stairs)
        {
            var doc = stairs.Document;
            var ret = new List<Railing>();
            foreach (var item in stairs.GetAssociatedRailings())
            {
                ret.Add((Railing)doc.GetElement(item));
            }
            return ret;
        }

        public static List<Element> GetSupports(this Stairs stairs)
        {
            var doc = stairs.Document;
            var ret = new List<Element>();
            foreach (var item in stairs.GetStairsSupports())
            {
                // Supports are returned as Element with no cast, so any element type is accepted.
                ret.Add(doc.GetElement(item));
            }
            return ret;
        }
        public static List<StairsRun> GetRuns(this Stairs stairs)
        {
            var doc = stairs.Document;
            var ret = new List<StairsRun>();
            foreach (var item in stairs.GetStairsRuns())
            {
                ret.Add((StairsRun)doc.GetElement(item));
            }
            return ret;
        }
    }
}
