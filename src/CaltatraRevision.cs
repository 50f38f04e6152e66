/*
 * Finds the revision clouds assigned to a revision by scanning every RevisionCloud in the
 * revision's document and comparing the element id in its revision parameter with the revision's
 * id.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public static class CaltatraRevision
    {
        public static List<RevisionCloud> Clouds(this Revision revision)
        {
            var revid = revision.Id;
            return new FilteredElementCollector(revision.Document)
                .OfClass(typeof(RevisionCloud))
                .Cast<RevisionCloud>()
                .Where(x => x.get_Parameter(BuiltInParameter.REVISION_CLOUD_REVISION).AsElementId().IntegerValue == revid.IntegerValue)
                .ToList();
        }
    }
}
