/*
 * Enumerates four angle choices whose integers don't follow angle order.
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public enum AnglePlus
    {
        Ang90 = 0,
        Ang180 = 1,
        Ang270 = 2,
        /// <summary>
        /// Ang0 is 3, not 0, so integer casts must use these exact values.
        /// </summary>
        Ang0 = 3
    }
}
