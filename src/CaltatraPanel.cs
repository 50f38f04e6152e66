/*
 * Reads structural panel dimensions from built-in parameters as doubles in Revit's internal units.
 * Thickness comes from the panel's type, while width and height come from the panel itself.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Quavevia.Revit.DB
{
    public static class CaltatraPanel
    {
        public static double Thickness(this Panel panel)
        {
            return panel.PanelType.get_Parameter(BuiltInParameter.STRUCTURAL_MAT_PANEL_THICKNESS).AsDouble();
        }

        public static double Width(this Panel panel)
        {
            return panel.get_Parameter(BuiltInParameter.STRUCTURAL_MAT_PANEL_WIDTH).AsDouble();
        }

        public static double Height(this Panel panel)
        {
            return panel.get_Parameter(BuiltInParameter.STRUCTURAL_MAT_PANEL_HEIGHT).AsDouble();
        }
    }
}
