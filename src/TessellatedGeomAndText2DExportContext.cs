/*
 * Acts as a 2D export context that keeps only the line geometry of a chosen set of elements and
 * groups it per element. The constructor hands the caller the very list the context fills, so
 * results are read after the export has run. For each 2D element node, OnElementBegin2D resolves
 * an id, going through the link instance when the node comes from a linked model, and stores it in
 * m_currentElem. Later curve, polyline and segment callbacks check that id against the chosen ids.
 * Segments longer than the application's short-curve tolerance become bound lines added to that
 * element's entry, which is created on first use; text, lights, materials and meshes are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    internal class TessellatedGeomAndText2DExportContext : IExportContext2D, IExportContext
    {
        /// <summary>
        /// Result list, shared by reference with the caller through the constructor's out
        /// parameter, so it must not be replaced after construction.
        /// </summary>
        private IList<McExportElement> m_curves = new List<McExportElement>();

        private List<McElement> _lst_mc = new List<McElement>();
        /// <summary>
        /// Ids of the chosen elements, used for the membership check in every geometry callback.
        /// </summary>
        private List<string> _lst_mc_str = new List<string>();
        /// <summary>
        /// Id of the element whose 2D geometry is being walked; set in OnElementBegin2D and cleared
        /// to null in OnElementEnd2D, so callbacks outside an element fail the membership check.
        /// </summary>
        private string m_currentElem = "";
        // The exported view's document, which holds the link instances of linked elements.
        private Document m_doc;

        public TessellatedGeomAndText2DExportContext(Document doc, List<McElement> lst_mc, out IList<McExportElement> curves)
        {
            this.m_doc = doc;
            this._lst_mc = lst_mc;
            this._lst_mc_str = lst_mc.Select(x => x.Id).ToList();
            // The caller gets this same list instance, so it sees every entry added during the
            // export.
            curves = m_curves;
        }

        public bool Start()
        {
            return true;
        }

        public void Finish()
        {

        }

        public bool IsCanceled()
        {
            return false;
        }

        public RenderNodeAction OnViewBegin(ViewNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnViewEnd(ElementId elementId)
        {
        }

        public RenderNodeAction OnInstanceBegin(InstanceNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnInstanceEnd(InstanceNode node)
        {
        }

        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnLinkEnd(LinkNode node)
        {
        }

        public RenderNodeAction OnElementBegin(ElementId elementId)
        {

            // Skip, because geometry is taken only through the 2D element callbacks.
            return RenderNodeAction.Skip;
        }

        public void OnElementEnd(ElementId elementId)
        {
        }

        public RenderNodeAction OnElementBegin2D(ElementNode node)
        {
            // An invalid link instance id means the element lives in the host document; otherwise
            // it is read from the linked document, so its id is built the way linked elements are
            // identified in the chosen list.
            if (node.LinkInstanceId == ElementId.InvalidElementId)
            {
                m_currentElem = CaltatraElement.ToMc(node.Document.GetElement(node.ElementId)).Id;
            }
            
            else
            {
                RevitLinkInstance rli = m_doc.GetElement(node.LinkInstanceId) as RevitLinkInstance;
                var ee = rli.GetLinkDocument().GetElement(node.ElementId);
                m_currentElem = McElement.Create(ee, rli).Id;
            }

            // Skipping an element that was not chosen also prunes all of its curves and segments.
            if (_lst_mc_str.Contains(m_currentElem))
            {
                return RenderNodeAction.Proceed;
            }
            return RenderNodeAction.Skip;
        }

        public void OnElementEnd2D(ElementNode node)
        {
            m_currentElem = null;
        }

        public RenderNodeAction OnFaceBegin(FaceNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnFaceEnd(FaceNode node)
        {
        }

        public RenderNodeAction OnCurve(CurveNode node)
        {
            // Proceeding lets the exporter break the curve into OnLineSegment calls.
            if (_lst_mc_str.Contains(m_currentElem))
                return RenderNodeAction.Proceed;
            return RenderNodeAction.Skip;

        }

        public RenderNodeAction OnPolyline(PolylineNode node)
        {
            if (_lst_mc_str.Contains(m_currentElem))
                return RenderNodeAction.Proceed;
            return RenderNodeAction.Skip;
        }

        public RenderNodeAction OnFaceEdge2D(FaceEdgeNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node)
        {
            return RenderNodeAction.Proceed;
        }
        #region NoAction
        public void OnText(TextNode node)
        {
        }

        public void OnLight(LightNode node)
        {
        }

        public void OnRPC(RPCNode node)
        {
        }

        public void OnMaterial(MaterialNode node)
        {
        }

        public void OnPolymesh(PolymeshTopology node)
        {
        }
        #endregion
        #region CurveSegments
        public void OnLineSegment(LineSegment segment)
        {
            if (_lst_mc_str.Contains(m_currentElem))
            {

                XYZ first = segment.StartPoint;
                XYZ second = segment.EndPoint;
                // Segments not longer than the short-curve tolerance are dropped, since
                // Line.CreateBound rejects curves that short.
                if (first.DistanceTo(second) > McDocument.ActiveDocument.Application.ShortCurveTolerance)
                {
                    // Entries are found by a linear search on the id, so each element gets at most
                    // one entry and later segments are appended to it.
                    if (m_curves.Select(x => x.Element.Id).Contains(m_currentElem))
                    {
                        m_curves.Where(x => x.Element.Id == m_currentElem).First().Curves.Add(Line.CreateBound(first, second));
                    }
                    else
                    {
                        // The first kept segment of an element creates its entry with a one-line
                        // curve list.
                        m_curves.Add(new McExportElement(_lst_mc.First(x => x.Id == m_currentElem), new System.Collections.Generic.List<Curve>() { Line.CreateBound(first, second) }));
                    }

                }
            }
        }

        public void OnPolylineSegments(PolylineSegments segments)
        {
            if (_lst_mc_str.Contains(m_currentElem))
            {
                IList<XYZ> vertices = segments.GetVertices();
                // Each pair of neighbouring vertices is kept as a line, so arcs and splines come out as chords.
                for (int i = 0; i + 1 < vertices.Count; i++)
                {
                    XYZ first = vertices[i];
                    XYZ second = vertices[i + 1];
                    if (first.DistanceTo(second) > McDocument.ActiveDocument.Application.ShortCurveTolerance)
                    {
                        if (m_curves.Select(x => x.Element.Id).Contains(m_currentElem))
                        {
                            m_curves.Where(x => x.Element.Id == m_currentElem).First().Curves.Add(Line.CreateBound(first, second));
                        }
                        else
                        {
                            m_curves.Add(new McExportElement(_lst_mc.First(x => x.Id == m_currentElem), new System.Collections.Generic.List<Curve>() { Line.CreateBound(first, second) }));
                        }

                    }
                }
            }
        }
        #endregion
    }
}
