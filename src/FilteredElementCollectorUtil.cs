/*
 * Holds a FilteredElementCollector alongside a RevitLinkInstance, so the two travel together as
 * one value. Both are set by the constructor and can be replaced through the properties. Either
 * may be null, and nothing here filters or reads elements.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Quavevia.Revit.DB
{
    public class FilteredElementCollectorUtil
    {
        private RevitLinkInstance _rlink=null;
        private FilteredElementCollector _collector=null;

        public RevitLinkInstance rlink { get=>_rlink; 
            set => _rlink = value; }
        public FilteredElementCollector collector { 
            get=>_collector;
            set => _collector = value;
        }

        public FilteredElementCollectorUtil(
            FilteredElementCollector collector,RevitLinkInstance rlink)
        {
            _rlink = rlink;
            _collector = collector;
        }
      

    }
}
