/*
 * Finds the element that a Part was made from, following nested parts down to a source element
 * that is not a Part. Source elements in the same document come from their host id, and sources in
 * a linked model are resolved through the link instance.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public static class CaltatraPart
    {
        /// <summary>
        /// Takes the first source that is not a Part; otherwise it recurses into the first Part
        /// source. Returns null when the part has no source ids.
        /// </summary>
        public static McElement PartHost(this Part part)
        {
            List<McElement> els = part.GetSourceElementIds().Select(x => 
            {
                if (x.HostElementId != ElementId.InvalidElementId)
                    return part.Document.GetElement(x.HostElementId).ToMc();
                else
                {
                    RevitLinkInstance lnkinst = part.Document.GetElement(x.LinkInstanceId) as RevitLinkInstance;
                    return McElement.Create(lnkinst.GetLinkDocument().GetElement(x.LinkedElementId), lnkinst);
                };
            }
            ).ToList();

            IEnumerable<McElement> elsEnum = els.Where(x => !(x.Element is Part));
            if (elsEnum.Count() > 0)
                return elsEnum.First();

            elsEnum = els.Where(x => x.Element is Part);
            if (elsEnum.Count() > 0)
                return ((Part)elsEnum.First().Element).PartHost();

            return null;
        }
    }
}
