/*
 * Wraps one Revit LanguageType with read-only values computed once in the constructor: its enum
 * name, plus the code, culture and culture name that McLanguage returns for that type.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System;
using System.Globalization;

namespace Quavevia.Revit.DB
{
    public class McLanguageItem
    {
        public LanguageType Type { get; }
        public string TypeName { get; }
        public string Code { get; }
        public CultureInfo CultureInfo { get; }
        public string CultureName { get; }
        public McLanguageItem(Autodesk.Revit.ApplicationServices.LanguageType type)
        {
            Type = type;
            Code = McLanguage.LanguageCode(type);
            TypeName = type.ToString();
            CultureInfo = McLanguage.RevitCultureInfo(type);
            CultureName = McLanguage.RevitCultureName(type);
        }
    }
}
