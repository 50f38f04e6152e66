/*
 * Logs exceptions that the caller swallows.
 */
using System;

namespace Quavevia.Revit.DB;

public static class McDebug
{
    public static void Log(Exception e) => LogN.logger.Error(e);
}
