/*
 * Extension helpers for element types: checking that an element has a type, fetching and naming
 * that type, and activating a family symbol. The McElement overload forwards to the Element one,
 * and GetTypeElement uses the same invalid-id test as IsValidType.
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
	public static class CaltatraElementType
	{
		#region Get

		/// <summary>
		/// Return true if type id is valid.
		/// </summary>
		/// <param name="mcel"></param>
		/// <returns></returns>
		public static bool IsValidType(this McElement mcel)
		{
			return mcel.Element.IsValidType();
		}

		/// <summary>
		/// Return true if type id is valid.
		/// </summary>
		/// <param name="el"></param>
		/// <returns></returns>
		public static bool IsValidType(this Element el)
		{
			// Valid only means the id is not the invalid sentinel; it is not checked to resolve to
			// an element.
			return el.GetTypeId() != ElementId.InvalidElementId;
		}

        public static void ActivateAndRegenerate(this FamilySymbol fs, bool IsUseTransaction)
        {
            // A symbol that is already active is left alone, so no transaction or regeneration
            // happens for it.
            if (!fs.IsActive)
            {
                // Without a transaction here, the caller must already have one open, because
                // activation changes the document.
                if (!IsUseTransaction)
                {
                    fs.Activate();
                    McDocument.ActiveDocument.Regenerate();
                }
                else
                {
                    using (Transaction t = new Transaction(McDocument.ActiveDocument, "Regenerate Document"))
                    {
                        t.Start();
                        fs.Activate();
                        // Regenerating after activation brings the document up to date before the
                        // symbol is used.
                        McDocument.ActiveDocument.Regenerate();
                        t.Commit();
                    }
                }
            }
        }


        /// <summary>
        /// Returns FamilySymbol for FamilyInstance.
        /// Returns null for elementtypes.
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static ElementType GetTypeElement(this Element elem)
        {
            if (elem.GetTypeId() != ElementId.InvalidElementId)
            {
                // The as cast yields null if the fetched element is not an ElementType.
                return elem.Document.GetElement(elem.GetTypeId()) as ElementType;
            }
            return null;
        }

        /// <summary>
        /// Get type name of element.
        /// </summary>
        /// <param name="elem">element.</param>
        /// <returns></returns>
        public static string GetTypeName(this Element elem)
        {
            if (elem == null)
            {
                // A null element yields the literal text null rather than an exception.
                return "null";
            }

            if (elem is ElementType)
            {
                // A type reads its name from its own symbol name parameter.
                Parameter para = elem.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                if (para != null)
                {
                    return para.AsString();
                }
            }
            else if (elem is FamilyInstance)
            {
                return ((FamilyInstance)elem).Symbol.Name;
            }
            else
            {
                Parameter para = elem.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_NAME);
                if (para != null)
                {
                    // AsValueString gives the displayed form of the type name parameter.
                    return para.AsValueString();
                }
            }
            // Empty text when the parameter needed for the name is missing.
            return "";
        }

		#endregion
	}
}
