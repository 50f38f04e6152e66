/*
 * Keeps a set of text shared parameters in step with live model data: "ToRoom"/"FromRoom" and
 * "Host" on doors and windows, "Room" on family instances, "Walls" on rooms, and
 * "Id"/"UniqueId"/"Level" on elements of categories that accept bound parameters. Every creation
 * helper first checks whether its GUIDs are already shared parameters and, only if one is missing,
 * builds McParameter definitions and hands them to McParameter.Create. The refresh and update
 * methods call those helpers before writing values, and the writes only set a parameter when the
 * stored text differs. The filter builders look up the matching SharedParameterElement in a given
 * Document and return ElementFilter objects keyed on it. Exceptions are caught per element or per
 * creation batch, so one failure does not stop the rest.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;
using System.Linq;

#region Classic functions
namespace Quavevia.Revit.DB
{
    internal static partial class CaltatraUpdateSystem
    {
        /// <summary>
        /// Collects non-type elements of the active document that belong to the filter's categories
        /// and, when the filter carries an element filter, also pass that rule; if enumerating the
        /// collector throws, an empty list is returned instead.
        /// </summary>
        internal static List<Element> GetElements(ParameterFilterElement filter)
        {
            var doc = McDocument.ActiveDocument;
            var collector = new FilteredElementCollector(doc);
            collector.WhereElementIsNotElementType();
            var f_categories = new ElementMulticategoryFilter(filter.GetCategories());
            collector.WherePasses(f_categories);
            if (filter.GetElementFilter() != null)
                collector.WherePasses(filter.GetElementFilter());
            try
            {
                return collector.ToElements().ToList();
            }
            catch { }
            return new List<Element>();
        }
        #region Rooms
        /// <summary>
        /// Pairs a parameter filter with the elements it matched when this object was built;
        /// Elements is a snapshot and is not recomputed later.
        /// </summary>
        public class ParFilterElement
        {
            public ParameterFilterElement Filter { get; }

            public List<Element> Elements { get; }

            public ParFilterElement(ParameterFilterElement filter)
            {
                Filter = filter;
                Elements = CaltatraUpdateSystem.GetElements(filter);
            }
        }
        /// <summary>
        /// Ensures the room-related parameters exist and returns one multicategory filter covering
        /// doors, windows and rooms, or an empty list when the "ToRoom" shared parameter still
        /// cannot be found. Only parameter_to is looked up again after creation, so the result
        /// depends on "ToRoom" alone.
        /// </summary>
        internal static List<ElementFilter> mccm_Rooms(Document doc)
        {
            var type = ParameterType.Text;
            var guid_to = McString.GetGuid("ToRoom", type);
            var guid_from = McString.GetGuid("FromRoom", type);

            var parameter_to = doc.GetParametersShared().FirstOrDefault(x => x.GuidValue.ToString().Equals(guid_to.ToString()));
            var parameter_from = doc.GetParametersShared().FirstOrDefault(x => x.GuidValue.ToString().Equals(guid_from.ToString()));

            // The non-short-circuit | evaluates both null checks; a missing "ToRoom" or "FromRoom"
            // triggers creation of both.
            if (parameter_to == null | parameter_from == null)
            {
                CreateRoomsParameters();
                parameter_to = doc.GetParametersShared().FirstOrDefault(x => x.GuidValue.ToString().Equals(guid_to.ToString()));
            }
            // Runs on every call, so the "Walls" parameter on rooms is ensured even when the room
            // parameters already existed.
            CreateRoomNestedParameters();
            if (parameter_to != null)
            {
                var categories = new List<BuiltInCategory>();
                categories.Add(BuiltInCategory.OST_Doors);
                categories.Add(BuiltInCategory.OST_Windows);
                categories.Add(BuiltInCategory.OST_Rooms);

                var f_categories = new ElementMulticategoryFilter(categories);
                var f_rooms = new List<ElementFilter>(){ f_categories };
                return f_rooms;
            }
            return new List<ElementFilter>();
        }
        /// <summary>
        /// Defines a "Host" text parameter for doors and windows in the materials group; the nested
        /// loops produce one definition per category and name pair, here 2 categories × 1 name = 2
        /// definitions.
        /// </summary>
        internal static void CreateHostParameter()
        {
            var categories = new List<BuiltInCategory>();
            categories.Add(BuiltInCategory.OST_Doors);
            categories.Add(BuiltInCategory.OST_Windows);

            var type = ParameterType.Text;
            var guid_host = McString.GetGuid("Host", type);

            var parameter_names = new List<string> { "Host" };
            // Skips creation entirely when the "Host" GUID is already a shared parameter, so
            // repeated calls do not redefine it.
            if (!guid_host.IsSharedParameter())
            {
                try
                {
                    var parameters = new List<McParameter>();
                    foreach (var cat in categories)
                    {
                        foreach (var parameter_name in parameter_names)
                        {
                            var p = new McParameter(parameter_name, cat, type, true, BuiltInParameterGroup.PG_MATERIALS, false, "Quavevia: ");
                            p.HideWhenNoValue = true;
                            p.VariesAcrossGroups = true;
                            parameters.Add(p);
                        }
                    }
                    McParameter.Create(parameters, false);
                }
                catch { }
            }
        }
        /// <summary>
        /// Defines "ToRoom" and "FromRoom" for doors and windows in the energy analysis group: 2
        /// categories × 2 names gives 4 definitions, all submitted together.
        /// </summary>
        internal static void CreateRoomsParameters()
        {
            var categories = new List<BuiltInCategory>();
            categories.Add(BuiltInCategory.OST_Doors);
            categories.Add(BuiltInCategory.OST_Windows);

            var type = ParameterType.Text;
            var guid_to = McString.GetGuid("ToRoom", type);
            var guid_from = McString.GetGuid("FromRoom", type);

            var parameter_names = new List<string> { "ToRoom", "FromRoom" };
            // If either GUID is missing the whole set of four is submitted, including any that
            // already exist.
            if (!guid_to.IsSharedParameter() | !guid_from.IsSharedParameter())
            {
                try
                {
                    var parameters = new List<McParameter>();
                    foreach (var cat in categories)
                    {
                        foreach (var parameter_name in parameter_names)
                        {
                            var p = new McParameter(parameter_name, cat, type, true, BuiltInParameterGroup.PG_ENERGY_ANALYSIS, false, "Quavevia: ");
                            p.HideWhenNoValue = true;
                            p.VariesAcrossGroups = true;
                            parameters.Add(p);
                        }
                    }
                    McParameter.Create(parameters, false);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Defines a single "Room" parameter bound to every category returned by GetIdUniqueIdBics
        /// except doors and windows, which receive "ToRoom"/"FromRoom" instead; the definition uses
        /// BuiltInCategory.INVALID because the category list goes to the Create overload
        /// separately.
        /// </summary>
        internal static void CreateRoomParameter()
        {
            var type = ParameterType.Text;
            var categories = GetIdUniqueIdCategories(CaltatraUpdateSystem.GetIdUniqueIdBics()
                .Where(x => x != BuiltInCategory.OST_Doors && x != BuiltInCategory.OST_Windows).ToList());
            var guid_room = McString.GetGuid("Room", type);

            var parameter_names = new List<string> { "Room" };
            if (!guid_room.IsSharedParameter())
            {
                try
                {
                    var parameters = new List<McParameter>();
                    foreach (var parameter_name in parameter_names)
                    {
                        var p = new McParameter(parameter_name, BuiltInCategory.INVALID, type, true, BuiltInParameterGroup.PG_ENERGY_ANALYSIS, false, "Quavevia: ");
                        p.HideWhenNoValue = true;
                        p.VariesAcrossGroups = true;
                        parameters.Add(p);
                    }
                    McParameter.Create(parameters, categories, false);

                }
                catch { }
            }
        }
        /// <summary>
        /// Defines a "Walls" text parameter on the rooms category only, with no specific parameter
        /// group.
        /// </summary>
        internal static void CreateRoomNestedParameters()
        {
            var categories = new List<BuiltInCategory>();
            categories.Add(BuiltInCategory.OST_Rooms);
            var type = ParameterType.Text;
            var guid_host = McString.GetGuid("Walls", type);

            var parameter_names = new List<string> { "Walls" };
            if (!guid_host.IsSharedParameter())
            {
                try
                {
                    var parameters = new List<McParameter>();
                    foreach (var cat in categories)
                    {
                        foreach (var parameter_name in parameter_names)
                        {
                            var p = new McParameter(parameter_name, cat, type, true, BuiltInParameterGroup.INVALID, false, "Quavevia: ");
                            p.HideWhenNoValue = true;
                            p.VariesAcrossGroups = true;
                            parameters.Add(p);
                        }
                    }
                    McParameter.Create(parameters, false);
                }
                catch { }
            }
        }
        /// <summary>
        /// Runs three passes over the active document: door and window FamilyInstances get their
        /// to/from room names, every FamilyInstance gets its room name, and the door and window
        /// list is reused to write each host's name. Each pass creates its parameters only when it
        /// has elements to write to.
        /// </summary>
        internal static void RefreshSystemParameters()
        {
            var type = ParameterType.Text;
            var doc = McDocument.ActiveDocument;

            var categories = new List<BuiltInCategory> { BuiltInCategory.OST_Doors, BuiltInCategory.OST_Windows };
            var elements = doc.GetElementsBy(categories).Where(x => x is FamilyInstance).Cast<FamilyInstance>().ToList();
            if (elements.Count > 0)
            {
                CreateRoomsParameters();
                var guid_to = McString.GetGuid("ToRoom", type);
                var guid_from = McString.GetGuid("FromRoom", type);


                foreach (var element in elements)
                {
                    // Elements that are no longer valid or not editable are skipped; any exception
                    // while writing one element is swallowed so the loop continues with the next.
                    if (element.IsValidObject && element.IsEditable())
                    {
                        try
                        {
                            var parameter_to = element.get_Parameter(guid_to);
                            var parameter_from = element.get_Parameter(guid_from);
                            if (parameter_to != null && !parameter_to.IsReadOnly)
                            {
                                var room = element.ToRoom;
                                if (room != null)
                                {
                                    // Writing only on a differing value avoids modifying elements
                                    // whose stored name already matches; a missing room clears the
                                    // parameter instead of leaving a stale name.
                                    if (parameter_to.HasValue)
                                    {
                                        if (!parameter_to.AsString().Equals(room.GetName()))
                                            parameter_to.Set(room.GetName());
                                    }
                                    else parameter_to.Set(room.GetName());
                                }
                                else parameter_to.ClearValueX();
                            }
                            if (parameter_from != null && !parameter_from.IsReadOnly)
                            {
                                var room = element.FromRoom;
                                if (room != null)
                                {
                                    if (parameter_from.HasValue)
                                    {
                                        if (!parameter_from.AsString().Equals(room.GetName()))
                                            parameter_from.Set(room.GetName());
                                    }
                                    else

                                        parameter_from.Set(room.GetName());
                                }
                                else parameter_from.ClearValueX();
                            }
                        }
                        catch { }
                    }
                }
            }
            // This query includes doors and windows again, since they are FamilyInstances too;
            // where "Room" is not bound to their categories, get_Parameter returns null and the
            // null check skips them.
            var elements_room = doc.GetElementsBy(typeof(FamilyInstance)).Where(x => x is FamilyInstance).Cast<FamilyInstance>().ToList();
            if (elements_room.Count > 0)
            {
                CreateRoomParameter();
                var guid_room = McString.GetGuid("Room", type);
                foreach (var element in elements_room)
                {
                    if (element.IsValidObject && element.IsEditable())
                    {
                        try
                        {
                            var parameter = element.get_Parameter(guid_room);
                            if (parameter != null && !parameter.IsReadOnly)
                            {
                                var room = element.Room;
                                if (room != null)
                                {
                                    if (parameter.HasValue)
                                    {
                                        if (!parameter.AsString().Equals(room.GetName()))
                                            parameter.Set(room.GetName());
                                    }
                                    else parameter.Set(room.GetName());
                                }
                                else parameter.ClearValueX();
                            }

                        }
                        catch { }
                    }
                }
            }
            // Reuses the door and window list from the first pass rather than querying the
            // document a second time.
            if (elements.Count > 0)
            {
                CreateHostParameter();
                var guid_host = McString.GetGuid("Host", type);
                foreach (var element in elements)
                {
                    if (element.IsValidObject && element.IsEditable())
                    {
                        try
                        {
                            var parameter = element.get_Parameter(guid_host);
                            if (parameter != null && !parameter.IsReadOnly)
                            {
                                // The host is read as an Element, so a missing host gives null and
                                // the "Host" value is cleared; otherwise the host's Name is
                                // stored.
                                var host = element.Host as Element;
                                if (host != null)
                                {
                                    if (parameter.HasValue)
                                    {
                                        if (!parameter.AsString().Equals(host.Name))
                                            parameter.Set(host.Name);
                                    }
                                    else parameter.Set(host.Name);
                                }
                                else parameter.ClearValueX();
                            }

                        }
                        catch { }
                    }
                }
            }

        }
        /// <summary>
        /// Writes the element id as text, its UniqueId and its level name into the parameters
        /// identified by the given GUIDs, touching each only when its value differs. For an element
        /// whose Id.IntegerValue is 12345, the id parameter ends up holding "12345". Any exception
        /// is logged with the element link and its category rather than rethrown.
        /// </summary>
        internal static void SetIdUniqueId(this Element el, Guid guid, Guid guid_unique, Guid guid_level, Guid guid_elev_top, Guid guid_elev_bottom)
        {
            if (el.IsValidObject && el.IsEditable())
            {
                // load parameters
                try
                {
                    var parameter = el.get_Parameter(guid);
                    if (parameter != null && !parameter.IsReadOnly)
                    {
                        var value = el.Id.IntegerValue.ToString();
                        if (parameter.HasValue)
                        {
                            if (!parameter.AsString().Equals(value))
                                parameter.Set(value);
                        }
                        else parameter.Set(value);
                    }

                    parameter = el.get_Parameter(guid_unique);
                    if (parameter != null && !parameter.IsReadOnly)
                    {
                        var value = el.UniqueId;
                        if (parameter.HasValue)
                        {
                            if (!parameter.AsString().Equals(value))
                                parameter.Set(value);
                        }
                        else parameter.Set(value);
                    }
                    #region Levels
                    var levelName = el.GetLevelName();
                    parameter = el.get_Parameter(guid_level);
                    if (parameter != null && !parameter.IsReadOnly)
                    {
                        // Writes when the parameter is unset or differs from the current level
                        // name; an empty level name clears the parameter instead of storing empty
                        // text.
                        if (!parameter.HasValue || parameter.AsString() != levelName)
                        {
                            if (levelName == "")
                                parameter.ClearValueX();
                            else parameter.Set(levelName);
                        }
                    }
                    #endregion
                }
                catch (Exception)
                {
                    // The log entry joins the element link, its built-in category and NLogU.Get()
                    // with colons.
                    NLogU.SetLogger(el.ToIdLink() + ":" + el.BuiltCategory().ToString() + ":" + NLogU.Get());
                }
            }
        }
        #endregion
        #region Categories Filter
        /// <summary>
        /// Returns two parameter filters on the "Id" shared parameter, one matching elements with
        /// no value and one matching elements with a value. If the parameter is absent it creates
        /// Id, UniqueId and Level for all bound categories inside a transaction and looks again; if
        /// it is still missing, an empty list is returned.
        /// </summary>
        internal static List<ElementFilter> mccm_IdUniqueId(Document doc)
        {
            var type = ParameterType.Text;
            var guid = McString.GetGuid("Id", type);
            var parameter = doc.GetParametersShared().FirstOrDefault(x => x.GuidValue.ToString().Equals(guid.ToString()));
            if (parameter == null)
            {
                CreateIdUniqueIdParameters(GetIdUniqueIdCategories(CaltatraUpdateSystem.GetIdUniqueIdBics()), true);
                parameter = doc.GetParametersShared().FirstOrDefault(x => x.GuidValue.ToString().Equals(guid.ToString()));
            }
            if (parameter != null)
            {
                var f_empty = new ElementParameterFilter(new HasNoValueFilterRule(parameter.Id));
                var f_filled = new ElementParameterFilter(new HasValueFilterRule(parameter.Id));
                var f_idUniqueId = new List<ElementFilter>() { f_empty, f_filled };
                return f_idUniqueId;
            }
            return new List<ElementFilter>();

        }
        /// <summary>
        /// Creates "Id", "UniqueId" and "Level" as text parameters in the data group, bound to the
        /// given categories; isUseTransaction is passed through to McParameter.Create.
        /// </summary>
        internal static void CreateIdUniqueIdParameters(List<Category> categories, bool isUseTransaction)
        {
            var type = ParameterType.Text;

            // The returned list must hold at least three GUIDs in Id, UniqueId, Level order,
            // matching parameter_names; these indexes sit outside the try block, so a shorter list
            // throws to the caller.
            var guids = UpdateProperties.GetGuidSystemParameters();
            var guid_id = guids[0];
            var guid_uniqueId = guids[1];
            var guid_level = guids[2];

            var parameter_names = new List<string> { "Id", "UniqueId", "Level" };

            // A missing GUID among any of the three causes all three definitions to be submitted.
            if (!guid_id.IsSharedParameter() | !guid_uniqueId.IsSharedParameter() | !guid_level.IsSharedParameter())
            {
                try
                {
                    var parameters = new List<McParameter>();
                    foreach (var parameter_name in parameter_names)
                    {
                        var p = new McParameter(parameter_name, BuiltInCategory.INVALID, type, true, BuiltInParameterGroup.PG_DATA, false, "Quavevia: ");
                        p.HideWhenNoValue = true;
                        p.VariesAcrossGroups = true;
                        parameters.Add(p);
                    }
                    McParameter.Create(parameters, categories, isUseTransaction);
                }
                catch { }
            }
        }


        /// <summary>
        /// Starts from the categories that allow bound parameters and removes ten categories, such
        /// as levels, views, sheets, grids, links and schedules, leaving the categories that
        /// receive the Id, UniqueId and Level parameters.
        /// </summary>
        internal static List<BuiltInCategory> GetIdUniqueIdBics()
        {
            return CaltatraBuiltInCategory.AllowsBoundParameters().Where(x =>
                    x != BuiltInCategory.OST_Levels
                    && x != BuiltInCategory.OST_Materials
                    && x != BuiltInCategory.OST_Views
                    && x != BuiltInCategory.OST_SectionBox
                    && x != BuiltInCategory.OST_Sheets
                    && x != BuiltInCategory.OST_Grids
                    && x != BuiltInCategory.OST_GridChains
                    && x != BuiltInCategory.OST_ProjectInformation
                    && x != BuiltInCategory.OST_RvtLinks
                    && x != BuiltInCategory.OST_Schedules).ToList();
        }
        /// <summary>
        /// Converts each built-in category to a Category and keeps only those that exist and allow
        /// bound parameters; a conversion that throws drops just that category.
        /// </summary>
        internal static List<Category> GetIdUniqueIdCategories(List<BuiltInCategory> bics)
        {
            var lst = new List<Category>();
            foreach (var bic in bics)
            {
                try
                {
                    if (bic.ToCategory() != null)
                    {
                        var category = bic.ToCategory();
                        if (category.AllowsBoundParameters) lst.Add(category);
                    }
                }
                catch { }
            }
            return lst;
        }
        #endregion
        /// <summary>
        /// Reads the room's ROOM_NAME built-in parameter as a string.
        /// </summary>
        internal static string GetName(this Room room)
        {
            return room.get_Parameter(BuiltInParameter.ROOM_NAME).AsString();
        }
    }
}
#endregion
#region Filter Functions
namespace Quavevia.Revit.DB
{
    internal static partial class CaltatraUpdateSystem
    {
        /// <summary>
        /// Returns a has-value filter on the "McCm_Filters" shared parameter, or null when the
        /// document has no such parameter; unlike the other builders it does not create it, so
        /// callers must handle null.
        /// </summary>
        internal static ElementFilter mccm_FiltersGetElementFilterBase(Document doc)
        {
            var type = ParameterType.Text;
            var guid = McString.GetGuid("McCm_Filters", type);

            var parameter = doc.GetParametersShared().FirstOrDefault(x => x.GuidValue.ToString().Equals(guid.ToString()));
            if (parameter != null)
            {
                return new ElementParameterFilter(new HasValueFilterRule(parameter.Id));
            }
            return null;
        }
        /// <summary>
        /// Always returns the "McCm_Filters" GUID through the out argument, even when no matching
        /// SharedParameterElement exists and null is returned.
        /// </summary>
        internal static SharedParameterElement mccm_FiltersGetGuidAndParameter(Document doc, out Guid guid)
        {
            var type = ParameterType.Text;
            var guid0 = McString.GetGuid("McCm_Filters", type);
            guid = guid0;
            return doc.GetParametersShared().FirstOrDefault(x => x.GuidValue.ToString().Equals(guid0.ToString()));
        }
        /// <summary>
        /// Creates "McCm_Filters" once, bound to all categories that allow bound parameters, with
        /// an empty name prefix and hidden when empty.
        /// </summary>
        public static void CreateMcCm_Filters(bool IsUseTransaction)
        {
            var type = ParameterType.Text;
            var guid = McString.GetGuid("McCm_Filters", type);
            if (!guid.IsSharedParameter())
            {
                var p = new McParameter("McCm_Filters", BuiltInCategory.INVALID, type, true, BuiltInParameterGroup.INVALID, false, "");
                p.HideWhenNoValue = true;
                McParameter.Create(new List<McParameter>() { p }, CaltatraBuiltInCategory.AllowsBoundParametersCategories(), IsUseTransaction);
            }
        }
        /// <summary>
        /// Writes Id, UniqueId and Level into each element via SetIdUniqueId, skipping elements
        /// whose built-in category is in lst_exclude; a null exclusion list excludes nothing.
        /// Nothing is written unless the Id or UniqueId GUID is already a shared parameter.
        /// </summary>
        public static void UpdateParametersState(List<Element> lst_elems, List<BuiltInCategory> lst_exclude)
        {
            Document doc = McDocument.ActiveDocument;
            var type = ParameterType.Text;

            var guids = UpdateProperties.GetGuidSystemParameters();
            var guid_id = guids[0];
            var guid_uniqueId = guids[1];
            var guid_level = guids[2];
            // The elevation GUIDs are passed to SetIdUniqueId together with the others.
            var guid_topElevation = McString.GetGuid("ElevationTop", type);
            var guid_botElevation = McString.GetGuid("ElevationBottom", type);
            if (guid_id.IsSharedParameter() | guid_uniqueId.IsSharedParameter())
            {
                foreach (var el in lst_elems)
                {
                    if (lst_exclude != null && lst_exclude.Contains(el.BuiltCategory())) continue;
                    el.SetIdUniqueId(guid_id, guid_uniqueId, guid_level, guid_topElevation, guid_botElevation);
                }
            }

        } 
        #region GraphElemFilter
        /// <summary>
        /// Links an element to the unique ids of the filters that refer to it; one constructor
        /// seeds the list with a single id, the other starts it empty, and the list can be replaced
        /// through its setter.
        /// </summary>
        public class GraphElemFilter
        {
            public Element Element { get; }
            public List<string> UniqueFiltersId { get; set; }
            public GraphElemFilter(Element el, string uniqueId)
            {
                Element = el;
                UniqueFiltersId = new List<string> { uniqueId };
            }
            public GraphElemFilter(Element el)
            {
                Element = el;
                UniqueFiltersId = new List<string>();
            }

        } 
        #endregion
    }
}

#endregion
