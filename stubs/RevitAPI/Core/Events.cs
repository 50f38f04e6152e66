// Stand-in for the Revit 2022 host API: document event arguments. Written for this project; not the host's code.
using System;

namespace Autodesk.Revit.DB.Events;

public partial class RevitAPIEventArgs : EventArgs { }

public partial class DocumentOpenedEventArgs : RevitAPIEventArgs
{
    internal DocumentOpenedEventArgs(Document doc) { Document = doc; }
    public Document Document { get; }
}

public partial class DocumentClosingEventArgs : RevitAPIEventArgs
{
    internal DocumentClosingEventArgs(Document doc) { Document = doc; }
    public Document Document { get; }
    public bool Cancellable => false;
}
