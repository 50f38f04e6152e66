// Stand-in for Excel interop (Microsoft.Office.Interop.Excel): Application, Workbooks, Workbook. Written for this project; not the host's code.
// Plain stand-in: no Excel process runs; a workbook is a ClosedXML workbook in memory, loaded from and saved to real files.
// Files are always written as .xlsx (Open XML), whatever FileFormat says (xlWorkbookNormal too); binary .xls files can't be read.
using System;
using System.IO;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel;

public partial class Application
{
    internal int Books;
    bool quit, alerts = true;
    readonly Workbooks books;
    public Application() => books = new Workbooks(this);
    public bool DisplayAlerts { get => alerts; set { Live(); alerts = value; } }
    public Workbooks Workbooks { get { Live(); return books; } }
    // Quit drops what was not saved (no prompt with DisplayAlerts off) and ends the application: as with a COM server that is gone, its members then throw.
    public void Quit() => quit = true;
    void Live() { if (quit) throw new System.Runtime.InteropServices.COMException("The Excel application has quit."); }
}

public partial class Workbooks
{
    readonly Application app;
    internal Workbooks(Application app) => this.app = app;

    // A new workbook has one sheet, "Sheet1", and a name ("Book1", ...) but no file until it is saved.
    public Workbook Add(object Template)
    {
        var x = new XLWorkbook();
        x.Worksheets.Add("Sheet1");
        return new Workbook(x, null, "Book" + ++app.Books, false);
    }

    public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
        object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null, object Editable = null,
        object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
    {
        var path = Path.GetFullPath(Filename);
        var bytes = new MemoryStream();
        using (var f = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) f.CopyTo(bytes);
        bytes.Position = 0;
        var x = new XLWorkbook(bytes);
        return new Workbook(x, path, Path.GetFileName(path), ReadOnly is true || !Writable(path));
    }

    // As in Excel, a file that can't be opened for writing (held by another program, read-only) opens read-only.
    static bool Writable(string path)
    {
        try { File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose(); return true; }
        catch (IOException) { return false; }
        catch (UnauthorizedAccessException) { return false; }
    }
}

public partial class Workbook
{
    internal readonly XLWorkbook X;
    string path;
    readonly string name;
    internal Workbook(XLWorkbook x, string path, string name, bool readOnly) => (X, this.path, this.name, ReadOnly) = (x, path, name, readOnly);

    public Sheets Worksheets => new(this);
    public bool ReadOnly { get; }
    public string FullName => path ?? name;
    public void Save() => Write(path ?? Path.GetFullPath(name));

    public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup,
        XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        => Write(Path.GetFullPath((string)Filename));

    // Excel would ask for a file name to save a workbook that never had one; here such a workbook is dropped.
    public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
    {
        if (SaveChanges is not true || ReadOnly) return;
        if (Filename is string f) Write(Path.GetFullPath(f));
        else if (path != null) Write(path);
    }

    // ClosedXML keeps the stream it last saved to and reads it back on the next save, so that stream stays open.
    // A workbook opened read-only can't be saved over its own file.
    void Write(string file)
    {
        if (ReadOnly && file == path) throw new IOException("'" + file + "' is read-only.");
        var s = new MemoryStream();
        X.SaveAs(s);
        File.WriteAllBytes(file, s.ToArray());
        path = file;
    }
}
