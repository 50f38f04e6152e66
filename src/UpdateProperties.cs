using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Quavevia.Proc;

namespace Quavevia.Revit.DB
{
    public class UpdateProperties
    {
        internal class FiltersUpdater : IUpdater
        {
            private AddInId addinID;
            private UpdaterId updaterID;

            public FiltersUpdater(AddInId id)
            {
                addinID = id;
                updaterID = new UpdaterId(addinID, new Guid("7869E759-97F2-4EE7-A119-BB5E71050034"));
            }

            /// <summary>
            /// This function is invoked when the registered changes occur in the Revit database
            /// </summary>
            public void Execute(UpdaterData data)
            {
                ParameterType parameterType = ParameterType.Text;
                Document document = data.GetDocument();
                _ = document.Application;
                List<Element> elements = CaltatraElement.ToElements(data.GetAddedElementIds().ToList(), document).ToList();
                if (elements.Count > 0)
                {
                    List<Guid> guidSystemParameters = GetGuidSystemParameters();
                    Guid guid = guidSystemParameters[0];
                    Guid guid2 = guidSystemParameters[1];
                    Guid guid3 = guidSystemParameters[2];
                    Guid guid4 = McString.GetGuid("ElevationTop", parameterType);
                    Guid guid5 = McString.GetGuid("ElevationBottom", parameterType);
                    foreach (Element item in elements)
                    {
                        CaltatraUpdateSystem.SetIdUniqueId(item, guid, guid2, guid3, guid4, guid5);
                    }
                }

                List<Element> elements2 = CaltatraElement.ToElements(data.GetModifiedElementIds().ToList(), document)
                    .ToList();
                if (elements2.Count <= 0)
                {
                    return;
                }

                Guid guid6 = McString.GetGuid("Level", parameterType);
                foreach (Element item2 in elements2)
                {
                    if (item2.IsValidObject && CaltatraElement.IsEditable(item2))
                    {
                        string levelName = CaltatraElement.GetLevelName(item2);
                        Parameter parameter = item2.get_Parameter(guid6);
                        if (parameter != null && !parameter.IsReadOnly &&
                            (!parameter.HasValue || !(parameter.AsString() == levelName)))
                        {
                            if (levelName == "")
                            {
                                CaltatraParameter.ClearValueX(parameter);
                            }
                            else
                            {
                                parameter.Set(levelName);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// String description for this function
            /// </summary>
            public String GetAdditionalInformation()
            {
                return "Update Quavevia Apps";
            }

            /// <summary>
            /// Return Execution Level
            /// </summary>
            public ChangePriority GetChangePriority()
            {
                return ChangePriority.DoorsOpeningsWindows;
            }

            /// <summary>
            /// The GUID for this updater (fixed and uniqued)
            /// </summary>
            public UpdaterId GetUpdaterId()
            {
                return updaterID;
            }

            /// <summary>
            /// Return name of Updater
            /// </summary>
            public String GetUpdaterName()
            {
                return "https://addin-vendor.example";
            }
        }
        /// <summary>
        /// Refresh filters and data
        /// </summary>

        public static void Refresh()
        {
            Document activeDocument = McDocument.ActiveDocument;
            TransactionGroup transactionGroup = new TransactionGroup(activeDocument, "Update filters data");
            transactionGroup.Start();
            try
            {
                Quavevia.Proc.Calculate.InitializeProcessor();
            }
            catch { }

            using (Transaction transaction = new Transaction(activeDocument, "Sync data"))
            {
                transaction.Start();
                try
                {
                    CaltatraUpdateSystem.CreateMcCm_Filters(false);
                    List<ParameterFilterElement> list = SmartFilterUtils.GetFilters(activeDocument).ToList();
                    IEnumerable<SmartParameterFilter> smartParameterFilters =
                        SmartParameterUtils.GetSmartParameterFilters(activeDocument);
                    if (smartParameterFilters.Count() > 0)
                    {
                        foreach (SmartParameterFilter item in smartParameterFilters)
                        {
                            if (item.Filter == null)
                            {
                                string formulaCalculateElements = item.FormulaCalculateElements;
                                List<Element> list2 = CaltatraElement.ToMcList(new SmartParameter(null, formulaCalculateElements)
                                        .GetCalculate()
                                        .Value)
                                    .Where((McElement x) => CaltatraElement.IsValid(x))
                                    .Select((McElement x) => x.Element)
                                    .ToList();
                                GlobalParameter parameter = item.Parameter;
                                if (parameter != null)
                                {
                                    SmartParameter smartParameter = SmartParameterUtils.Get(parameter);
                                    if (smartParameter != null)
                                    {
                                        foreach (Element item2 in list2)
                                        {
                                            SmartParameter smartParameter2 =
                                                new SmartParameter(CaltatraElement.ToMc(item2), smartParameter.Value);
                                            if (smartParameter2.IsValid)
                                            {
                                                smartParameter2.SetCalculate(smartParameter.ParameterName);
                                            }
                                        }
                                    }
                                }

                                continue;
                            }

                            string name = item.Filter.Name;
                            GlobalParameter parameter2 = item.Parameter;
                            if (parameter2 == null)
                            {
                                continue;
                            }

                            SmartParameter smartParameter3 = SmartParameterUtils.Get(parameter2);
                            if (smartParameter3 == null)
                            {
                                continue;
                            }

                            foreach (Element element in CaltatraUpdateSystem.GetElements(item.Filter))
                            {
                                SmartParameter smartParameter4 = new SmartParameter(CaltatraElement.ToMc(element),
                                    smartParameter3.Value);
                                if (smartParameter4.IsValid)
                                {
                                    smartParameter4.SetCalculate(smartParameter3.ParameterName);
                                }
                            }
                        }
                    }

                    List<Element> list3 = new List<Element>();
                    ParameterType parameterType = ParameterType.Text;
                    Guid guid = McString.GetGuid("McCm_Filters", parameterType);
                    ParameterValueProvider parameterValueProvider =
                        new ParameterValueProvider(CaltatraParameter.GetParametersShared(activeDocument)
                            .FirstOrDefault((SharedParameterElement x) => x.GuidValue.ToString().Equals(guid.ToString()))
                            .Id);
                    FilterStringGreater evaluator = new FilterStringGreater();
                    ElementParameterFilter worset = new ElementParameterFilter(
                        new FilterStringRule(parameterValueProvider, evaluator, "", true));
                    FilteredElementCollector filteredElementCollector =
                        new FilteredElementCollector(activeDocument);
                    if (worset != null)
                    {
                        list3 = filteredElementCollector.WherePasses(worset).WhereElementIsNotElementType()
                            .ToElements()
                            .ToList();
                    }

                    if (list.Count > 0)
                    {
                        List<CaltatraUpdateSystem.ParFilterElement> list4 = (from x in list
                            select new CaltatraUpdateSystem.ParFilterElement(x)
                            into x
                            orderby x.Elements.Count() descending
                            select x).ToList();
                        string unique_filter = list4[0].Filter.Name;
                        List<CaltatraUpdateSystem.GraphElemFilter> list5 =
                            (from x in list4[0].Elements
                                select new CaltatraUpdateSystem.GraphElemFilter(x, unique_filter)).ToList();
                        List<int> list6 = (from x in list5
                            select x.Element.Id.IntegerValue).ToList();
                        list4.RemoveAt(0);
                        foreach (CaltatraUpdateSystem.ParFilterElement item3 in list4)
                        {
                            List<Element> elements = item3.Elements;
                            string item4 = item3.Filter.Name;
                            foreach (Element item5 in elements)
                            {
                                CaltatraUpdateSystem.GraphElemFilter graphElemFilter = null;
                                int num = list6.IndexOf(item5.Id.IntegerValue);
                                if (num != -1)
                                {
                                    graphElemFilter = list5[num];
                                    graphElemFilter.UniqueFiltersId.Add(item4);
                                }
                                else
                                {
                                    graphElemFilter = new CaltatraUpdateSystem.GraphElemFilter(item5, item4);
                                    list5.Add(graphElemFilter);
                                    list6.Add(item5.Id.IntegerValue);
                                }
                            }
                        }

                        if (list5.Count > 0)
                        {
                            foreach (CaltatraUpdateSystem.GraphElemFilter item6 in list5)
                            {
                                if (item6.UniqueFiltersId.Count > 0)
                                {
                                    Parameter parameter3 = item6.Element.get_Parameter(guid);
                                    string text2 = "|" + string.Join("|", from x in item6.UniqueFiltersId
                                        select x.Replace("quavevia_", "")) + "|";
                                    if (parameter3.HasValue)
                                    {
                                        if (!parameter3.AsString().Equals(text2))
                                        {
                                            item6.Element.get_Parameter(guid).Set(text2);
                                        }
                                    }
                                    else
                                    {
                                        item6.Element.get_Parameter(guid).Set(text2);
                                    }
                                }
                                else
                                {
                                    CaltatraParameter.ClearValueX(item6.Element.get_Parameter(guid));
                                }
                            }
                        }

                        foreach (Element item7 in list3)
                        {
                            if (list6.IndexOf(item7.Id.IntegerValue) == -1)
                            {
                                CaltatraParameter.ClearValueX(item7.get_Parameter(guid));
                            }
                        }
                    }
                    else
                    {
                        list3.ForEach(delegate(Element x)
                        {
                            Parameter parameter4 = x.get_Parameter(guid);
                            if (parameter4.HasValue)
                            {
                                CaltatraParameter.ClearValueX(parameter4);
                            }
                        });
                    }
                }
                catch
                {
                    transaction.RollBack();
                    transactionGroup.RollBack();
                    throw;
                }

                try
                {
                    List<BuiltInCategory> builtInCategories = CaltatraUpdateSystem.GetIdUniqueIdBics();
                    List<Category> categories = CaltatraUpdateSystem.GetIdUniqueIdCategories(builtInCategories);
                    builtInCategories = (from x in categories
                        select (CaltatraBuiltInCategory.BuiltCategory(x))).ToList();
                    List<BuiltInCategory> builtInCategoriesExcludeSchedules = new List<BuiltInCategory>();
                    CaltatraUpdateSystem.CreateIdUniqueIdParameters(categories, false);
                    List<Element> elements2 = CaltatraDocument.GetElementsBy(activeDocument, builtInCategories).ToList();
                    List<Element> list7 = (from x in CaltatraDocument.GetViewKeySchedules(activeDocument)
                        from item in CaltatraElement.NestedElements(x)
                        select item).ToList();
                    elements2.AddRange(list7);
                    CaltatraUpdateSystem.UpdateParametersState(elements2, builtInCategoriesExcludeSchedules);
                }
                catch
                {
                    transaction.RollBack();
                    transactionGroup.RollBack();
                    throw;
                }

                try
                {
                    CaltatraUpdateSystem.RefreshSystemParameters();
                }
                catch { }

                transaction.Commit();
            }

            if (McDocument.ActiveDocument.ActiveView is ViewSchedule)
            {
                try
                {
                    using (Transaction transaction2 = new Transaction(activeDocument, "Sync data"))
                    {
                        transaction2.Start();
                        ViewSchedule viewSchedule = McDocument.ActiveDocument.ActiveView as ViewSchedule;
                        bool showTitle = viewSchedule.Definition.ShowTitle;
                        if (showTitle)
                        {
                            viewSchedule.Definition.ShowTitle = !showTitle;
                        }

                        activeDocument.Regenerate();
                        viewSchedule.Definition.ShowTitle = showTitle;
                        transaction2.Commit();
                    }
                }
                catch { }
            }

            transactionGroup.Assimilate();
        }
        /// <summary>
        /// Init Updater
        /// </summary>

        public static void InitUpdater(Document doc, UIApplication uiApp)
        {
            FiltersUpdater filtersUpdater = new FiltersUpdater(uiApp.ActiveAddInId);
            if (!UpdaterRegistry.IsUpdaterRegistered(filtersUpdater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(filtersUpdater);
            }

            List<ElementFilter> list = CaltatraUpdateSystem.mccm_IdUniqueId(doc);
            if (list.Count <= 0)
            {
                return;
            }

            foreach (ElementFilter item in list)
            {
                UpdaterRegistry.AddTrigger(filtersUpdater.GetUpdaterId(), item,
                    Element.GetChangeTypeElementAddition());
            }

            foreach (ElementFilter item2 in list)
            {
                UpdaterRegistry.AddTrigger(filtersUpdater.GetUpdaterId(), item2, Element.GetChangeTypeAny());
            }
        }
        /// <summary>
        /// Get guids system paramenters
        /// </summary>

        public static List<Guid> GetGuidSystemParameters()
        {
            ParameterType parameterType = ParameterType.Text;
            List<Guid> list = new List<Guid>();
            List<string> nameSystemParameters = GetNameSystemParameters();
            foreach (string item in nameSystemParameters)
            {
                Guid guid = McString.GetGuid(item, parameterType);
                list.Add(guid);
            }

            return list;
        }
        /// <summary>
        /// Get name system paramenters
        /// </summary>

        public static List<string> GetNameSystemParameters()
        {
            return new List<string> { "Id", "UniqueId", "Level" };
        }
    }
}
