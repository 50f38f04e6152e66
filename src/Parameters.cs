/*
 * Defines quarter-turn angle steps and a three-level low, middle or high setting.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Quavevia.Revit.DB;
using Quavevia.UI;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Quavevia.Proc.OpenFileDlg;
using Quavevia.Revit.Excel;
using Quavevia.UI.ProgressForm;
using Autodesk.Revit.DB.Structure;
using Quavevia.Revit.Elmebex;
using Quavevia.Proc;
using Quavevia.Revit.Proc;

namespace Quavevia.Revit.DB
{
    public enum AnglePlus
    {
        Ang90,
        Ang180,
        Ang270,
        /// <summary>
        /// Ang0 is declared last, so its implicit value is 3, not 0; casting an integer such as 0
        /// gives Ang90, so code must not assume the value tracks the angle.
        /// </summary>
        Ang0
    }
    public enum CalculateType
    {
        Low,
        Middle,
        High
    }
}
