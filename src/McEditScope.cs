/*
 * Replaces the boundary of a sketch-based element with a new closed loop, working inside an
 * EditScope started on the element and a transaction. The transaction's failure handling uses
 * FailuresPreprocessor and forces modal handling. The first existing profile is deleted, the new
 * curves are added, and then the transaction and the scope are committed in that order.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Quavevia.Revit.DB
{
    public static class McEditScope
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EditSketch(this Element sketchelement, CurveLoop newcloop)
        {
var sketch_elementid = sketchelement.Id;
var sketch_editsession = sketch_elementid.GetTransactableDocument();

using (var transaction = new Transaction(sketch_editsession, "McEditScope_Edit"))
{
    using (var editscope = new EditScope(sketch_editsession))
    {
    editscope.Start(sketch_elementid);
    TransactionStatus status = transaction.Start();
    var fo = transaction.GetFailureHandlingOptions();
    fo.SetFailuresPreprocessor(new FailuresPreprocessor());
    fo.SetClearAfterRollback(true);
    fo.SetForcedModalHandling(true);
    transaction.SetFailureHandlingOptions(fo);

    sketchelement.FindParameter("Area").Set(0);
    var sketch = sketchelement.GetFirstSketch();
    // Only the first profile is replaced; any other profiles of the sketch stay in place.
    var currentcloop = sketch.GetAllProfiles().FirstOrDefault();

    currentcloop.delete();


    // Curves are added in the loop's own order.
    foreach (var cu in newcloop)
        sketch.AddToCurves(cu);


    var r = transaction.Commit();
    // If committing the scope throws, the scope is cancelled and a rollback is attempted.
    try
    {
        editscope.Commit(new FailuresPreprocessor());
    }
    catch (Exception ex)
    {
        editscope.Cancel();
        if (transaction.GetStatus() == TransactionStatus.Started)
            transaction.RollBack();
    }
    }
}
        }


        /// <summary>
        /// Returns Continue for every failure and deletes no warnings, so Revit deals with each
        /// failure by its default handling.
        /// </summary>
        public class FailuresPreprocessor : IFailuresPreprocessor
        {   
            [MethodImpl(MethodImplOptions.NoInlining)]
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
return FailureProcessingResult.Continue;
            }
        }
    }
}
