/*
 * Breadcrumbs for long operations: Set records the last step reached, Get returns it, and SetLogger
 * writes an error line through the assembly's NLog logger.
 */
namespace Quavevia.Revit.DB;

public static class NLogU
{
    static string step = "";

    public static void Set(string code) => step = code;
    public static string Get() => step;
    public static void SetLogger(string message) => LogN.logger.Error(message);
}
