/*
 * Applies and removes view filter overrides. AddFilter colors both the surface and the cut
 * foreground of elements passing a parameter filter, using a solid fill pattern taken from the
 * active document. RemoveFilter detaches every filter element found by name, optionally inside its
 * own transaction. Failures in either method are swallowed, so callers get no signal when an
 * override or a removal does not take effect.
 */
using Autodesk.Revit.DB;
using Quavevia.Revit.DB;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public static class CaltatraView
    {

        /// <summary>
        /// Add Filter to View.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="pf"></param>
        /// <param name="color"></param>
        public static void AddFilter(this View view, ParameterFilterElement pf, System.Drawing.Color color)
        {
            // The fill pattern comes from McDocument.ActiveDocument rather than view.Document.
            var fpe = CaltatraParameterFilterElement.GetFillPatternSolidElement(McDocument.ActiveDocument);
            try
            {
                OverrideGraphicSettings ogs = new OverrideGraphicSettings();
                // Only the red, green and blue channels are copied; the alpha of the
                // System.Drawing color is dropped.
                Color c = new Color(color.R, color.G, color.B);
                ogs.SetSurfaceForegroundPatternColor(c);
                ogs.SetSurfaceForegroundPatternId(fpe.Id);
                ogs.SetCutForegroundPatternColor(c);
                ogs.SetCutForegroundPatternId(fpe.Id);
                // SetFilterOverrides runs inside the try, so any exception it raises leaves the
                // view without these overrides and is not reported.
                view.SetFilterOverrides(pf.Id, ogs);

            }
            catch { }
        }
        /// <summary>
        /// Remove Filter from View.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="FilterName"></param>
        /// <param name="IsUseTransaction"></param>
        public static void RemoveFilter(this View view, string FilterName, bool IsUseTransaction)
        {
            var pf = CaltatraParameterFilterElement.GetParameterFilterElements(view.Document, FilterName);
            // When this is false, the caller must already have an open transaction on
            // view.Document, because Revit only allows model changes inside one.
            if (IsUseTransaction)
            {
                using (Transaction t = new Transaction(view.Document, "RemoveFilter"))
                {
                    t.Start();
                    foreach (var item in pf)
                    {
                        try
                        {
                            // Each removal is attempted on its own, so one failing removal does
                            // not stop the others.
                            view.RemoveFilter(item.Id);
                        }
                        catch { }
                    }
                    t.Commit();
                }
            }
            else
            {
                foreach (var item in pf)
                {
                    try
                    {
                        view.RemoveFilter(item.Id);
                    }
                    catch { }

                }
            }
        }
    }
}
