/*
 * Gives horizontal and vertical alignment choices, each with None for no alignment.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Quavevia.Revit.DB
{
    public enum HorizontalAlignment
    {
        Left,
        Right,
        Center,
        None
    }
    public enum VerticalAlignment
    {
        Top,
        Bottom,
        Center,
        None
    }
}
