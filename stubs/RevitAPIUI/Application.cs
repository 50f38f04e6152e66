// Stand-in for the Revit 2022 host API: the UI applications (UIApplication, and UIControlledApplication that an
// add-in gets at start-up), external applications and commands, and the UI theme. Written for this project; not
// the host's code. The stand-in's host creates `new UIControlledApplication(application)` for an Application and
// hands it to IExternalApplication.OnStartup; a command gets `new ExternalCommandData(uiApplication)`.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI;

public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

public partial interface IExternalApplication
{
    Result OnStartup(UIControlledApplication application);
    Result OnShutdown(UIControlledApplication application);
}

public partial interface IExternalCommand
{
    Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
}

public partial class ExternalCommandData
{
    public ExternalCommandData(UIApplication application) { Application = application; }
    public UIApplication Application { get; set; }
    public View View => Application.ActiveUIDocument?.ActiveView;
}

public partial class UIApplication
{
    public UIApplication(Application application) { Application = application; }
    public Application Application { get; }
    // The active document is the last one opened (or created) that is not loaded as a link.
    public UIDocument ActiveUIDocument => Application.Documents.LastOrDefault(d => !d.IsLinked) is Document d ? new UIDocument(d) : null;
    public AddInId ActiveAddInId => Application.ActiveAddInId;
    public void CreateRibbonTab(string tabName) => Ribbon.CreateTab(tabName);
    public RibbonPanel CreateRibbonPanel(string panelName) => Ribbon.CreatePanel(Ribbon.AddInsTab, panelName);
    public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => Ribbon.CreatePanel(tabName, panelName);
    public List<RibbonPanel> GetRibbonPanels() => Ribbon.Panels(Ribbon.AddInsTab);
    public List<RibbonPanel> GetRibbonPanels(string tabName) => Ribbon.Panels(tabName);
}

public partial class UIControlledApplication
{
    public UIControlledApplication(Application application) { ControlledApplication = new ControlledApplication(application); }
    public ControlledApplication ControlledApplication { get; }
    public AddInId ActiveAddInId => ControlledApplication.Application.ActiveAddInId;
    public void CreateRibbonTab(string tabName) => Ribbon.CreateTab(tabName);
    public RibbonPanel CreateRibbonPanel(string panelName) => Ribbon.CreatePanel(Ribbon.AddInsTab, panelName);
    public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => Ribbon.CreatePanel(tabName, panelName);
    public List<RibbonPanel> GetRibbonPanels() => Ribbon.Panels(Ribbon.AddInsTab);
    public List<RibbonPanel> GetRibbonPanels(string tabName) => Ribbon.Panels(tabName);
    // Raised before a dialog shows (the stand-in's task dialogs); a handler may answer it with OverrideResult.
    public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing { add => TaskDialog.Showing += value; remove => TaskDialog.Showing -= value; }
}

public enum UITheme { Light = 0, Dark = 1 }

public static partial class UIThemeManager
{
    public static UITheme CurrentTheme { get; set; } = UITheme.Light;
}
