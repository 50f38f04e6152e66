// Stand-in for the Revit 2022 host API: ControlledApplication (the application as an add-in sees it at start-up),
// the add-in id the application runs, ElementSet, the exceptions the UI raises and the command attribute
// TransactionAttribute. Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class ControlledApplication
    {
        internal ControlledApplication(Application application) { Application = application; }
        internal Application Application { get; }
        public LanguageType Language => Application.Language;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add => Application.DocumentOpened += value; remove => Application.DocumentOpened -= value; }
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing { add => Application.DocumentClosing += value; remove => Application.DocumentClosing -= value; }
    }

    public partial class Application
    {
        // The add-in the stand-in's host runs: one per application session.
        internal AddInId ActiveAddInId { get; } = new AddInId(Guid.NewGuid());
    }
}

namespace Autodesk.Revit.DB
{
    public partial class ElementSet : IEnumerable<Element>
    {
        readonly List<Element> items = new List<Element>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Insert(Element e) { if (items.Contains(e)) return false; items.Add(e); return true; }
        public bool Contains(Element e) => items.Contains(e);
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.Exceptions
{
    public partial class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message) : base(message) { }
    }

    public partial class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1, ReadOnly = 2 }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}
