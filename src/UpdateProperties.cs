/*
 * Keeps a set of shared text parameters on Revit elements in step with the model, either
 * automatically through a dynamic updater or on demand through Refresh. InitUpdater registers
 * FiltersUpdater once and attaches triggers for the filters returned by
 * CaltatraUpdateSystem.mccm_IdUniqueId; Revit then calls Execute, which writes the id, unique id,
 * level and elevation values on added elements and the level name on modified ones. Refresh runs a
 * full pass inside one transaction group: it recalculates smart parameters, rebuilds each
 * element's list of passing parameter filters in McCm_Filters, refreshes the id parameters, and
 * then forces an open schedule to redraw. Every parameter GUID comes from McString.GetGuid with
 * the Text type, and Execute relies on GetNameSystemParameters returning its names in the order
 * Id, UniqueId, Level.
 */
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
        /// <summary>
        /// Revit calls Execute from inside the transaction that caused the change, so the parameter
        /// writes made there become part of that same transaction.
        /// </summary>
        internal class FiltersUpdater : IUpdater
        {
            private AddInId addinID;
            private UpdaterId updaterID;

            public FiltersUpdater(AddInId id)
            {
                addinID = id;
                // The GUID is a constant, so every instance built from the same add-in id yields
                // an equal UpdaterId, which lets InitUpdater detect an earlier registration.
                updaterID = new UpdaterId(addinID, new Guid("7869E759-97F2-4EE7-A119-BB5E71050034"));
            }

            /// <summary>
            /// This function is invoked when the registered changes occur in the Revit database
            /// </summary>
            public void Execute(UpdaterData data)
            {
                // Every GUID lookup in Execute uses this one parameter type, so a name resolves to
                // the same GUID that Refresh and GetGuidSystemParameters obtain.
                ParameterType parameterType = ParameterType.Text;
                Document document = data.GetDocument();
                List<Element> addedElements = CaltatraElement.ToElements(data.GetAddedElementIds().ToList(), document).ToList();
                if (addedElements.Count > 0)
                {
                    List<Guid> guidSystemParameters = GetGuidSystemParameters();
                    // These indices follow the order of GetNameSystemParameters: 0 is Id, 1 is
                    // UniqueId and 2 is Level.
                    Guid guidId = guidSystemParameters[0];
                    Guid guidUniqueId = guidSystemParameters[1];
                    Guid guidLevel = guidSystemParameters[2];
                    Guid guidTopElevation = McString.GetGuid("ElevationTop", parameterType);
                    Guid guidBottomElevation = McString.GetGuid("ElevationBottom", parameterType);
                    foreach (Element item in addedElements)
                    {
                        // Each added element receives all five values in one call, so a newly
                        // placed element starts with its identity, level and elevation parameters
                        // filled.
                        CaltatraUpdateSystem.SetIdUniqueId(item, guidId, guidUniqueId, guidLevel, guidTopElevation, guidBottomElevation);
                    }
                }

                // Modified elements are handled separately from added ones, and only their level
                // parameter is synchronised.
                List<Element> modifiedElements = CaltatraElement.ToElements(data.GetModifiedElementIds().ToList(), document)
                    .ToList();
                if (modifiedElements.Count <= 0)
                {
                    return;
                }

                Guid guidLevelName = McString.GetGuid("Level", parameterType);
                foreach (Element modifiedElement in modifiedElements)
                {
                    // Elements that are no longer valid or that CaltatraElement.IsEditable rejects
                    // are skipped rather than written.
                    if (modifiedElement.IsValidObject && CaltatraElement.IsEditable(modifiedElement))
                    {
                        string levelName = CaltatraElement.GetLevelName(modifiedElement);
                        Parameter parameter = modifiedElement.get_Parameter(guidLevelName);
                        // The parameter is written only when it is unset or differs, so an element
                        // whose stored level is "Level 1" and whose current level is also "Level
                        // 1" is left untouched.
                        if (parameter != null && !parameter.IsReadOnly &&
                            (!parameter.HasValue || !(parameter.AsString() == levelName)))
                        {
                            // An empty level name clears the parameter instead of storing an empty
                            // string.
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
                // The change priority sets the group in which Revit orders this updater relative
                // to other updaters.
                return ChangePriority.DoorsOpeningsWindows;
            }

            /// <summary>
            /// The GUID for this updater (fixed and uniqued)
            /// </summary>
            public UpdaterId GetUpdaterId()
            {
                // Returns the id built in the constructor, the key used for registration and for
                // every trigger added in InitUpdater.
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
            // All transactions in Refresh run under this group, which Assimilate merges at the end
            // into a single undo step.
            Document activeDocument = McDocument.ActiveDocument;
            TransactionGroup transactionGroup = new TransactionGroup(activeDocument, "Update filters data");
            transactionGroup.Start();
            try
            {
                // A failure to initialise the processor is ignored, so the refresh continues
                // without it.
                Quavevia.Proc.Calculate.InitializeProcessor();
            }
            catch { }

            // One transaction covers three phases; a failure in either of the first two rolls back
            // both the transaction and the group and rethrows, while a failure in the third is
            // ignored and the transaction is still committed.
            using (Transaction transaction = new Transaction(activeDocument, "Sync data"))
            {
                transaction.Start();
                try
                {
                    // The McCm_Filters parameter is set up here, before its shared parameter
                    // element is looked up further down.
                    CaltatraUpdateSystem.CreateMcCm_Filters(false);
                    List<ParameterFilterElement> filters = SmartFilterUtils.GetFilters(activeDocument).ToList();
                    IEnumerable<SmartParameterFilter> smartParameterFilters =
                        SmartParameterUtils.GetSmartParameterFilters(activeDocument);
                    if (smartParameterFilters.Count() > 0)
                    {
                        foreach (SmartParameterFilter item in smartParameterFilters)
                        {
                            // A smart parameter without a filter element selects its target
                            // elements by evaluating its formula instead.
                            if (item.Filter == null)
                            {
                                string formulaCalculateElements = item.FormulaCalculateElements;
                                // The formula is evaluated with no element context, and the result
                                // is converted to elements with invalid entries dropped.
                                List<Element> calculatedElements = CaltatraElement.ToMcList(new SmartParameter(null, formulaCalculateElements)
                                        .GetCalculate()
                                        .Value)
                                    .Where((McElement x) => CaltatraElement.IsValid(x))
                                    .Select((McElement x) => x.Element)
                                    .ToList();
                                GlobalParameter globalParameter = item.Parameter;
                                if (globalParameter != null)
                                {
                                    SmartParameter smartParameter = SmartParameterUtils.Get(globalParameter);
                                    if (smartParameter != null)
                                    {
                                        foreach (Element calculatedElement in calculatedElements)
                                        {
                                            // Each target element gets its own SmartParameter
                                            // built from the global parameter's value, and
                                            // SetCalculate writes the computed result into the
                                            // parameter named by ParameterName.
                                            SmartParameter elementSmartParameter =
                                                new SmartParameter(CaltatraElement.ToMc(calculatedElement), smartParameter.Value);
                                            if (elementSmartParameter.IsValid)
                                            {
                                                elementSmartParameter.SetCalculate(smartParameter.ParameterName);
                                            }
                                        }
                                    }
                                }

                                // The formula branch is complete here, so the filter-based
                                // handling below is skipped for this item.
                                continue;
                            }

                            GlobalParameter filterGlobalParameter = item.Parameter;
                            if (filterGlobalParameter == null)
                            {
                                continue;
                            }

                            SmartParameter filterSmartParameter = SmartParameterUtils.Get(filterGlobalParameter);
                            if (filterSmartParameter == null)
                            {
                                continue;
                            }

                            // For a filter-based smart parameter, every element passing the filter
                            // is recalculated the same way as in the formula branch.
                            foreach (Element element in CaltatraUpdateSystem.GetElements(item.Filter))
                            {
                                SmartParameter filterElementSmartParameter = new SmartParameter(CaltatraElement.ToMc(element),
                                    filterSmartParameter.Value);
                                if (filterElementSmartParameter.IsValid)
                                {
                                    filterElementSmartParameter.SetCalculate(filterSmartParameter.ParameterName);
                                }
                            }
                        }
                    }

                    List<Element> elementsWithFilters = new List<Element>();
                    ParameterType parameterType = ParameterType.Text;
                    Guid guidFilters = McString.GetGuid("McCm_Filters", parameterType);
                    // The provider reads the shared McCm_Filters parameter, located by comparing
                    // the GUID strings of the document's shared parameter elements.
                    ParameterValueProvider parameterValueProvider =
                        new ParameterValueProvider(CaltatraParameter.GetParametersShared(activeDocument)
                            .FirstOrDefault((SharedParameterElement x) => x.GuidValue.ToString().Equals(guidFilters.ToString()))
                            .Id);
                    // A case-sensitive "greater than empty string" rule matches every element
                    // whose McCm_Filters value is non-empty, which are the candidates for clearing
                    // later.
                    FilterStringGreater evaluator = new FilterStringGreater();
                    ElementParameterFilter filtersRule = new ElementParameterFilter(
                        new FilterStringRule(parameterValueProvider, evaluator, "", true));
                    FilteredElementCollector filteredElementCollector =
                        new FilteredElementCollector(activeDocument);
                    if (filtersRule != null)
                    {
                        // Only instances are collected; element types are excluded.
                        elementsWithFilters = filteredElementCollector.WherePasses(filtersRule).WhereElementIsNotElementType()
                            .ToElements()
                            .ToList();
                    }

                    if (filters.Count > 0)
                    {
                        // Each filter is paired with the elements it passes and the pairs are
                        // sorted by element count, largest first, so the biggest filter seeds the
                        // working list.
                        List<CaltatraUpdateSystem.ParFilterElement> parFilterElements = (from x in filters
                            select new CaltatraUpdateSystem.ParFilterElement(x)
                            into x
                            orderby x.Elements.Count() descending
                            select x).ToList();
                        string unique_filter = parFilterElements[0].Filter.Name;
                        List<CaltatraUpdateSystem.GraphElemFilter> graphElemFilters =
                            (from x in parFilterElements[0].Elements
                                select new CaltatraUpdateSystem.GraphElemFilter(x, unique_filter)).ToList();
                        // graphElementIds is kept parallel to graphElemFilters, so an index found
                        // in one selects the matching entry in the other; both lists must always
                        // be appended together.
                        List<int> graphElementIds = (from x in graphElemFilters
                            select x.Element.Id.IntegerValue).ToList();
                        // The seeding filter is removed so its elements are not counted a second
                        // time in the loop below.
                        parFilterElements.RemoveAt(0);
                        foreach (CaltatraUpdateSystem.ParFilterElement parFilterElement in parFilterElements)
                        {
                            List<Element> elements = parFilterElement.Elements;
                            string filterName = parFilterElement.Filter.Name;
                            foreach (Element passingElement in elements)
                            {
                                CaltatraUpdateSystem.GraphElemFilter graphElemFilter = null;
                                // For example, if filter A passes elements 10 and 11 and filter B
                                // passes 11 and 12, A seeds 10 and 11, B's 11 is found and gains
                                // B, and 12 is appended with B alone.
                                int index = graphElementIds.IndexOf(passingElement.Id.IntegerValue);
                                if (index != -1)
                                {
                                    graphElemFilter = graphElemFilters[index];
                                    graphElemFilter.UniqueFiltersId.Add(filterName);
                                }
                                else
                                {
                                    graphElemFilter = new CaltatraUpdateSystem.GraphElemFilter(passingElement, filterName);
                                    graphElemFilters.Add(graphElemFilter);
                                    graphElementIds.Add(passingElement.Id.IntegerValue);
                                }
                            }
                        }

                        if (graphElemFilters.Count > 0)
                        {
                            foreach (CaltatraUpdateSystem.GraphElemFilter elemFilter in graphElemFilters)
                            {
                                if (elemFilter.UniqueFiltersId.Count > 0)
                                {
                                    Parameter filtersParameter = elemFilter.Element.get_Parameter(guidFilters);
                                    // A fixed prefix is stripped from each filter name, and the
                                    // names are joined with "|" and enclosed in "|", so filters A
                                    // and B give "|A|B|".
                                    string filterNames = "|" + string.Join("|", from x in elemFilter.UniqueFiltersId
                                        select x.Replace("quavevia_", "")) + "|";
                                    // The value is rewritten only when it is unset or differs,
                                    // which avoids needless modifications to unchanged elements.
                                    if (filtersParameter.HasValue)
                                    {
                                        if (!filtersParameter.AsString().Equals(filterNames))
                                        {
                                            elemFilter.Element.get_Parameter(guidFilters).Set(filterNames);
                                        }
                                    }
                                    else
                                    {
                                        elemFilter.Element.get_Parameter(guidFilters).Set(filterNames);
                                    }
                                }
                                else
                                {
                                    // An entry without filter names has its parameter cleared.
                                    CaltatraParameter.ClearValueX(elemFilter.Element.get_Parameter(guidFilters));
                                }
                            }
                        }

                        // Elements that carried a value but pass none of the filters now have that
                        // stale value cleared.
                        foreach (Element elementWithFilters in elementsWithFilters)
                        {
                            if (graphElementIds.IndexOf(elementWithFilters.Id.IntegerValue) == -1)
                            {
                                CaltatraParameter.ClearValueX(elementWithFilters.get_Parameter(guidFilters));
                            }
                        }
                    }
                    else
                    {
                        // With no parameter filters in the document, every element still holding a
                        // value in McCm_Filters is cleared.
                        elementsWithFilters.ForEach(delegate(Element x)
                        {
                            Parameter filtersParameter = x.get_Parameter(guidFilters);
                            if (filtersParameter.HasValue)
                            {
                                CaltatraParameter.ClearValueX(filtersParameter);
                            }
                        });
                    }
                }
                catch
                {
                    // Both the transaction and the whole group are undone before the exception is
                    // rethrown, so a failed refresh leaves the model unchanged.
                    transaction.RollBack();
                    transactionGroup.RollBack();
                    throw;
                }

                try
                {
                    // The categories are resolved first, and the built-in category list is then
                    // rebuilt from them, so only categories that GetIdUniqueIdCategories returned
                    // are queried.
                    List<BuiltInCategory> builtInCategories = CaltatraUpdateSystem.GetIdUniqueIdBics();
                    List<Category> categories = CaltatraUpdateSystem.GetIdUniqueIdCategories(builtInCategories);
                    builtInCategories = (from x in categories
                        select (CaltatraBuiltInCategory.BuiltCategory(x))).ToList();
                    // This exclusion list stays empty, so UpdateParametersState receives no
                    // categories to exclude.
                    List<BuiltInCategory> builtInCategoriesExcludeSchedules = new List<BuiltInCategory>();
                    CaltatraUpdateSystem.CreateIdUniqueIdParameters(categories, false);
                    List<Element> elements = CaltatraDocument.GetElementsBy(activeDocument, builtInCategories).ToList();
                    // Elements nested in key schedules are added to the category elements, so they
                    // are updated in the same pass.
                    List<Element> keyScheduleElements = (from x in CaltatraDocument.GetViewKeySchedules(activeDocument)
                        from item in CaltatraElement.NestedElements(x)
                        select item).ToList();
                    elements.AddRange(keyScheduleElements);
                    CaltatraUpdateSystem.UpdateParametersState(elements, builtInCategoriesExcludeSchedules);
                }
                catch
                {
                    transaction.RollBack();
                    transactionGroup.RollBack();
                    throw;
                }

                try
                {
                    // Errors here are ignored, and the commit that follows still keeps the work
                    // done in the earlier phases.
                    CaltatraUpdateSystem.RefreshSystemParameters();
                }
                catch { }

                transaction.Commit();
            }

            // When a schedule is the active view, a separate transaction makes it show the
            // refreshed values.
            if (McDocument.ActiveDocument.ActiveView is ViewSchedule)
            {
                try
                {
                    using (Transaction scheduleTransaction = new Transaction(activeDocument, "Sync data"))
                    {
                        scheduleTransaction.Start();
                        ViewSchedule viewSchedule = McDocument.ActiveDocument.ActiveView as ViewSchedule;
                        bool showTitle = viewSchedule.Definition.ShowTitle;
                        // Hiding the title, regenerating and then restoring the title changes the
                        // schedule definition so that it refreshes; when the title is already
                        // hidden, only the regeneration takes place.
                        if (showTitle)
                        {
                            viewSchedule.Definition.ShowTitle = !showTitle;
                        }

                        activeDocument.Regenerate();
                        viewSchedule.Definition.ShowTitle = showTitle;
                        scheduleTransaction.Commit();
                    }
                }
                catch { }
            }

            // Assimilate merges every committed transaction into one undo entry named by the
            // group.
            transactionGroup.Assimilate();
        }
        /// <summary>
        /// Init Updater
        /// </summary>

        public static void InitUpdater(Document doc, UIApplication uiApp)
        {
            // A new instance is created on each call, but its constant GUID makes the registration
            // check below recognise an updater that is already registered.
            FiltersUpdater filtersUpdater = new FiltersUpdater(uiApp.ActiveAddInId);
            if (!UpdaterRegistry.IsUpdaterRegistered(filtersUpdater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(filtersUpdater);
            }

            // With no filters, the updater stays registered but gets no triggers, so Execute is
            // never invoked for this document.
            List<ElementFilter> filters = CaltatraUpdateSystem.mccm_IdUniqueId(doc);
            if (filters.Count <= 0)
            {
                return;
            }

            foreach (ElementFilter filter in filters)
            {
                // Addition triggers supply the ids returned by GetAddedElementIds in Execute.
                UpdaterRegistry.AddTrigger(filtersUpdater.GetUpdaterId(), filter,
                    Element.GetChangeTypeElementAddition());
            }

            foreach (ElementFilter filter in filters)
            {
                // The any-change triggers on the same filters supply the modified ids that Execute
                // uses to synchronise the level parameter.
                UpdaterRegistry.AddTrigger(filtersUpdater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
            }
        }
        /// <summary>
        /// Get guids system paramenters
        /// </summary>

        public static List<Guid> GetGuidSystemParameters()
        {
            // Each name is turned into a GUID in order, so the result's indices match the list
            // from GetNameSystemParameters.
            ParameterType parameterType = ParameterType.Text;
            List<Guid> guids = new List<Guid>();
            List<string> nameSystemParameters = GetNameSystemParameters();
            foreach (string name in nameSystemParameters)
            {
                guids.Add(McString.GetGuid(name, parameterType));
            }

            return guids;
        }
        /// <summary>
        /// Get name system paramenters
        /// </summary>

        public static List<string> GetNameSystemParameters()
        {
            // The order of these names is relied on by Execute, which reads the GUIDs by index 0,
            // 1 and 2.
            return new List<string> { "Id", "UniqueId", "Level" };
        }
    }
}
