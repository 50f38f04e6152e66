/*
 * Lists export targets, value comparison operators, geometry kinds, and a solid's validity status.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Quavevia.Revit.DB;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;

namespace Quavevia.Revit.DB
{
    public enum McExportType
    {
        Excel,
        KeySchedule,
        Json,
        Text,
    }
    public enum MathOperation
    {
        Equal,
        NotEqual,
        Contains,
        NotContains,
        BeginsWith,
        EndsWith,
        /// <summary>
        /// Operators from Greater onward compare ordering, while those before test equality or
        /// text.
        /// </summary>
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
    }
    public enum McHubType
    {
        Curve,
        Point,
        Face,
        Solid,
        Other
    }
    /// <summary>
    /// NonSolid, Ok and InvalidSolid take implicit values 0, 1 and 2.
    /// </summary>
    public enum HubStatus
    {
        NonSolid,
        Ok,
        InvalidSolid
    }
}
