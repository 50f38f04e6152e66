/*
 * Pairs one McElement with the list of curves gathered for it, so exported geometry stays grouped
 * by the element it came from.
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public class McExportElement
    {
        public McElement Element { get; }

        public System.Collections.Generic.List<Curve> Curves{ get; set; }

        public McExportElement(McElement mcelem,System.Collections.Generic.List<Curve> curves)
        {
            this.Element = mcelem;
            this.Curves = curves;
        }
    }
}
