// Stand-in for the Revit 2022 host API: the application (version, language, user, tolerances,
// shared-parameter file name, open documents and their events). Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices;

public partial class Application
{
    readonly List<Document> documents = new List<Document>();

    public Application() { Create = new Creation.Application(this); }

    public string VersionNumber => "2022";
    public string VersionName => "Autodesk Revit 2022";
    public string VersionBuild => "22.0.0.0";
    public LanguageType Language { get; set; } = LanguageType.English_USA;
    public string Username { get; set; } = Environment.UserName;
    public double ShortCurveTolerance => 0.00256026;
    public double VertexTolerance => 0.0005233832795;
    public double AngleTolerance => Math.PI / 1800;
    public string SharedParametersFilename { get; set; } = "";
    public Creation.Application Create { get; }
    public DocumentSet Documents => new DocumentSet(documents);

    public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
    public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

    public Document NewProjectDocument(UnitSystem unitSystem)
    {
        var doc = new Document(this, "Project" + (documents.Count + 1));
        if (unitSystem == UnitSystem.Imperial) { doc.DisplayUnitSystem = DisplayUnit.IMPERIAL; doc.Units = new Units(UnitSystem.Imperial); }
        documents.Add(doc);
        return doc;
    }
    public Document NewProjectDocument(string templateFileName) => NewProjectDocument(UnitSystem.Metric);

    // The host raises this when a document has been opened; the stand-in's host (the example, tests) calls it.
    public void OnDocumentOpened(Document doc) => DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(doc));
    internal void CloseDocument(Document doc)
    {
        DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(doc));
        documents.Remove(doc);
    }
}

public enum LanguageType
{
    Unknown = -1, English_USA = 0, German, Spanish, French, Italian, Dutch, Chinese_Simplified, Chinese_Traditional,
    Japanese, Korean, Russian, Czech, Polish, Hungarian, Brazilian_Portuguese, English_GB,
}

public partial class DocumentSet : IEnumerable<Document>
{
    readonly List<Document> docs;
    internal DocumentSet(IEnumerable<Document> d) { docs = new List<Document>(d); }
    public int Size => docs.Count;
    public bool IsEmpty => docs.Count == 0;
    public IEnumerator<Document> GetEnumerator() => docs.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
