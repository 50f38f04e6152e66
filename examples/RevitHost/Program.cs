// The host's part, as the Revit stand-in plays it: create the application, start the add-in, open a
// project document with a level and a few elements, raise the document events, print what the add-in
// set up, then shut the add-in down.
using System;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Quavevia.Revit.DB;
using Revitools;

var app = new Application();
var uiapp = new UIControlledApplication(app);
var addin = new LoadApplication();
Console.WriteLine("OnStartup: " + addin.OnStartup(uiapp));

var doc = app.NewProjectDocument(UnitSystem.Metric);
using (var t = new Transaction(doc, "Model"))
{
    t.Start();
    var level = Level.Create(doc, 0);
    Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(20, 0, 0)), level.Id, false);
    Wall.Create(doc, Line.CreateBound(new XYZ(20, 0, 0), new XYZ(20, 10, 0)), level.Id, false);
    t.Commit();
}
app.OnDocumentOpened(doc);

Console.WriteLine("Active document: " + McDocument.ActiveDocument.Title);
Console.WriteLine("Links: " + McDocument.RevitLinks.Count());
Console.WriteLine("Walls: " + McDocument.GetElementsBy(doc, BuiltInCategory.OST_Walls).Count());
Console.WriteLine("Updater registered: " + UpdaterRegistry.IsUpdaterRegistered(new UpdaterId(uiapp.ActiveAddInId, new Guid("7869E759-97F2-4EE7-A119-BB5E71050034"))));
Console.WriteLine("Language: " + McConstant.RevitLanguage);

doc.Close(false);
Console.WriteLine("OnShutdown: " + addin.OnShutdown(uiapp));
