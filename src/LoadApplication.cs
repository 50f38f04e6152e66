/*
 * The add-in's start: the host calls OnStartup once. It records the UI application, the language and
 * the UI theme, and follows the host's documents: an opened document is connected (McConnection) and
 * gets the updater that keeps the system parameters, a closing one is disconnected.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Quavevia.Revit.DB;

namespace Revitools;

public class LoadApplication : IExternalApplication
{
    public static bool _DialogBoxShowing;
    public static UITheme _UITHEME = UITheme.Light;
    McConnection connection;

    public Result OnStartup(UIControlledApplication application)
    {
        McDocument.ActiveUIControlledApplication = application;
        McLanguage.inInitializer(application);
        _UITHEME = UIThemeManager.CurrentTheme;
        application.ControlledApplication.DocumentOpened += DocumentOpened;
        application.ControlledApplication.DocumentClosing += DocumentClosing;
        return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication application)
    {
        application.ControlledApplication.DocumentOpened -= DocumentOpened;
        application.ControlledApplication.DocumentClosing -= DocumentClosing;
        return Result.Succeeded;
    }

    void DocumentOpened(object sender, DocumentOpenedEventArgs e)
    {
        connection = new McConnection(e.Document);
        connection.Open(e.Document);
        UpdateProperties.InitUpdater(e.Document, McDocument.ActiveUIApplication);
    }

    void DocumentClosing(object sender, DocumentClosingEventArgs e) => connection?.Close();
}
