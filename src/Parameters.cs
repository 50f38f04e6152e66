/*
 * Defines a three-level low, middle or high setting (the quarter-turn angle steps are in AnglePlus.cs).
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Quavevia.Revit.DB;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;

namespace Quavevia.Revit.DB
{
    public enum CalculateType
    {
        Low,
        Middle,
        High
    }
}
