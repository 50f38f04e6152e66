/*
 * Names discipline categories and the file kinds read or written.
 */
using Autodesk.Revit.DB.Mechanical;
using Quavevia.Revit.DB;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;

namespace Quavevia.Revit.DB
{
    public enum McDiscipline
    {
        /// <summary>
        /// Values are explicit and listed out of order, so Annotate is 7 and Architecture_Structure
        /// is 1; convert by value, never by declared position.
        /// </summary>
        Architecture = 0,
        Structure = 2,
        Piping = 3,
        Duct = 4,
        Electrical = 5,
        MassingSite = 6,
        Other = 8,
        Annotate = 7,
        Architecture_Structure = 1,
        Analyze = 9,
        Undefined = -1,
    }
    public enum McFileExt
    {
        Excel,
        Html,
        Revit,
        Text,
        Json,
    }
}
