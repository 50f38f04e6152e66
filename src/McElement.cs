/*
 * Wraps a Revit element together with the link instance it was reached through. The wrapper caches
 * the element's built-in category, owning document, whether it is a FamilyInstance, and an Id
 * string built by CaltatraConverter.ToIdLink from the element and the link. Create and
 * CreateReference are factory shortcuts. CreateReference turns a picked Reference into a wrapper
 * around either a host element or an element inside a linked document.
 */
using Autodesk.Revit.DB;


namespace Quavevia.Revit.DB
{
    public class McElement
    {
        #region POPERTIES
        public Element Element { get; }
        public RevitLinkInstance LinkElement { get; }
        public string Id { get; }
        public bool IsFamilyInstance { get; }
        public Document Document { get; }
        public BuiltInCategory BuiltInCategory { get; }
        #endregion
        #region STATIC METHODS

        /// <summary>
        /// Internal shorthand for a host element with no link instance.
        /// </summary>
        static internal McElement Create(Element elem)
        {
            return Create(elem, null);
        }
        static public McElement Create(Element elem, RevitLinkInstance rlink)
        {
            return new McElement(elem, rlink);
        }
        /// <summary>
        /// Returns null when the reference has no valid ElementId. The result can also wrap a null
        /// element if the id is not found.
        /// </summary>
        static public McElement CreateReference(Reference pickedRef)
        {
            Document doc = McDocument.ActiveDocument;

            if (pickedRef.ElementId != ElementId.InvalidElementId)
            {
                // For a pick inside a link, ElementId names the RevitLinkInstance in the active
                // document and LinkedElementId names the element inside that link's document. The
                // element is therefore looked up in the document returned by GetLinkDocument.
                if (pickedRef.LinkedElementId != ElementId.InvalidElementId)
                {
                    var rlink = (RevitLinkInstance)CaltatraElement.ToElement(pickedRef.ElementId);
                    return Create(rlink.GetLinkDocument().GetElement(pickedRef.LinkedElementId), rlink);
                }
                else
                    return Create(McDocument.ActiveDocument.GetElement(pickedRef.ElementId), null);

            }
            return null;
        }

        #endregion
        #region CONSTRUCTOR
        public McElement(Element elem, RevitLinkInstance rlink)
        {
            // collector element
            Element = elem;

            // revitlink

            LinkElement = rlink;

            // A null element yields an empty wrapper with category INVALID, Id "", no document and
            // IsFamilyInstance false. The link instance is still kept.
            if (elem != null)
            {
                BuiltInCategory = CaltatraElement.BuiltCategory(elem);
                Id = CaltatraConverter.ToIdLink(elem, rlink);
                Document = elem.Document;
                IsFamilyInstance = elem is FamilyInstance;
            }
            else
            {
                BuiltInCategory = BuiltInCategory.INVALID;
                Id = "";
                Document = null;
                IsFamilyInstance = false;
                return;
            }

        }
        // single
        public McElement(Element elem)
        {

            // collector element
            Element = elem;

            // revitlink

            LinkElement = null;

            if (elem != null)
            {
                BuiltInCategory = CaltatraElement.BuiltCategory(elem);
                Id = CaltatraConverter.ToIdLink(elem, null);
                Document = elem.Document;
                IsFamilyInstance = elem is FamilyInstance;
            }
            else
            {
                BuiltInCategory = BuiltInCategory.INVALID;
                Id = "";
                Document = null;
                IsFamilyInstance = false;
                return;
            }

        }

        /// <summary>
        /// The id is resolved in the link's document when a link is given, otherwise in the active
        /// document. An invalid id leaves Id and IsFamilyInstance at their defaults.
        /// </summary>
        public McElement(ElementId id, RevitLinkInstance rlink)
        {
            if (id != ElementId.InvalidElementId)
            {
                var doc = McDocument.ActiveDocument;
                if (rlink != null) doc = rlink.GetLinkDocument();

                Document = doc;
                Element = doc.GetElement(id);
                BuiltInCategory = CaltatraElement.BuiltCategory(Element);
                LinkElement = rlink;
                Id = CaltatraConverter.ToIdLink(Element, LinkElement);
                IsFamilyInstance = Element is FamilyInstance;


            }
            else
            {
                Document = null;
                Element = null;
                LinkElement = null;
                BuiltInCategory = BuiltInCategory.INVALID;
            }

        }

        #endregion
    }
}
