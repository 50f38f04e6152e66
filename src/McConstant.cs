/*
 * Session constants set when a document is connected: the host's UI language and the decimal
 * separators of the project units and of the system.
 */
using Autodesk.Revit.ApplicationServices;

namespace Quavevia.Revit.DB;

public static class McConstant
{
    public static LanguageType RevitLanguage = LanguageType.English_USA;
    public static char Rvt_Separator = '.';
    public static char Win_Separator = '.';
}
