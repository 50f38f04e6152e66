/*
 * Classifies a loop by side, with Internal implicitly 0 and External 1.
 */
using Quavevia.Revit.DB;

namespace Quavevia.Revit.DB
{
    public enum LoopType
    {
        /// <summary>
        /// 내부 루프
        /// </summary>
        Internal,
        /// <summary>
        /// 외부 루프
        /// </summary>
        External
    }
}
