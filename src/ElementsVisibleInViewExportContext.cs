/*
 * Export context that records which elements the exporter meets when it walks a view, per document
 * (the view's own and each link's), so that ElementVisible tells whether an element shows in it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB;

public class ElementsVisibleInViewExportContext : IExportContext
{
    /// <summary>
    /// Pairs the document with the integer id, because the same id can appear in the host and in
    /// each link.
    /// </summary>
    readonly HashSet<(Document, int)> visible = new HashSet<(Document, int)>();
    /// <summary>
    /// The top of the stack is the document whose elements are being visited. The constructor
    /// pushes the view's own document, and link nodes push and pop theirs.
    /// </summary>
    readonly Stack<Document> documents = new Stack<Document>();

    public ElementsVisibleInViewExportContext(Document document)
    {
        documents.Push(document);
    }

    /// <summary>
    /// Meaningful only after an exporter has walked the view with this context.
    /// </summary>
    public bool ElementVisible(Document document, ElementId elementId) => visible.Contains((document, elementId.IntegerValue));

    public bool Start() => true;
    public void Finish() { }
    public bool IsCanceled() => false;
    public RenderNodeAction OnViewBegin(ViewNode node) => RenderNodeAction.Proceed;
    public void OnViewEnd(ElementId elementId) { }

    public RenderNodeAction OnElementBegin(ElementId elementId)
    {
        // Records that the element was reached. Skip keeps the exporter from walking its geometry,
        // which the visibility test does not need.
        visible.Add((documents.Peek(), elementId.IntegerValue));
        return RenderNodeAction.Skip;
    }

    public void OnElementEnd(ElementId elementId) { }
    public RenderNodeAction OnInstanceBegin(InstanceNode node) => RenderNodeAction.Proceed;
    public void OnInstanceEnd(InstanceNode node) { }

    public RenderNodeAction OnLinkBegin(LinkNode node)
    {
        documents.Push(node.GetDocument());
        return RenderNodeAction.Proceed;
    }

    public void OnLinkEnd(LinkNode node) => documents.Pop();
    /// <summary>
    /// Faces are never walked, because only element entry matters here.
    /// </summary>
    public RenderNodeAction OnFaceBegin(FaceNode node) => RenderNodeAction.Skip;
    public void OnFaceEnd(FaceNode node) { }
    public void OnRPC(RPCNode node) { }
    public void OnLight(LightNode node) { }
    public void OnMaterial(MaterialNode node) { }
    public void OnPolymesh(PolymeshTopology node) { }
}
