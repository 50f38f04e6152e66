/*
 * Extension methods on the Revit Document, and on RevitLinkInstance, Curve, CurveLoop and Solid,
 * mostly forward to the McDocument, Mc_Collector and McFilteredElementCollector helpers. A few do
 * their own work: deleting parameter filters, finding a bound parameter definition, splitting
 * schedules into key and non-key, finding a linked element by unique id, reading a discipline
 * code, and building a composite document id. The class keeps no state of its own. Callers pass
 * everything in, including whether a method should open its own transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Color = System.Windows.Media.Color;

namespace Quavevia.Revit.DB;

public static class CaltatraDocument
{
	/// <summary>
	/// Deletes every filter the lookup returns for FilterName. IsUseTransaction chooses between
	/// opening and committing its own transaction and running inside one the caller has already
	/// started, since Revit rejects document changes made outside a transaction.
	/// </summary>
	public static void DeleteParameterFilter(this Document doc, string FilterName, bool IsUseTransaction)
	{
		List<ParameterFilterElement> parameterFilterElements = CaltatraParameterFilterElement.GetParameterFilterElements(doc, FilterName);
		if (IsUseTransaction)
		{
			using Transaction transaction = new Transaction(doc, "Delete ViewFilter");
			transaction.Start();
			foreach (Element item in parameterFilterElements)
			{
				// Each deletion is guarded separately and its failure is swallowed. A filter that
				// cannot be deleted therefore neither stops the remaining deletions nor prevents
				// the commit.
				try
				{
					doc.Delete(item.Id);
				}
				catch
				{
				}
			}
			// The commit runs even when some deletions failed. The using declaration disposes the
			// transaction when the block ends.
			transaction.Commit();
		}
		else
		{
			// This is the same loop with no transaction of its own, so the caller must already
			// have one running on doc.
			foreach (Element item in parameterFilterElements)
			{
				try
				{
					doc.Delete(item.Id);
				}
				catch
				{
				}
			}
		}
	}

	public static string GetDisciplineId(this Document doc)
	{
		return McDocument.GetDisciplineId(doc);
	}

	/// <summary>
	/// Only the Braravik standard yields a real discipline colour. Every other standard gets black,
	/// and FromRgb gives it full opacity.
	/// </summary>
	public static Color GetDisciplineColor(this Document doc, ProjectStandard standard)
	{
		if (!(standard == ProjectStandard.Braravik))
		{
			return Color.FromRgb(0, 0, 0);
		}
		return McDocument.Standard.Braravik.GetDisciplineColor(doc);
	}

	public static List<FilteredElementCollectorUtil> GetFilteredElementCollectors(this Document doc, bool UseActiveModel, bool UseLinks)
	{
		return Mc_Collector.CollectDocs(doc, UseActiveModel, UseLinks);
	}

	public static IEnumerable<Element> GetElementsBy(this Document doc, Type class_element, BuiltInCategory category)
	{
		return McDocument.GetElementsBy(doc, class_element, category);
	}

	public static IEnumerable<Element> GetElementsBy(this Document doc, Type class_element)
	{
		return McDocument.GetElementsBy(doc, class_element);
	}

	public static IEnumerable<McElement> GetElementsBy(this RevitLinkInstance rlink)
	{
		return McDocument.GetElementsBy(rlink);
	}

	public static IEnumerable<McElement> GetElementsBy(this RevitLinkInstance rlink, BuiltInCategory bic)
	{
		return McDocument.GetElementsBy(rlink, bic);
	}

	public static IEnumerable<McElement> GetElementsBy(this RevitLinkInstance rlink, List<BuiltInCategory> bics)
	{
		return McDocument.GetElementsBy(rlink, bics);
	}

	/// <summary>
	/// The GetLinkElementsBy overloads differ only in the filters they hand to the collector: a
	/// single category or a list, an optional Outline, and optional parameter value providers.
	/// Every overload passes UseActiveModel false and UseLinks true.
	/// </summary>
	public static IEnumerable<McElement> GetLinkElementsBy(this Document doc, BuiltInCategory bic)
	{
		return new McFilteredElementCollector(UseActiveModel: false, UseLinks: true, bic).GetElements();
	}

	public static IEnumerable<McElement> GetLinkElementsBy(this Document doc, List<BuiltInCategory> bics)
	{
		return new McFilteredElementCollector(UseActiveModel: false, UseLinks: true, bics).GetElements();
	}

	public static IEnumerable<McElement> GetLinkElementsBy(this Document doc, List<BuiltInCategory> bics, Outline outline)
	{
		return new McFilteredElementCollector(UseActiveModel: false, UseLinks: true, bics, outline).GetElements();
	}

	public static IEnumerable<McElement> GetLinkElementsBy(this Document doc, BuiltInCategory bic, Outline outline)
	{
		return new McFilteredElementCollector(UseActiveModel: false, UseLinks: true, bic, outline).GetElements();
	}

	public static IEnumerable<McElement> GetLinkElementsBy(this Document doc, List<BuiltInCategory> bics, Outline outline, List<McParameterValueProvider> pars)
	{
		return new McFilteredElementCollector(UseActiveModel: false, UseLinks: true, bics, outline, pars).GetElements();
	}

	public static IEnumerable<McElement> GetLinkElementsBy(this Document doc, BuiltInCategory bic, Outline outline, List<McParameterValueProvider> pars)
	{
		return new McFilteredElementCollector(UseActiveModel: false, UseLinks: true, bic, outline, pars).GetElements();
	}

	public static Element GetLastElementBy(this Document doc, BuiltInCategory bic)
	{
		return McDocument.GetLastElementBy(doc, bic);
	}

	public static Element GetFirstElementBy(this Document doc, BuiltInCategory bic)
	{
		return McDocument.GetFirstElementBy(doc, bic);
	}

	public static Element GetLastElementBy(this Document doc, Type class_element, BuiltInCategory category, TargetSelectBy target, string targetname)
	{
		return McDocument.GetLastElementBy(doc, class_element, category, target, targetname);
	}

	public static Element GetLastElementBy(this Document doc, Type class_element, BuiltInCategory category)
	{
		return McDocument.GetLastElementBy(doc, class_element, category);
	}

	public static IEnumerable<Element> GetElementsBy(this Document doc, Type class_element, BuiltInCategory category, TargetSelectBy target, string targetname)
	{
		return McDocument.GetElementsBy(doc, class_element, category, target, targetname);
	}

	public static IEnumerable<Element> GetElementsBy(this Document doc, List<BuiltInCategory> builtincategories)
	{
		return McDocument.GetElementsBy(doc, builtincategories);
	}

	public static IEnumerable<Element> GetElementsBy(this Document doc, List<BuiltInCategory> builtincategories, Outline outline)
	{
		return McDocument.GetElementsBy(doc, builtincategories, outline);
	}

	public static IEnumerable<Element> GetElementsBy(this Document doc, BuiltInCategory category)
	{
		return McDocument.GetElementsBy(doc, category);
	}

	/// <summary>
	/// The category is nullable and is passed through unchanged, so the helper receives null when
	/// no category is given.
	/// </summary>
	public static IEnumerable<ElementType> GetElementTypesBy(this Document doc, Type class_element, BuiltInCategory? category)
	{
		return McDocument.GetElementTypesBy(doc, class_element, category);
	}

	public static IEnumerable<ElementType> GetElementTypesBy(this Document doc, BuiltInCategory bic)
	{
		return McDocument.GetElementTypesBy(doc, bic);
	}

	public static string CurrentUserName(this Document doc)
	{
		return McDocument.CurrentUserName();
	}

	public static string GetUserName(this Document doc)
	{
		return McDocument.GetUserName();
	}

	/// <summary>
	/// Walks the document's parameter binding map and returns the first definition that meets three
	/// tests. Its name must equal name exactly, with a case-sensitive comparison. Its binding must
	/// be the requested instance or type kind. Its categories must include the category converted
	/// from bic. It returns null when no binding matches, and a null name throws on the first
	/// binding checked.
	/// </summary>
	public static Definition GetParameterBy(this Document doc, BuiltInCategory bic, string name, bool IsInstance)
	{
		DefinitionBindingMapIterator definitionBindingMapIterator = ((DefinitionBindingMap)doc.ParameterBindings).ForwardIterator();
		while (definitionBindingMapIterator.MoveNext())
		{
			Definition key = definitionBindingMapIterator.Key;
			ElementBinding elementBinding = (ElementBinding)definitionBindingMapIterator.Current;
			// The check compares exact runtime types. IsInstance true accepts only an
			// InstanceBinding, and false is switched to accept only a TypeBinding. For example, a
			// type lookup that meets a matching name bound as an instance parameter is skipped.
			bool isBindingKind = elementBinding.GetType() == typeof(InstanceBinding);
			if (!IsInstance)
			{
				isBindingKind = elementBinding.GetType() == typeof(TypeBinding);
			}
			// The name test runs first, so the category conversion only happens for bindings whose
			// name and kind already match.
			if (name.Equals(key.Name) && isBindingKind && elementBinding.Categories.Contains(CaltatraBuiltInCategory.ToCategory(bic)))
			{
				return key;
			}
		}
		return null;
	}

	public static IEnumerable<RevitLinkInstance> GetRevitLinkInstances(this Document doc)
	{
		return McDocument.RevitLinkInstances.Get(doc);
	}

	public static IEnumerable<View> GetViews(this Document doc)
	{
		return McDocument.Views.GetViews(doc);
	}

	public static IEnumerable<View3D> GetViews3D(this Document doc)
	{
		return McDocument.Views.GetViews3D(doc);
	}

	public static IEnumerable<View> GetViewsPlan(this Document doc)
	{
		return McDocument.Views.GetViewsPlan(doc);
	}

	public static View GetViewByName(this Document doc, string ViewName)
	{
		return McDocument.Views.GetViewByName(doc, ViewName);
	}

	public static View3D DefaultView3d(this Document doc)
	{
		return McDocument.Views.View3d(doc);
	}

	public static IEnumerable<ViewSheet> GetViewSheets(this Document doc)
	{
		return McDocument.Views.GetViewSheets(doc);
	}

	public static IEnumerable<ViewSection> GetViewSections(this Document doc)
	{
		return McDocument.Views.GetViewSections(doc);
	}

	public static Family GetFamilyByName(this Document doc, BuiltInCategory category, string namefamily)
	{
		return McDocument.Families.GetFamilyByName(doc, category, namefamily);
	}

	public static IEnumerable<SharedParameterElement> GetSharedParameterElements(this Document doc)
	{
		return McDocument.Parameters.GetSharedParameterElements(doc);
	}

	public static IEnumerable<GlobalParameter> GetGlobalParameterElements(this Document doc)
	{
		return McDocument.Parameters.GetGlobalParameterElements(doc);
	}

	public static IEnumerable<ElementType> GetWallCurtainTypes(this Document doc)
	{
		return McDocument.Walls.GetWallCurtainTypes(doc);
	}

	public static IEnumerable<ElementType> GetWallBasicTypes(this Document doc)
	{
		return McDocument.Walls.GetWallBasicTypes(doc);
	}

	public static IEnumerable<ElementType> GetWallStackedTypes(this Document doc)
	{
		return McDocument.Walls.GetWallStackedTypes(doc);
	}

	public static IEnumerable<ElementType> GetDoorTypes(this Document doc)
	{
		return McDocument.Openings.GetDoorTypes(doc);
	}

	public static IEnumerable<ElementType> GetWindowTypes(this Document doc)
	{
		return McDocument.Openings.GetWindowTypes(doc);
	}

	public static IEnumerable<ViewSchedule> GetViewSchedules(this Document doc)
	{
		// The query is lazy and runs a fresh collector each time it is enumerated. Together with
		// GetViewKeySchedules it splits all ViewSchedule elements by IsKeySchedule.
		return from vs in new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
			where !vs.Definition.IsKeySchedule
			select vs;
	}

	public static IEnumerable<ViewSchedule> GetViewKeySchedules(this Document doc)
	{
		return from vs in new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
			where vs.Definition.IsKeySchedule
			select vs;
	}

	public static McElement GetLinkElement(this Document doc, string UniqueId)
	{
		// Checks the links from McDocument.RevitLinks in their enumeration order. The first link
		// whose document resolves UniqueId wins, and its element is wrapped together with that
		// link instance.
		foreach (RevitLinkInstance revitLinkInstance in McDocument.RevitLinks)
		{
			Element element = revitLinkInstance.GetLinkDocument().GetElement(UniqueId);
			if (element != null)
			{
				return CaltatraElement.ToMc(element, revitLinkInstance);
			}
		}
		// Null means no listed link contains an element with that unique id.
		return null;
	}

	public static Transform GetTransform(this Document doc)
	{
		return McDocument.TransformDocument(doc);
	}

	/// <summary>
	/// Tries three ProjectInformation parameters in a fixed order and keeps the first that exists.
	/// If that value reads as empty, the discipline comes from the document title instead.
	/// </summary>
	public static string GetDiscipline(Document doc)
	{
		Parameter parameter = doc.ProjectInformation.LookupParameter("BcS_PD_Discipline_ID");
		if (parameter == null)
		{
			parameter = doc.ProjectInformation.LookupParameter("ADSK_Штамп Раздел проекта");
		}
		if (parameter == null)
		{
			parameter = doc.ProjectInformation.LookupParameter("PD_Discipline_ID");
		}
		if (CaltatraParameter.GetAsValueString(parameter, "") == "")
		{
			// The title fallback takes the text before the first underscore and cuts it to five
			// characters. "ARCHIT_Block" gives "ARCHI", "AR_Block" gives "AR", and a title with no
			// underscore gives "".
			string title = doc.Title;
			if (title.Contains("_"))
			{
				string text = title.Split('_')[0];
				// Count() here is the LINQ character count, the same as Length.
				if (text.Count() > 5)
				{
					text = text.Substring(0, 5);
				}
				return text;
			}
			return "";
		}
		return CaltatraParameter.GetAsValueString(parameter);
	}

	/// <summary>
	/// The Create helper decides how IsUseTransaction is honoured, for the single-curve form and
	/// the curve-loop form alike.
	/// </summary>
	public static CurveElement ToCurveElement(this Curve curve, bool IsUseTransaction)
	{
		return McDocument.Create.CurveElementBy(curve, IsUseTransaction);
	}

	public static List<CurveElement> ToCurveElement(this CurveLoop curveloop, bool IsUseTransaction)
	{
		return McDocument.Create.CurveElementBy(curveloop, IsUseTransaction);
	}

	public static DirectShape ToDirectShape(this Solid solid, BuiltInCategory bic, bool IsUseTransaction)
	{
		return McDocument.Create.ToDirectShape(solid, bic, IsUseTransaction);
	}

	/// <summary>
	/// ToMass and ToGenericModel are ToDirectShape with the category fixed to OST_Mass or
	/// OST_GenericModel.
	/// </summary>
	public static DirectShape ToMass(this Solid solid, bool IsUseTransaction)
	{
		return McDocument.Create.ToDirectShape(solid, BuiltInCategory.OST_Mass, IsUseTransaction);
	}

	public static DirectShape ToGenericModel(this Solid solid, bool IsUseTransaction)
	{
		return McDocument.Create.ToDirectShape(solid, BuiltInCategory.OST_GenericModel, IsUseTransaction);
	}

	/// <summary>
	/// Builds three eight-character parts from PathName, Title and the project information
	/// element's UniqueId, joined as "path:title:project". Each part turns its string into a Guid
	/// with GetGuid, reads the first four bytes as an Int32 and takes its absolute value. It then
	/// writes that value in decimal, extends it with PostZero and keeps the first eight characters.
	/// </summary>
	public static string UniqueId(this Document document)
	{
		int hash = Math.Abs(BitConverter.ToInt32(McString.GetGuid(document.PathName).ToByteArray(), 0));
		// Substring(0, 8) keeps the leading digits, so a hash of 1234567890 becomes "12345678".
		// Shorter hashes rely on PostZero to reach eight characters.
		string pathPart = McString.PostZero(hash.ToString(), 8).Substring(0, 8);
		hash = Math.Abs(BitConverter.ToInt32(McString.GetGuid(document.Title).ToByteArray(), 0));
		string titlePart = McString.PostZero(hash.ToString(), 8).Substring(0, 8);
		hash = Math.Abs(BitConverter.ToInt32(McString.GetGuid(document.ProjectInformation.UniqueId).ToByteArray(), 0));
		string projectPart = McString.PostZero(hash.ToString(), 8).Substring(0, 8);
		return pathPart + ":" + titlePart + ":" + projectPart;
	}

	/// <summary>
	/// This is an alias that returns the same colon-joined string as UniqueId, not a Guid value.
	/// </summary>
	public static string UniqueGuid(this Document document)
	{
		return UniqueId(document);
	}
}
