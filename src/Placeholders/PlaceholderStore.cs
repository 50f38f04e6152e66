/*
 * Keeps private static text fields, an internal isHidden flag and a cleared flag, and hands out
 * the logger held by LoggerHolder. The apply, report and clear methods accept their values as
 * object and return nothing, while the two text getters return null.
 */
using NLog;
using Logging;

namespace Placeholders
{
    internal class PlaceholderStore
    {
        private static bool isCleared = false;

        private static object headerText = "";

        private static object separatorText = "";

        private static object footerText = "";

        private static object titleText = "";

        private static object suffixText = "";

        private static object prefixText = "";

        private static object prefixDetail = "";

        private static object connectionText = "";

        /// <summary>
        /// Internal, so any code in the assembly can write it; it starts false.
        /// </summary>
        internal static bool isHidden = false;

        internal static void ReportInfo(object value)
        {
        }

        internal static void ReportWarning(object value)
        {
        }

        /// <summary>
        /// Casts the shared object with as, so the result is null if LoggerHolder.CurrentLogger
        /// ever holds something other than an NLog Logger.
        /// </summary>
        internal static Logger GetLogger()
        {
            return LoggerHolder.CurrentLogger as Logger;
        }

        private static void ConfigureLogger()
        {
        }

        internal static void ApplyHeader(object value)
        {
        }

        internal static void ApplyFooter(object value)
        {
        }

        internal static void ApplyTitle(object value)
        {
        }

        internal static void ApplyLabel(object first, object second)
        {
        }

        internal static void ApplyPrefix(object first, object second)
        {
        }

        internal static void ApplySuffix(object value)
        {
        }

        internal static void ClearValues()
        {
        }

        internal static void ApplySeparator(object value)
        {
        }

        internal static void ApplyDefault(object first, object second)
        {
        }

        internal static void ApplyOverride(object first, object second)
        {
        }

        internal static void ApplyNote(object value)
        {
        }

        internal static void ClearNotes()
        {
        }

        internal static string GetDefaultText()
        {
            // default(string) is null, so callers get null here, never an empty string.
            return default(string);
        }

        internal static string GetTitleText()
        {
            return default(string);
        }
    }

}
