// Stand-in for the Revit 2022 host API: UIDocument and the selection. Written for this project; not the host's code.
// Plain stand-in: there is no user to pick, so PickObject(s) end as a user pressing Esc would (OperationCanceledException);
// showing elements and refreshing the view change nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public partial class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public global::Autodesk.Revit.UI.Selection.Selection Selection => new global::Autodesk.Revit.UI.Selection.Selection(Document);
        public View ActiveView
        {
            get => Document.ActiveView;
            // A null view throws ArgumentException here, where Revit throws ArgumentNullException.
            set => Document.ActiveView = value?.Document == Document ? value : throw new ArgumentException("The view does not belong to this document.");
        }
        public void ShowElements(ElementId elementId) => ShowElements(new[] { elementId });
        public void ShowElements(ICollection<ElementId> elementIds)
        {
            if (elementIds.Any(id => Document.GetElement(id) == null)) throw new ArgumentException("An element to show does not exist in the document.");
        }
        public void RefreshActiveView() { }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing = 0, Element = 1, PointOnElement = 2, Edge = 3, Face = 4, LinkedElement = 5, Subelement = 6 }

    public partial interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public partial class Selection
    {
        static readonly ConditionalWeakTable<Document, List<ElementId>> selected = new ConditionalWeakTable<Document, List<ElementId>>();
        readonly Document doc;
        internal Selection(Document document) { doc = document; }
        List<ElementId> Ids => selected.GetOrCreateValue(doc);

        public ICollection<ElementId> GetElementIds() { Ids.RemoveAll(id => doc.GetElement(id) == null); return Ids.ToList(); }
        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            Ids.Clear();
            Ids.AddRange(elementIds.Where(id => doc.GetElement(id) != null).Distinct());
        }

        public Reference PickObject(ObjectType objectType) => throw Cancelled();
        public Reference PickObject(ObjectType objectType, string statusPrompt) => throw Cancelled();
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter) => throw Cancelled();
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => throw Cancelled();
        public IList<Reference> PickObjects(ObjectType objectType) => throw Cancelled();
        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt) => throw Cancelled();
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter) => throw Cancelled();
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => throw Cancelled();
        static Exception Cancelled() => new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
    }
}
