/*
 * Returns the conduit sizes listed in the active document's conduit size settings under the
 * standard named by the type's standard parameter; the element overload resolves the element's
 * type first.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace Quavevia.Revit.DB
{
	public static class CaltatraConduit
	{
		public static List<ConduitSize> GetSizes(Autodesk.Revit.DB.Electrical.Conduit conduit)
		{
			return GetSizes((ConduitType)CaltatraElementType.GetTypeElement(conduit));
		}

		public static List<ConduitSize> GetSizes(Autodesk.Revit.DB.Electrical.ConduitType type)
		{
			var szType = type.get_Parameter(BuiltInParameter.RBS_CONDUIT_STANDARD_TYPE_PARAM).AsValueString();
			var cs = ConduitSizeSettings.GetConduitSizeSettings(McDocument.ActiveDocument);
			var lstCsz = new List<ConduitSize>();
			foreach (var item in cs)
			{
				// Keys are matched to the parameter's display string, so if no key matches, the
				// result is an empty list.
				if (item.Key == szType)
				{
					foreach (var csz in item.Value)
					{
						lstCsz.Add(csz);
					}
				}
			}
			return lstCsz;
		}
	}
}
