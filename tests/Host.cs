using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB.Tests;

// Builds models through the host API and connects them as the add-in's start does.
static class Host
{
    public static Document NewDocument()
    {
        var doc = new Application().NewProjectDocument(UnitSystem.Metric);
        new McConnection(doc).Open(doc);
        return doc;
    }

    public static T Run<T>(Document doc, Func<T> change)
    {
        using var t = new Transaction(doc, "test");
        t.Start();
        var result = change();
        t.Commit();
        return result;
    }

    public static void Run(Document doc, Action change) => Run(doc, () => { change(); return 0; });
}
