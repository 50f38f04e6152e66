/*
 * Flags whether geometry is shown or hidden.
 */
namespace Quavevia.Revit.DB
{
    public enum GeometryVisibility
    {
        Visible,
        Invisible
    }
}
