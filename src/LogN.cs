/*
 * Holds one internal NLog logger for the assembly, created on first use.
 */
namespace Quavevia.Revit.DB
{
    class LogN
    {
        public LogN()
        {

        }
        internal static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
