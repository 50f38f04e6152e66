using System;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revitools;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class StartTests
{
    // J1: the host starts the add-in and opens a document; the add-in connects it, registers its updater,
    // and the updater stamps an element added in a committed transaction.
    [Fact]
    public void OpenedDocumentIsConnectedAndNewElementsAreStamped()
    {
        var app = new Application();
        var ui = new UIControlledApplication(app);
        var addin = new LoadApplication();
        Assert.Equal(Result.Succeeded, addin.OnStartup(ui));
        var doc = app.NewProjectDocument(UnitSystem.Metric);
        app.OnDocumentOpened(doc);

        Assert.Same(doc, McDocument.ActiveDocument);
        Assert.Empty(McDocument.RevitLinks);
        Assert.True(UpdaterRegistry.IsUpdaterRegistered(new UpdaterId(ui.ActiveAddInId, new Guid("7869E759-97F2-4EE7-A119-BB5E71050034"))));

        Wall wall;
        using (var t = new Transaction(doc, "wall"))
        {
            t.Start();
            var level = Level.Create(doc, 0);
            wall = Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), level.Id, false);
            t.Commit();
        }
        Assert.Equal(wall.Id.IntegerValue.ToString(), wall.get_Parameter(McString.GetGuid("Id", ParameterType.Text)).AsString());
        Assert.Equal(wall.UniqueId, wall.get_Parameter(McString.GetGuid("UniqueId", ParameterType.Text)).AsString());
        Assert.Equal(Result.Succeeded, addin.OnShutdown(ui));
    }

    // J2: a resource value holds one text per language, split by '¦'; the host's language picks one, and a
    // language with no entry gets the first.
    [Fact]
    public void TextFollowsTheHostLanguage()
    {
        var app = new Application { Language = LanguageType.German };
        McDocument.ActiveUIControlledApplication = new UIControlledApplication(app);
        Assert.Equal("Wand", McLanguage.Get("Wall¦Стена¦Wall¦Wand"));
        app.Language = LanguageType.Japanese;
        Assert.Equal("Wall", McLanguage.Get("Wall¦Стена¦Wall¦Wand"));
        Assert.Equal("Activation", McLanguage.Get(ResLApp.Activation));
        Assert.Equal("Пространства", Resources.McFilters.Analytical_Spaces);
        Assert.Equal(McLanguage.Get(ResLApp.Дата_изменения), McLanguage.GetResl("App.Дата_изменения"));
        Assert.Equal(McLanguage.Get(ResLShared.Дата), McLanguage.GetResl("App.Дата"));
        var icons = typeof(Resources.McFilters).GetProperties(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Where(p => p.PropertyType == typeof(System.Drawing.Icon)).ToList();
        Assert.Equal(25, icons.Count);
        Assert.All(icons, p => Assert.Equal(16, ((System.Drawing.Icon)p.GetValue(null)).Width));
    }
}
