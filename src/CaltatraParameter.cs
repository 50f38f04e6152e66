/*
 * Reads, formats, writes and copies Revit parameter values through extension methods on elements,
 * parameters, parameter elements and global parameters. Reading is layered: GetAsValueString picks
 * a display path per storage and parameter type and falls back to AsValueStringUnitNo, which
 * strips the unit symbol from Revit's own formatted text. Global parameter getters and
 * SetValueString branch on the ParameterValue subtype, and in imperial display convert area,
 * volume and length through the CaltatraConverter helpers before formatting or storing. Several
 * methods read the active document and its display unit system rather than the parameter's own
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB {
	//▒ <summary>パラメータ静的クラス</summary>
	public static class CaltatraParameter
	{
		/// <summary>
		/// The value of the element's parameter of that name (instance, else type) as it is stored:
		/// text, integer, number or element id; null when there is no such parameter.
		/// </summary>
		public static object GetParameterValue(this McElement mcelem, string name)
		{
			// The type element's parameter is tried first and returned only when it has a value;
			// otherwise the instance's parameter of that name is used.
			var par = mcelem.Element.LookupParameterTypeOrInst(name);
			if (par == null) return null;
			switch (par.StorageType)
			{
				case StorageType.String: return par.AsString();
				case StorageType.Integer: return par.AsInteger();
				case StorageType.Double: return par.AsDouble();
				case StorageType.ElementId: return par.AsElementId();
			}
			// Reached only for StorageType.None, so a parameter that exists but stores nothing
			// also gives null.
			return null;
		}
		/// <summary>キー領域パラメータであるか</summary>
		/// <returns></returns>
		public static bool IsKeySchedule(this Parameter par)
		{
			// The non-short-circuit & evaluates all six tests, and every one must hold: an element
			// id value that the user cannot modify, is not read-only, is not shared or built-in,
			// and cannot take a global parameter.
			return par.StorageType == StorageType.ElementId
				   & !par.UserModifiable
				   & !par.IsReadOnly
				   & !par.IsShared
				   & !par.IsSystemParameter()
				   & !par.CanBeAssociatedWithGlobalParameters();
		}

		/// <summary>キー領域に使用しているビュースケジュールを取得する</summary>
		/// <returns></returns>

		public static ViewSchedule GetKeyViewSchedule(this Parameter par)
		{
			// Looks among the active document's key schedules for the first whose KEY_SCHEDULE
			// value, as display text, equals this parameter's definition name; null when none
			// matches.
			return CaltatraDocument.GetViewKeySchedules(McDocument.ActiveDocument)
				.FirstOrDefault(x => CaltatraParameter.GetAsValueString(x.get_Parameter(BuiltInParameter.KEY_SCHEDULE), "") == par.Definition.Name);
		}

		/// <summary>
		/// Returns the first element nested in the matching key schedule whose Name equals keyname,
		/// as an Element rather than an id; null when no name matches.
		/// </summary>
		public static Element GetKeyId(this Parameter par, string keyname)
		{
			return CaltatraElement.NestedElements(par.GetKeyViewSchedule()).FirstOrDefault(x => x.Name == keyname);
		}


		public static BuiltInParameter GetBuiltInParameter(this Parameter par)
		{
			// Only internal definitions carry a built-in id; any other definition yields INVALID.
			if (par.Definition is InternalDefinition definition)
				return definition.BuiltInParameter;
			return BuiltInParameter.INVALID;
		}

		/// <summary>Revit システムパラメータであるか</summary>
		public static bool IsSystemParameter(this Parameter par)
		{
			// INVALID is -1 in the Revit enum, so any other value marks a built-in parameter.
			return (int)par.GetBuiltInParameter() != -1;
		}


		/// <summary>家族とタイプパラメータが設定されたカテゴリへのアクセス</summary>
		/// <param name="par"></param>
		/// <returns></returns>
		public static IEnumerable<Category> GetCategories(this ParameterElement par)
		{
			// Walks every binding in the document's parameter binding map to find the one for this
			// parameter element.
			DefinitionBindingMapIterator defBinMapIter = par.Document.ParameterBindings.ForwardIterator();
			string Name = par.Name;
			var catgories = new List<Category>();
			while (defBinMapIter.MoveNext())
			{
				Definition key = defBinMapIter.Key;
				ElementBinding current = (ElementBinding)defBinMapIter.Current;
				// A binding matches when both the definition name and its ParameterType are equal;
				// & evaluates both sides every time.
				if (Name.Equals(key.Name) & par.GetDefinition().ParameterType == key.ParameterType)
				{
					foreach (Category category in current.Categories)
						catgories.Add(category);
					// Returns at the first match, so only one binding's categories are ever
					// collected even if several definitions share the name and type.
					return catgories;
				}
			}
			// No matching binding gives an empty list, never null.
			return new List<Category>();
		}


		/// <summary>共有パラメータが登録済み</summary>
		/// <param name="parameterguid">共有パラメータＧＵＩＤ</param>
		/// <returns></returns>
		public static bool IsSharedParameter(this System.Guid parameterguid)
		{
			//▼共有パラメータが登録済み
			//データベースに作成された共有パラメータから検索して、見つからない場合は[false]を返す
			SharedParameterElement sharedParameterElement = (from x in McDocument.ActiveDocument.GetParametersShared()
															 where x.GuidValue == parameterguid
															 select x).FirstOrDefault();
			// A GUID with no SharedParameterElement in the active document is reported as not
			// registered.
			if (sharedParameterElement == null)
				return false;

			//共有パラメータから検索して
			var sharedParameter = (from x in McDocument.ActiveDocument.GetParametersShared()
								   where x.GuidValue == parameterguid
								   select x).FirstOrDefault();

			// An element that exists counts as registered only when GetCategories finds a binding
			// with at least one category, so a shared parameter loaded but not bound gives false.
			if (sharedParameter != null)
			{
				//パラメータが見つかっても、カテゴリの登録が無ければ[false]
				if (sharedParameter.GetCategories().Count() == 0)
					return false;
				//パラメータがカテゴリに登録されていれば[true]
				else
					return true;
			}

			return false;
		}

		/// <summary>共有パラメータが登録済み</summary>
		/// <returns></returns>
		public static bool IsExist(this McParameter parameter)
		{
			// Checks by the parameter's _Guid against the active document, whichever document the
			// McParameter came from.
			return IsSharedParameter(parameter._Guid);
		}





		/// <summary>
		/// Maps each bound category through CaltatraBuiltInCategory.BuiltCategory, in the order
		/// GetCategories returns them.
		/// </summary>
		public static IEnumerable<BuiltInCategory> GetBuiltInCategories(this ParameterElement par)
		{
			return par.GetCategories().Select(x => CaltatraBuiltInCategory.BuiltCategory(x));
		}

		/// <summary>単位記号を含めない値の文字列</summary>
		public static string AsValueStringUnitNo(this Parameter param)
		{
			// Starts from Revit's formatted text, which includes the unit symbol, and lets
			// GetValueNoUnitSymbol remove it.
			return GetValueNoUnitSymbol(param, param.AsValueString());
		}

		/// <summary>
		/// Returns str unchanged whenever the symbol cannot be found or removed, so callers always
		/// get text back.
		/// </summary>
		private static string GetValueNoUnitSymbol(Parameter par, string str)
		{
			try
			{
				ForgeTypeId dataType = par.Definition.GetDataType();
				FormatOptions formatOptions = par.Element.Document.GetUnits().GetFormatOptions(dataType);
				// A Custom unit has no symbol to strip, so the text is returned as formatted.
				if (formatOptions.GetUnitTypeId() == SpecTypeId.Custom)
					return str;
				try
				{
					// Removes every occurrence of the symbol's label text, not only a trailing
					// one.
					return str.Replace(LabelUtils.GetLabelForSymbol(formatOptions.GetSymbolTypeId()), "");
				}
				catch
				{
					return str;
				}
			}
			catch
			{
				return str;
			}
		}


		/// <summary>
		/// Collects every SharedParameterElement in the given document into a new list on each
		/// call.
		/// </summary>
		public static List<SharedParameterElement> GetParametersShared(this Document doc)
		{
			var fc = new FilteredElementCollector(doc);
			fc.OfClass(typeof(SharedParameterElement));
			return fc.Cast<SharedParameterElement>().ToList();
		}


		/// プロジェクトパラメータの値文字列
		public static string AsValueString(this GlobalParameter gp)
		{
			// Builds display text from the global parameter's current value; anything that is not
			// a string, double, integer or element id gives an empty string.
			ParameterValue value = gp.GetValue();
			if (value is StringParameterValue stringParameterValue)
				return stringParameterValue.Value;
			if (value is DoubleParameterValue doubleParameterValue)
			{
				double val = doubleParameterValue.Value;
				ParameterType parameterType = gp.GetDefinition().ParameterType;
				// For area, volume and length in imperial display, the internal value goes through
				// ToM2, ToM3 or ToMm and the matching rnd_ rounding before comma formatting; in
				// any other display system the raw internal value is formatted unchanged.
				if (parameterType == ParameterType.Area)
				{
					if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.IMPERIAL)
						return CaltatraMath.ToCommaString(CaltatraConverter.rnd_Area(CaltatraConverter.ToM2(val)));
					return CaltatraMath.ToCommaString(val);
				}
				if (parameterType == ParameterType.Volume)
				{
					if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.IMPERIAL)
						return CaltatraMath.ToCommaString(CaltatraConverter.rnd_Volume(CaltatraConverter.ToM3(val)));
					return CaltatraMath.ToCommaString(val);
				}
				if (parameterType == ParameterType.Length)
				{
					if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.IMPERIAL)
						return CaltatraMath.ToCommaString(CaltatraConverter.rnd_Length(CaltatraConverter.ToMm(val)));
					return CaltatraMath.ToCommaString(val);
				}
				// Other double types skip comma formatting and use the current culture's default
				// ToString.
				return val.ToString();
			}
			if (value is IntegerParameterValue integerParameterValue)
				return integerParameterValue.Value.ToString();
			if (value is ElementIdParameterValue elementIdParameterValue)
				return elementIdParameterValue.Value.ToString();
			return "";
		}

		/// プロジェクトパラメータの値　<- AsValueString
		public static double AsDouble(this GlobalParameter gp)
		{
			// Converts whatever value type is stored to a double; unknown value types give 0.0.
			ParameterValue value = gp.GetValue();
			if (value is StringParameterValue stringParameterValue)
				return double.Parse(stringParameterValue.Value);
			if (value is DoubleParameterValue doubleParameterValue)
				return doubleParameterValue.Value;
			if (value is IntegerParameterValue integerParameterValue)
				return (double)integerParameterValue.Value;
			// An element id becomes its IntegerValue, so InvalidElementId reads as -1.
			if (value is ElementIdParameterValue elementIdParameterValue)
				return (double)elementIdParameterValue.Value.IntegerValue;
			return 0.0;
		}

		public static int AsInteger(this GlobalParameter gp)
		{
			ParameterValue value = gp.GetValue();
			if (value is StringParameterValue stringParameterValue)
				return int.Parse(stringParameterValue.Value);
			if (value is DoubleParameterValue doubleParameterValue)
				return Convert.ToInt32(doubleParameterValue.Value);
			if (value is IntegerParameterValue integerParameterValue)
				return integerParameterValue.Value;
			if (value is ElementIdParameterValue elementIdParameterValue)
				return elementIdParameterValue.Value.IntegerValue;
			return 0;
		}

		public static ElementId AsElementId(this GlobalParameter gp)
		{
			// Only an element id value is returned; every other value type gives InvalidElementId
			// rather than a converted number.
			ParameterValue value = gp.GetValue();
			if (value is ElementIdParameterValue elementIdParameterValue)
				return elementIdParameterValue.Value;
			return ElementId.InvalidElementId;
		}

		/// <summary>
		/// Each Set overload wraps the value in the matching ParameterValue subtype and hands it to
		/// SetValue; like any model change it needs an open transaction.
		/// </summary>
		public static void Set(this GlobalParameter gp, string value)
		{
			var value1 = new StringParameterValue(value);
			gp.SetValue(value1);
		}

		public static void Set(this GlobalParameter gp, double value)
		{
			var parameterValue = new DoubleParameterValue(value);
			gp.SetValue(parameterValue);
		}

		public static void Set(this GlobalParameter gp, ElementId value)
		{
			var parameterValue = new ElementIdParameterValue(value);
			gp.SetValue(parameterValue);
		}

		public static void Set(this GlobalParameter gp, int value)
		{
			var parameterValue = new IntegerParameterValue(value);
			gp.SetValue(parameterValue);
		}

		/// <summary>
		/// Parses display text back into a value, choosing the path by the type of the value the
		/// global parameter holds now.
		/// </summary>
		public static void SetValueString(this GlobalParameter gp, string value)
		{
			// Read once so every branch below uses the same display unit decision.
			bool flag = McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.IMPERIAL;
			ParameterValue value2 = gp.GetValue();
			if (value2 is StringParameterValue)
			{
				Set(gp, value);
				return;
			}

			if (value2 is DoubleParameterValue doubleParameterValue)
			{
				// Parsed before the type check, so non-numeric text throws even for a double type
				// that is not handled below.
				double val = double.Parse(value);
				ParameterType parameterType = gp.GetDefinition().ParameterType;
				// In imperial display, area, volume and length are converted with ToFt2, ToFt3 or
				// ToFt and rounded before storing; in metric they are stored as parsed.
				if (parameterType == ParameterType.Area)
				{
					if (flag)
						Set(gp, CaltatraConverter.rnd_Area(CaltatraConverter.ToFt2(val)));
					else
						Set(gp, val);
				}
				else if (parameterType == ParameterType.Volume)
				{
					if (flag)
						Set(gp, CaltatraConverter.rnd_Volume(CaltatraConverter.ToFt3(val)));
					else
						Set(gp, val);
				}
				else if (parameterType == ParameterType.Length)
				{
					if (flag)
						Set(gp, CaltatraConverter.rnd_Length(CaltatraConverter.ToFt(val)));
					else
						Set(gp, val);
				}
				else if (parameterType == ParameterType.Integer)
					Set(gp, int.Parse(value));
			}
			else if (value2 is IntegerParameterValue)
			{
				// An integer value takes the text as a whole number; int.Parse throws on decimals
				// or other text.
				int value1 = int.Parse(value);
				Set(gp, value1);
			}
			else if (value2 is ElementIdParameterValue)
			{
				// An element id is rebuilt from the integer in the text, so "-1" restores
				// InvalidElementId.
				var value1 = new ElementId(int.Parse(value));
				Set(gp, value1);
			}
		}

		//▒要素の一括値セット <- CRelayGradeCode

		/// <summary>要素の一括値セット</summary>
		/// <param name="el_set">値をセットしたい要素</param>
		/// <param name="lst_ParameterName">セットしたいパラメータ一覧</param>
		/// <param name="el_read">値を読み込む要素</param>
		public static void CloneParameterValue(this Element el_set, List<string> lst_ParameterName, Element el_read)
		{
			// Holds the source and target parameters found for the name being copied.
			Parameter q_updprm = null;
			Parameter a_updprm = null;
			foreach (string ParameterName in lst_ParameterName)
			{
				// The & keeps both lookups running every time, so the target lookup happens even
				// when the source has no such parameter.
				bool flag = (q_updprm = el_read.LookupParameter(ParameterName)) != null;
				if (flag & (a_updprm = el_set.LookupParameter(ParameterName)) != null)
				{
					// A value is copied only when source and target share a storage type; a name
					// present on both with different storage types is skipped silently.
					if (q_updprm.StorageType == StorageType.Double & a_updprm.StorageType == StorageType.Double)
						a_updprm.Set(q_updprm.AsDouble());
					else if (q_updprm.StorageType == StorageType.ElementId & a_updprm.StorageType == StorageType.ElementId)
						a_updprm.Set(q_updprm.AsElementId());
					else if (q_updprm.StorageType == StorageType.Integer & a_updprm.StorageType == StorageType.Integer)
						a_updprm.Set(q_updprm.AsInteger());
					else if (q_updprm.StorageType == StorageType.String & a_updprm.StorageType == StorageType.String)
						a_updprm.Set(q_updprm.AsString());
				}
			}
		}

		//パラメータ群をコピーする　<- Converter.CloneParameter.CxParamInstance
		/// <summary>パラメータ群をコピーする　<- Converter.CloneParameter.CxParamInstance</summary>
		public static void CloneParameterValue(this Element el_set, Element el_read)
		{
			// Copies every parameter of el_read that el_set also has by name, except those whose
			// GUID is on the exclusion list.
			Parameter q_updprm = null;
			Parameter a_updprm = null;
			// Starts from the GUIDs of the system parameters that UpdateProperties keeps out of
			// the copy.
			List<Guid> exclude_Prm_guids = UpdateProperties.GetGuidSystemParameters();

			// ▼Hub平面図 プロパティガードをおじゃま虫で設定する <- Converter.CloneParameter.CxParamInstance
			if (el_set is DirectShape && CaltatraHub.IsHub(el_set as DirectShape))
				exclude_Prm_guids.AddRange(CaltatraHub.GetProperties().Select(x => x._Guid).Append(CaltatraHub.HubGuid()));

			// パラメータ群と照合して、
			foreach (Parameter quarry_parameter in el_read.GetOrderedParameters())
			{
				// 照会元、セットの名前でパラメーターを取り出す <- Converter.CloneParameter.CxParamInstance
				string ParameterName = quarry_parameter.Definition.Name;
				// Both parameters are looked up by name again, so when several share a name,
				// LookupParameter's choice is used rather than quarry_parameter itself.
				bool flag = (q_updprm = el_read.LookupParameter(ParameterName)) != null;
				if (flag & (a_updprm = el_set.LookupParameter(ParameterName)) != null)
				{
					// 共有パラメータの除外 <- Converter.CloneParameter.CxParamInstance
					bool conv_prm = true;
					// Parameter.GUID throws for parameters that are not shared; the catch leaves
					// conv_prm true, so such parameters are still copied.
					try
					{
						Guid guid = quarry_parameter.GUID;
						if (exclude_Prm_guids.Contains(guid)) conv_prm = false;
					}
					catch { }



					if (conv_prm)
					{
						// Copies through Parameter.Set in the same storage-type pairing as the
						// list overload; mismatched types are skipped.
						if (q_updprm.StorageType == StorageType.Double & a_updprm.StorageType == StorageType.Double)
						{
							// note: 2022年バグ <- Converter.CloneParameter.CxParamInstance
							//もし、SetValueされた場合は、GetValueのアドレスも書き変わる？ よって Parameters.Setを使用
							a_updprm.Set(q_updprm.AsDouble());
						}
						else if (q_updprm.StorageType == StorageType.ElementId & a_updprm.StorageType == StorageType.ElementId)
							a_updprm.Set(q_updprm.AsElementId());
						else if (q_updprm.StorageType == StorageType.Integer & a_updprm.StorageType == StorageType.Integer)
							a_updprm.Set(q_updprm.AsInteger());
						else if (q_updprm.StorageType == StorageType.String & a_updprm.StorageType == StorageType.String)
							a_updprm.Set(q_updprm.AsString());
					}
				}
			}
		}


		//パラメータをコピーする　<- Converter.CloneParameter.CxParamInstance
		/// <summary>パラメータをコピーする　<- Converter.CloneParameter.CxParamInstance</summary>
		public static void CloneParameterValue(this Element el_set, string ParameterName, Element el_read)
		{
			// Wraps the single name in a one-element list and uses the list overload.
			CloneParameterValue(el_set, new List<string> { ParameterName }, el_read);
		}

		/// <summary>
		/// Dispatches each BuiltInParameterType to the element's own text helper; ModelGroup is
		/// served by ModelType.
		/// </summary>
		public static string LookupParameter(this Element el, BuiltInParameterType type)
		{
			if (type == BuiltInParameterType.Mark)
				return el.Mark();
			if (type == BuiltInParameterType.Comments)
				return el.Comments();
			if (type == BuiltInParameterType.CommentsType)
				return el.CommentsType();
			if (type == BuiltInParameterType.DescriptionType)
				return el.DescriptionType();
			if (type == BuiltInParameterType.Description)
				return el.Description();
			if (type == BuiltInParameterType.MarkType)
				return el.MarkType();
			if (type == BuiltInParameterType.ModelGroup)
				return el.ModelType();
			if (type == BuiltInParameterType.WorkSet)
			{
				// An element with no valid workset gives an empty string rather than reading the
				// partition parameter.
				if (el.WorksetId == WorksetId.InvalidWorksetId)
					return "";
				// AsValueString gives the workset's displayed name rather than its id.
				return el.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM).AsValueString();
			}
			// Any type not listed above gives string.Empty.
			return string.Empty;
		}


		private static string Description(this Element el)
		{
			// Looks the parameter up twice; a missing parameter gives an empty string, and an
			// empty value gives "" through GetAsValueString's default.
			if (el.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION) != null)
				return el.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION).GetAsValueString("");
			else
				return "";
		}

		public static void ClearValueX(this Parameter p)
		{
			// A parameter without a value is left alone.
			if (p.HasValue)
			{
				try
				{
					// ClearValue is tried first; when it throws, the value is overwritten with an
					// empty default for its storage type.
					p.ClearValue();
				}
				catch
				{
					try
					{
						switch (p.StorageType)
						{
							// Empty text, 0.0, 0 or InvalidElementId are used as the cleared
							// values.
							case StorageType.String:
								p.Set("");
								break;
							case StorageType.Double:
								p.Set(0.0);
								break;
							case StorageType.Integer:
								p.Set(0);
								break;
							case StorageType.ElementId:
								p.Set(ElementId.InvalidElementId);
								break;
						}
					}
					catch { }
				}
			}
		}


		/// <summary>特にDouble型では、ｍからmmに変換するなど、ユーザーが見ている数値を取り出す</summary>
		public static string GetAsValueString(this Parameter param)
		{
			// Returns display text for any parameter, with null and missing values turned into an
			// empty string.
			string Value = "";
			if (param == null)
			{
				return "";
			}
			if (param.StorageType == StorageType.String)
			{
				Value = param.AsString();
				if (Value == null)
					Value = "";

			}
			else if (param.StorageType == StorageType.Double)
			{

				bool x = false;
				int vrnd_len = 0;
				int round = 5;
				double val = 0.0;
				// Despite its name, this local holds the parameter's raw internal double value.
				double ForgeTypeId = param.AsDouble();
				// In metric display the raw internal value is returned unconverted and unrounded.
				if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.METRIC)
					return ForgeTypeId.ToString();


				//Documentを非依存で使用している。マジック記号を見てMC固有のものを排除
				if (ForgeTypeId.Equals(-10000000000000.0))
					return "-10000000000000";

				ParameterType parameType = param.Definition.ParameterType;
				if (parameType == ParameterType.Volume)
				{
					// Volume and area are converted by ToM3 or ToM2 only when their rounding
					// digits are 4 or fewer; more digits fall back to Revit's formatted text.
					if ((vrnd_len = CaltatraConverter.vrnd_Volume) > 4)
						x = true;
					else
						val = CaltatraConverter.ToM3(ForgeTypeId);
				}
				else if (parameType == ParameterType.Area)
				{
					if ((vrnd_len = CaltatraConverter.vrnd_Area) > 4)
						x = true;
					else
						val = CaltatraConverter.ToM2(ForgeTypeId);
				}
				else if (parameType == ParameterType.Length)
				{
					// Length always takes the converted path: the value in the project's display
					// unit from AsProjectUnitTypeDouble, rounded by rnd_Length.
					vrnd_len = CaltatraConverter.vrnd_Length;
					val = CaltatraConverter.rnd_Length(param.AsProjectUnitTypeDouble());
				}
				else
				{
					// Any other parameter type uses Revit's formatted text with the unit symbol
					// removed.
					x = true;
				}

				if (x)
				{
					Value = param.AsValueStringUnitNo();
				}
				else
				{
					// Rounds to at least 5 decimals; for example a vrnd_Length of 6 raises it to
					// 6, while 3 leaves 5.
					if (vrnd_len > round) round = vrnd_len;
					// McString.ToRvt then shapes the rounded number's text.
					Value = McString.ToRvt(Math.Round(val, round).ToString());
				}
			}
			else
			{
				// Integer, element id and other storage types also use Revit's formatted text
				// without the unit symbol.
				Value = param.AsValueStringUnitNo();
				if (Value == null)
					Value = "";

			}

			if (Value.Equals(""))
				return "";

			return Value;
		}

		/// <summary>
		/// Converts a double parameter's internal value, which Revit keeps in feet-based units,
		/// into the unit its data type is shown in.
		/// </summary>
		private static double AsProjectUnitTypeDouble(this Parameter param)
		{
			// A null parameter gives 0.0.
			if (param == null) { return 0.0; }
			double ret;
			if (param.StorageType == StorageType.Double)
			{
				ret = param.AsDouble();
				// In metric display the internal value is returned as is.
				if (McDocument.ActiveDocument.DisplayUnitSystem == DisplayUnit.METRIC)
					return ret;

				// The data type spec itself is used to look up format options, since
				// ConvertParameterTypeToUnitType returns its input.
				ForgeTypeId dataType = ConvertParameterTypeToUnitType(param.Definition.GetDataType());
				ForgeTypeId unitTypeId = param.Element.Document.GetUnits().GetFormatOptions(dataType).GetUnitTypeId();
				if (unitTypeId == UnitTypeId.Meters)
					return ret * 0.3048;//[m] to Ft
				// For example 10 internal feet shown in millimetres gives 10 × 0.3048 × 1000 =
				// 3048.
				if (unitTypeId == UnitTypeId.Millimeters)
					return ret * 0.3048 * 1000.0;//[mm] to Ft
				if (unitTypeId == UnitTypeId.Centimeters)
					return ret * 0.3048 * 100.0;//[cm] to Ft
				if (unitTypeId == UnitTypeId.Feet)
					return ret;//[Ft] to Ft
				if (unitTypeId == UnitTypeId.Inches)
					return ret * 12.0;//[inch] to Ft
				if (unitTypeId == UnitTypeId.MetersCentimeters)
					return ret * 0.3048;//[m] to Ft
				if (unitTypeId == UnitTypeId.SquareMeters)
					return ret * Math.Pow(0.3048, 2.0);//[m2] to Ft2
				if (unitTypeId == UnitTypeId.SquareFeet)
					return ret;//[Ft2] to Ft2
				// Acres and hectares divide the internal square feet by the square feet in one
				// unit.
				if (unitTypeId == UnitTypeId.Acres)
					return ret * 1.0 / 43560.039;//[acre] to Ft2
				if (unitTypeId == UnitTypeId.Hectares)
					return ret * 1.0 / 107639.104;//[ha] to Ft2
				if (unitTypeId == UnitTypeId.SquareCentimeters)
					return ret * Math.Pow(30.48, 2.0);
				if (unitTypeId == UnitTypeId.SquareInches)
					return ret * Math.Pow(12.0, 2.0);
				if (unitTypeId == UnitTypeId.SquareMillimeters)
					return ret * Math.Pow(30.48 * 10.0, 2.0);
				if (unitTypeId == UnitTypeId.CubicMeters)
					return ret * Math.Pow(0.3048, 3.0);
				if (unitTypeId == UnitTypeId.CubicFeet)
					return ret;
				if (unitTypeId == UnitTypeId.CubicCentimeters)
					return ret * Math.Pow(30.48, 3.0);
				if (unitTypeId == UnitTypeId.CubicInches)
					return ret * Math.Pow(12.0, 3.0);
				if (unitTypeId == UnitTypeId.CubicMillimeters)
					return ret * Math.Pow(30.48 * 10.0, 3.0);
				// Any unit not listed returns the internal value unchanged.
				return ret;
			}
			// A non-double parameter is read from its formatted text and rounded with rnd_Area;
			// text that does not parse gives 0.0.
			if (double.TryParse(param.AsValueString(), out var result))
				return CaltatraConverter.rnd_Area(result);
			return 0.0;
		}

		/// <summary>
		/// Returns the given ForgeTypeId unchanged.
		/// </summary>
		internal static ForgeTypeId ConvertParameterTypeToUnitType(this ForgeTypeId parameterType)
		{
			// https://www.revitapidocs.com/2022/9f8de201-9a20-c962-9b2f-5b7c74ac8f3b.htm
			return parameterType;
		}




		/// <summary>
		/// 単位記号を含まない数値を取得する
		/// </summary>
		public static string GetAsValueString(this Parameter parameter, string default_value)
		{
			// A missing parameter, a parameter without a value or an empty display string all give
			// default_value.
			if (parameter == null)
				return default_value;
			if (!parameter.HasValue)
				return default_value;
			string ValueString = parameter.GetAsValueString();
			if (ValueString == "" || ValueString == "")
				return default_value;
			return ValueString;
		}

		/// <summary>インスタンス-タイプのパラメータを一気に取る.タイプを優先</summary>
		public static Parameter LookupParameterTypeOrInst(this Element elem, string name)
		{
			// Elements without a type go straight to the instance lookup.
			Parameter par = null;
			if (elem.GetTypeId() != ElementId.InvalidElementId)
			{
				// A type parameter that exists but has no value is passed over in favour of the
				// instance one.
				par = elem.GetTypeElement().LookupParameter(name);
				if (par != null && par.HasValue)
					return par;
			}
			// Returns null when the instance lacks the name, even if the type has an empty
			// parameter of that name.
			return elem.LookupParameter(name);
		}
	}
}
