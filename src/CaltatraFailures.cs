/*
 * Lets a transaction commit without prompting the user by deleting each pending warning and
 * resolving each error before the commit goes on.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public static class CaltatraFailures
    {
        public class WarningFailurer
          : IFailuresPreprocessor
        {
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                List<FailureMessageAccessor> failures = new List<FailureMessageAccessor>();

                failuresAccessor.GetFailureMessages();

                IList<FailureMessageAccessor> fma = failuresAccessor.GetFailureMessages();

                // With no messages there is nothing to delete or resolve, so processing simply
                // continues.
                if (fma.Count == 0)
                    return FailureProcessingResult.Continue;


                foreach (FailureMessageAccessor f in fma)
                {
                    FailureSeverity fseverity = f.GetSeverity();
                    // Messages of any other severity are left as they are.
                    if (fseverity == FailureSeverity.Warning)
                        failuresAccessor.DeleteWarning(f);
                    else if (fseverity == FailureSeverity.Error)
                        failuresAccessor.ResolveFailure(f);
                }

                // The commit goes ahead even when errors were resolved in the loop above.
                return FailureProcessingResult.ProceedWithCommit;

            }

        }
    }
}
