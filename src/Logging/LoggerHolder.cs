/*
 * Creates one NLog logger for this class and shares it, typed as object.
 */
using NLog;

namespace Logging
{
    internal class LoggerHolder
    {
        internal static object CurrentLogger = LogManager.GetCurrentClassLogger();
    }
}
