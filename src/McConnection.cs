/*
 * Loads the active Revit document into shared static state that other code reads. Open fills
 * McDocument with the document, UI application, UI document, link instances and a wrapping
 * McDocument. It then fills the unit rounding in CaltatraConverter, the Revit and Windows decimal
 * separators in McConstant, and a default plan view. It finishes by clearing the Mc_Collector link
 * caches and setting a flag on LoadApplication. Construct the connection first, because the
 * constructor sets ActiveDocument and VersionNumber. Call Close to clear the same caches.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revitools;
using System;
using System.Globalization;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public class McConnection
    {
        #region OPEN/CLOSE
        public void Open(Document docX)
        {
            // A null argument keeps the ActiveDocument that is already set, for example by the
            // constructor, so the steps below use that document.
            if (docX != null) McDocument.ActiveDocument = docX;

            // Active Document
            Document doc = McDocument.ActiveDocument;

            // UI Application
            McDocument.ActiveUIApplication = new UIApplication(doc.Application);

            // language
            McConstant.RevitLanguage = McDocument.ActiveUIApplication.ActiveUIDocument.Document.Application.Language;
            McLanguage.ActiveLanguage = McDocument.ActiveUIApplication.ActiveUIDocument.Document.Application.Language;

            // ActiveDocument=UIDoc.Document
            McDocument.ActiveUIDocument = McDocument.ActiveUIApplication.ActiveUIDocument;

            // RevitLinks
            McDocument.RevitLinks = McDocument.RevitLinkInstances.Get(doc);

            // MC Document
            if (docX != null)
                McDocument.ActiveMcDocument = new McDocument(docX);
            else McDocument.ActiveMcDocument = new McDocument(McDocument.ActiveDocument);

            // REvit Units

            CaltatraConverter.vrnd_Area = CaltatraConverter.FromParameterType(doc, ParameterTypeX.Area);
            CaltatraConverter.vrnd_Length = CaltatraConverter.FromParameterType(doc, ParameterTypeX.Length);
            CaltatraConverter.vrnd_Volume = CaltatraConverter.FromParameterType(doc, ParameterTypeX.Volume);
            CaltatraConverter.vrnd_Angle = CaltatraConverter.FromParameterType(doc, ParameterTypeX.Angle);

            // Symbol Decimal Units
            if (doc.GetUnits().DecimalSymbol == DecimalSymbol.Comma)
            {
                McConstant.Rvt_Separator = ',';
            }
            else McConstant.Rvt_Separator = '.';

            // system
            McConstant.Win_Separator = McConstant.Win_Separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];

            // Default Plan
            McDocument.ViewPlanDefault = null;
            // ViewPlanDefault is reset to null above, so it stays null when the document has no
            // plan views or when the first view is not a ViewPlan.
            var ViewPlans = McDocument.Views.GetViewsPlan(doc);
            if (ViewPlans.Count() > 0)
            {
                try
                {
                    McDocument.ViewPlanDefault = ViewPlans.First() as ViewPlan;
                }
                catch { }
            }

            // dispose
            Mc_Collector._LinkInstancesProject.Clear();
            // Both link caches are emptied so that no entries gathered for a previously opened
            // document carry over into this one.
            Mc_Collector._LinkInstancesDocumentProject.Clear();

            // for determine openning database
            LoadApplication._DialogBoxShowing = true;
        }
        public void Open()
        {
            Document doc = null;
            // When no UI application is stored yet, null is passed on, and Open keeps the current
            // ActiveDocument.
            if (McDocument.ActiveUIApplication != null) doc = McDocument.ActiveUIApplication.ActiveUIDocument.Document;

            Open(doc);
        }
        public void Close()
        {
            // dispose
            Mc_Collector._LinkInstancesProject.Clear();
            Mc_Collector._LinkInstancesDocumentProject.Clear();
        }
        #endregion
        #region STATIC METHODS
        #endregion

        #region CONSTRUCTOR
        public McConnection(Document doc)
        {
            McDocument.ActiveDocument = doc;
            // This keeps the characters at index 2 and 3, so a four-digit version string keeps its
            // last two digits. A string shorter than four characters makes Substring throw.
            McDocument.VersionNumber = doc.Application.VersionNumber.Substring(2, 2);
        }
        #endregion
    }
}
