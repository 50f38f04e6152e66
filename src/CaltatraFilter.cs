/*
 * Builds and serves a process-wide table of McRevitButton entries, keyed by category name strings,
 * so callers can find the button record for a Revit category. ToStringMcBuilt turns a Revit
 * BuiltInCategory into such a key. It swaps five specific categories for names from the nested
 * CaltatraBuiltInCategory enum and leaves every other category as its own enum name. GetButton
 * looks a key up, optionally also matching the element type, and calls GetButtons first whenever
 * the static list is empty. GetButtons fills the list once, in a fixed order, and afterwards hands
 * back that same list, so insertion order decides which of several entries sharing a key a
 * key-only lookup returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public static class CaltatraFilter
    {
        /// <summary>
        /// Shared cache that every lookup reads. It starts empty and is filled by GetButtons on
        /// first use. It is public and returned by reference, so anything added or removed through
        /// it changes what later lookups find. Its order matters because lookups take the first
        /// match.
        /// </summary>
        public static List<McRevitButton> buttons = new List<McRevitButton>();

        /// <summary>
        /// Extra key names used where a Revit category is rewritten or has no BuiltInCategory of
        /// its own. Only the member names matter, since every use goes through ToString to produce
        /// a key string.
        /// </summary>
        public enum CaltatraBuiltInCategory
        {
            /// <summary>
            /// Produced by ToStringMcBuilt for OST_MassWallPanel. No entry in GetButtons' table
            /// carries this key, so GetButton for it returns null.
            /// </summary>
            OST_MassConceptual,
            /// <summary>
            /// Produced for OST_WallsDefault and used directly as the key of the curtain-wall entry
            /// in GetButtons. A lookup built from OST_WallsDefault therefore lands on that entry,
            /// not on the plain wall entry.
            /// </summary>
            OST_CurtainWalls,
            /// <summary>
            /// No Revit category maps to this name in ToStringMcBuilt. The only entry keyed by it
            /// is added directly in GetButtons, and its Name is later read while building the
            /// analytical-openings label.
            /// </summary>
            OST_Openings,

            /// <summary>
            /// Produced for OST_ScheduleViewParamGroup. As with OST_ViewSchedulesKey below, no
            /// entry in the table uses this key, so a lookup for it yields null.
            /// </summary>
            OST_ViewSchedules,
            /// <summary>
            /// Текст в спецификациях
            /// </summary>
            OST_ViewSchedulesKey,
            /// <summary>
            /// Produced for OST_GbXMLOpenings and used directly as the key of the
            /// analytical-openings entry in GetButtons.
            /// </summary>
            OST_AnalyticalOpenings
        }
        /// <summary>
        /// Extension method that yields the lookup key for a category. It compares the category
        /// against five fixed values in turn and returns the matching custom enum name. Anything
        /// else falls through to the category's own enum name. Example: OST_GbXMLOpenings gives
        /// "OST_AnalyticalOpenings", while OST_Doors gives "OST_Doors". Keys in GetButtons are
        /// built with this method, so lookups should use it as well.
        /// </summary>
        public static string ToStringMcBuilt(this Autodesk.Revit.DB.BuiltInCategory bip)
        {
            // Each check uses Equals on the enum, so the match is on the category value itself.
            // Order only matters for speed, because each category can match at most one branch.
            if (bip.Equals(Autodesk.Revit.DB.BuiltInCategory.OST_WallsDefault))
            {
                return CaltatraFilter.CaltatraBuiltInCategory.OST_CurtainWalls.ToString();
            }
            if (bip.Equals(Autodesk.Revit.DB.BuiltInCategory.OST_MassWallPanel))
            {
                return CaltatraFilter.CaltatraBuiltInCategory.OST_MassConceptual.ToString();
            }
            if (bip.Equals(Autodesk.Revit.DB.BuiltInCategory.OST_ScheduleViewParamGroup))
            {
                return CaltatraFilter.CaltatraBuiltInCategory.OST_ViewSchedules.ToString();
            }
            if (bip.Equals(Autodesk.Revit.DB.BuiltInCategory.OST_KeynoteTags))
            {
                return CaltatraFilter.CaltatraBuiltInCategory.OST_ViewSchedulesKey.ToString();
            }
            if (bip.Equals(Autodesk.Revit.DB.BuiltInCategory.OST_GbXMLOpenings))
            {
                return CaltatraFilter.CaltatraBuiltInCategory.OST_AnalyticalOpenings.ToString();
            }
            // Default path: the standard enum name. Most categories in the button table are keyed
            // this way.
            return bip.ToString();
        }

        /// <summary>
        /// Key-only lookup. Callers pass a string from ToStringMcBuilt, or a
        /// CaltatraBuiltInCategory name, as the key.
        /// </summary>
        public static McRevitButton GetButton(string Bic)
        {
            // Lazy fill. The first lookup in the process builds the whole table. After that, the
            // count is above zero and the table is never rebuilt.
            if (buttons.Count == 0)
            {
                GetButtons();
            }
            // Returns the earliest entry whose key matches, or null if none does. Callers must
            // handle null. Where a key appears twice, as OST_DetailComponents and
            // OST_SpecialityEquipment do, this returns the first one added. The type-aware
            // overload is needed to reach the other.
            return buttons.Where(x => x.BuiltInCategoryString == Bic).FirstOrDefault();
        }
        /// <summary>
        /// Lookup that also matches on element type, for keys registered more than once with
        /// different element types.
        /// </summary>
        public static McRevitButton GetButton(string Bic, Type type)
        {
            if (buttons.Count == 0)
            {
                GetButtons();
            }
            // The type is compared as the string from Type.ToString(), which is the full type
            // name, such as "Autodesk.Revit.DB.Wall". The button's Type must hold that same text.
            // A null type throws here once the list has entries. With the two OST_DetailComponents
            // entries, passing typeof(CurveElement) returns the second entry instead of the first.
            return buttons.Where(x => x.BuiltInCategoryString == Bic & x.Type == type.ToString()).FirstOrDefault();
        }
        /// <summary>
        /// Builds the table on its first real call and returns the shared list every time. Entries
        /// are appended in a fixed sequence that later lookups depend on. The list is not copied on
        /// return.
        /// </summary>
        public static List<McRevitButton> GetButtons()
        {
            // Any entry already present, from whatever source, is treated as the complete table,
            // and population is skipped.
            if (buttons.Count > 0)
            {
                return buttons;
            }
            // Reaching this point means the list was empty, so the whole block below runs exactly
            // once per empty state.
            if (buttons.Count == 0)
            {
                // Entries come in three argument shapes. The first is key, two strings, two
                // integers, element type and discipline, as here. The second is key, label from
                // McLanguage, resource from McFilters, element type and discipline. The third is
                // key, label, the same two strings and two integers, element type and discipline.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Walls.ToStringMcBuilt(), "Architecture", "build_rac", 0, -1, typeof(Autodesk.Revit.DB.Wall), McDiscipline.Architecture));
                // Second shape: the label comes from McLanguage.GetButton and the resource from
                // McFilters, with no string and integer arguments.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_StackedWalls.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Stacked_Walls), Quavevia.Revit.DB.Resources.McFilters.Filters_StackedWalls_32, typeof(Autodesk.Revit.DB.Wall), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Doors.ToStringMcBuilt(), "Architecture", "build_rac", 1, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Windows.ToStringMcBuilt(), "Architecture", "build_rac", 2, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Architecture));
                // Third shape: an explicit label from McLanguage, followed by the same string and
                // integer arguments as the first shape.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Generic_Model), "Systems", "model_rme", 0, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Other));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns.ToStringMcBuilt(), "Architecture", "build_rac", 5, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Architecture_Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Columns.ToStringMcBuilt(), "Architecture", "build_rac", 5, 1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Roofs.ToStringMcBuilt(), "Architecture", "build_rac", 6, -1, typeof(Autodesk.Revit.DB.FootPrintRoof), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_RoofSoffit.ToStringMcBuilt(), "Architecture", "build_rac", 6, 4, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Fascia.ToStringMcBuilt(), "Architecture", "build_rac", 6, 5, typeof(Autodesk.Revit.DB.Architecture.Fascia), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Gutter.ToStringMcBuilt(), "Architecture", "build_rac", 6, 6, typeof(Autodesk.Revit.DB.Architecture.Gutter), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Ceilings.ToStringMcBuilt(), "Architecture", "build_rac", 7, -1, typeof(Autodesk.Revit.DB.Ceiling), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Floors.ToStringMcBuilt(), "Architecture", "build_rac", 8, -1, typeof(Autodesk.Revit.DB.Floor), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_EdgeSlab.ToStringMcBuilt(), "Architecture", "build_rac", 8, 4, typeof(Autodesk.Revit.DB.SlabEdge), McDiscipline.Architecture_Structure));
                // Keyed directly by the custom OST_CurtainWalls name. It shares the Wall element
                // type with the plain wall and structural wall entries, so these are told apart by
                // key alone.
                buttons.Add(new McRevitButton(CaltatraFilter.CaltatraBuiltInCategory.OST_CurtainWalls.ToString(), "Architecture", "build_rac", 9, -1, typeof(Autodesk.Revit.DB.Wall), McDiscipline.Architecture));
                // Keyed by the plain ToString name rather than through ToStringMcBuilt, as are
                // several entries further down.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_CurtainWallPanels.ToString(), McLanguage.GetButton(Quavevia.Revit.DB.Resources .McFilters.Curtain_Panel), Quavevia.Revit.DB.Resources.McFilters.Панель_витража , typeof(Autodesk.Revit.DB.Panel), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_CurtainWallMullions.ToStringMcBuilt(), "Architecture", "build_rac", 11, -1, typeof(Autodesk.Revit.DB.Mullion), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_StairsRailing.ToStringMcBuilt(), "Architecture", "circulation_shr", 0, -1, typeof(Autodesk.Revit.DB.Architecture.Railing), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Ramps.ToStringMcBuilt(), "Architecture", "circulation_shr", 1, -1, typeof(Autodesk.Revit.DB.Element), McDiscipline.Architecture_Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Stairs.ToStringMcBuilt(), "Architecture", "circulation_shr", 2, -1, typeof(Autodesk.Revit.DB.Architecture.Stairs), McDiscipline.Architecture_Structure));
                // Uses McLanguage.Get rather than McLanguage.GetButton for its label, as the stair
                // run, stair support and opening entries also do.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_StairsLandings.ToStringMcBuilt(), McLanguage.Get(Quavevia.Revit.DB.Resources.McFilters.Stairs_Landing), Quavevia.Revit.DB.Resources.McFilters.Filters_Landing_32, typeof(Autodesk.Revit.DB.Architecture.StairsLanding), McDiscipline.Architecture_Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_StairsRuns.ToStringMcBuilt(), McLanguage.Get(Quavevia.Revit.DB.Resources.McFilters.Stair_Run), "Architecture", "circulation_shr", 2, -1, typeof(Autodesk.Revit.DB.Architecture.StairsRun), McDiscipline.Architecture_Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_StairsSupports.ToStringMcBuilt(), McLanguage.Get(Quavevia.Revit.DB.Resources.McFilters.Stair_Support), Quavevia.Revit.DB.Resources.McFilters.Filters_Support_32, typeof(Autodesk.Revit.DB.Element), McDiscipline.Architecture_Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Rooms.ToStringMcBuilt(), "Architecture", "roomarea_shr", 0, -1, typeof(Autodesk.Revit.DB.Architecture.Room), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_RoomSeparationLines.ToStringMcBuilt(), "Architecture", "roomarea_shr", 1, -1, typeof(Autodesk.Revit.DB.CurveElement), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Areas.ToStringMcBuilt(), "Architecture", "roomarea_shr", 3, -1, typeof(Autodesk.Revit.DB.Area), McDiscipline.Architecture));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_AreaSchemeLines.ToStringMcBuilt(), "Architecture", "roomarea_shr", 4, -1, typeof(Autodesk.Revit.DB.CurveElement), McDiscipline.Architecture));
                // The opening entry must be added before the analytical-openings entry further
                // down. That later line looks this entry up and reads its Name. If this entry were
                // missing or came later, the lookup would return null and reading Name would throw
                // NullReferenceException.
                buttons.Add(new McRevitButton(CaltatraBuiltInCategory.OST_Openings.ToString(), McLanguage.Get(Quavevia.Revit.DB.Resources.McFilters.Opening), Quavevia.Revit.DB.Resources.McFilters.Filters_Opening_32, typeof(Autodesk.Revit.DB.Opening), McDiscipline.Architecture_Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Parts.ToString(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Parts), "Modify", "create_shr", 3, -1, typeof(Autodesk.Revit.DB.Part), McDiscipline.Architecture_Structure));
                // OST_DetailComponents is registered twice, here with FamilyInstance and next with
                // CurveElement. A key-only lookup returns this FamilyInstance entry. Only the
                // type-aware overload reaches the CurveElement one.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_DetailComponents.ToString(), "Annotate", "detail_shr", 2, 0, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Annotate));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_DetailComponents.ToString(), "Annotate", "detail_shr", 2, 1, typeof(Autodesk.Revit.DB.CurveElement), McDiscipline.Annotate));
                // Model groups use the third shape with a localized label. Detail groups, further
                // down, use the first shape under their own key.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_IOSModelGroups.ToString(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Group), "Modify", "create_shr", 1, -1, typeof(Autodesk.Revit.DB.Group), McDiscipline.Other));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Grids.ToString(), "Architecture", "datum_shr", 1, -1, typeof(Autodesk.Revit.DB.Grid), McDiscipline.Annotate));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_PlumbingFixtures.ToStringMcBuilt(), "Systems", "piping_rme", 7, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Piping));
                // First of two OST_SpecialityEquipment entries. This one is typed as Element and
                // the later one as FamilyInstance. Both are tagged Duct, and a key-only lookup
                // returns this one.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_SpecialityEquipment.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Speciality_Equipment), Quavevia.Revit.DB.Resources.McFilters.Filters_SpecialEquipment_32, typeof(Autodesk.Revit.DB.Element), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Furniture.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Furniture), Quavevia.Revit.DB.Resources.McFilters.Filters_Furniture_32, typeof(Autodesk.Revit.DB.Element), McDiscipline.Other));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_FurnitureSystems.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Furniture_Systems), Quavevia.Revit.DB.Resources.McFilters.Filters_FurnitureSystem_32, typeof(Autodesk.Revit.DB.Element), McDiscipline.Other));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming.ToStringMcBuilt(), "Structure", "structure_shr", 0, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_WallsStructure.ToStringMcBuilt(), "Structure", "structure_shr", 1, -1, typeof(Autodesk.Revit.DB.Wall), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_FloorsStructure.ToStringMcBuilt(), "Structure", "structure_shr", 3, -1, typeof(Autodesk.Revit.DB.Floor), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralTruss.ToStringMcBuilt(), "Structure", "structure_shr", 4, -1, typeof(Autodesk.Revit.DB.Structure.Truss), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFramingSystem.ToStringMcBuilt(), "Structure", "structure_shr", 6, -1, typeof(Autodesk.Revit.DB.BeamSystem), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_StructConnections.ToStringMcBuilt(), "Structure", "structure_conn", 0, -1, typeof(Autodesk.Revit.DB.Element), McDiscipline.Structure));
                // The label spans two lines: the localized foundation text, Environment.NewLine,
                // then the text CaltatraRevit.GetText returns for the same arguments this entry
                // passes. The wall foundation and slab foundation entries follow the same pattern
                // with 1 and 2.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Foundation) + Environment.NewLine + (CaltatraRevit.GetText("Structure", "foundation_shr", 0)), "Structure", "foundation_shr", 0, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_WallFoundation.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Foundation) + Environment.NewLine + (CaltatraRevit.GetText("Structure", "foundation_shr", 1)), "Structure", "foundation_shr", 1, -1, typeof(Autodesk.Revit.DB.WallFoundation), McDiscipline.Structure));
                // Slab foundation reuses the Floor element type already used by the floor and
                // structural floor entries, so a (key, type) lookup still needs the right key.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_SlabFoundation.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Foundation) + Environment.NewLine + (CaltatraRevit.GetText("Structure", "foundation_shr", 2)), "Structure", "foundation_shr", 2, -1, typeof(Autodesk.Revit.DB.Floor), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Rebar.ToStringMcBuilt(), "Structure", "rebar_rst", 0, -1, typeof(Autodesk.Revit.DB.Structure.Rebar), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_AreaRein.ToStringMcBuilt(), "Structure", "rebar_rst", 1, -1, typeof(Autodesk.Revit.DB.Structure.AreaReinforcement), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_FabricAreas.ToStringMcBuilt(), "Structure", "rebar_rst", 3, -1, typeof(Autodesk.Revit.DB.Structure.FabricArea), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_PathRein.ToStringMcBuilt(), "Structure", "rebar_rst", 2, -1, typeof(Autodesk.Revit.DB.Structure.PathReinforcement), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Coupler.ToStringMcBuilt(), "Structure", "rebar_rst", 6, -1, typeof(Autodesk.Revit.DB.Structure.RebarCoupler), McDiscipline.Structure));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Mass.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Massing), "MassingSite", "massing_shr", 1, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.MassingSite));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Topography.ToStringMcBuilt(), "MassingSite", "sitemodeling_shr", 0, -1, typeof(Autodesk.Revit.DB.Architecture.TopographySurface), McDiscipline.MassingSite));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Entourage.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Entourage), Quavevia.Revit.DB.Resources.McFilters.Filters_Entourage_32, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.MassingSite));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Planting.ToStringMcBuilt(), "MassingSite", "sitemodeling_shr", 1, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.MassingSite));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Parking.ToStringMcBuilt(), "MassingSite", "sitemodeling_shr", 2, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.MassingSite));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Site.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Site), Quavevia.Revit.DB.Resources.McFilters.Filters_Site_32, typeof(Autodesk.Revit.DB.Element), McDiscipline.MassingSite));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_BuildingPad.ToStringMcBuilt(), "MassingSite", "sitemodeling_shr", 3, -1, typeof(Autodesk.Revit.DB.Architecture.BuildingPad), McDiscipline.MassingSite));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_SiteProperty.ToStringMcBuilt(), "MassingSite", "sitemodify_shr", 3, -1, typeof(Autodesk.Revit.DB.PropertyLine), McDiscipline.MassingSite));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves.ToStringMcBuilt(), "Systems", "hvac_rme", 0, -1, typeof(Autodesk.Revit.DB.Mechanical.Duct), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting.ToStringMcBuilt(), "Systems", "hvac_rme", 2, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_DuctAccessory.ToStringMcBuilt(), "Systems", "hvac_rme", 3, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_FlexDuctCurves.ToStringMcBuilt(), "Systems", "hvac_rme", 6, -1, typeof(Autodesk.Revit.DB.Mechanical.FlexDuct), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_DuctInsulations.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Duct_Insulations), Quavevia.Revit.DB.Resources.McFilters.Filters_DuctInsulation_32, typeof(Autodesk.Revit.DB.Mechanical.DuctInsulation), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_DuctLinings.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Duct_Linings), Quavevia.Revit.DB.Resources.McFilters.Filters_DuctLinings_32, typeof(Autodesk.Revit.DB.Mechanical.DuctLining), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_DuctTerminal.ToStringMcBuilt(), "Systems", "hvac_rme", 7, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_MechanicalEquipment.ToStringMcBuilt(), "Systems", "mechequip_rme", 0, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Duct));
                // Second OST_SpecialityEquipment entry, typed FamilyInstance. It is reachable only
                // with GetButton(key, typeof(FamilyInstance)), because the key-only lookup stops
                // at the earlier Element entry.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_SpecialityEquipment.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Speciality_Equipment), Quavevia.Revit.DB.Resources.McFilters.Filters_SpecialEquipment_32, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_MEPSpaces.ToStringMcBuilt(), "Analyze", "spaces_rme", 0, -1, typeof(Autodesk.Revit.DB.Mechanical.Space), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_MEPSpaceSeparationLines.ToStringMcBuilt(), "Analyze", "spaces_rme", 1, -1, typeof(Autodesk.Revit.DB.CurveElement), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_HVAC_Zones.ToStringMcBuilt(), "Analyze", "spaces_rme", 4, -1, typeof(Autodesk.Revit.DB.Mechanical.Zone), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_gbXMLSpaces.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Analytical_Spaces), Quavevia.Revit.DB.Resources.McFilters.Filters_AnalyticalSpaces_32, typeof(Autodesk.Revit.DB.Analysis.EnergyAnalysisSpace), McDiscipline.Analyze));
                // Built with a nested GetButton call while the table is still being filled. The
                // list is already non-empty here, so GetButton does not re-enter GetButtons and
                // finds the opening entry added above. The label is the Analytical_Surfaces text
                // followed by that entry's Name in parentheses. For example, texts "A" and "B"
                // give "A(B)".
                buttons.Add(new McRevitButton(CaltatraFilter.CaltatraBuiltInCategory.OST_AnalyticalOpenings.ToString(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Analytical_Surfaces) +"("+ GetButton(CaltatraFilter.CaltatraBuiltInCategory.OST_Openings.ToString()).Name+")" , Quavevia.Revit.DB.Resources.McFilters.Filters_AnalyticalOpening_32, typeof(Autodesk.Revit.DB.Analysis.EnergyAnalysisOpening), McDiscipline.Analyze));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_gbXMLSurfaces.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Analytical_Surfaces), Quavevia.Revit.DB.Resources.McFilters.Filters_AnalyticalSurfaces_32, typeof(Autodesk.Revit.DB.Analysis.EnergyAnalysisSurface), McDiscipline.Analyze));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_DuctSystem.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Duct_Systems), Quavevia.Revit.DB.Resources.McFilters.DuctNetwork, typeof(Autodesk.Revit.DB.Mechanical.MechanicalSystem), McDiscipline.Duct));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves.ToStringMcBuilt(), "Systems", "piping_rme", 0, -1, typeof(Autodesk.Revit.DB.Plumbing.Pipe), McDiscipline.Piping));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting.ToStringMcBuilt(), "Systems", "piping_rme", 3, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Piping));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_PipeAccessory.ToStringMcBuilt(), "Systems", "piping_rme", 4, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Piping));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_FlexPipeCurves.ToStringMcBuilt(), "Systems", "piping_rme", 5, -1, typeof(Autodesk.Revit.DB.Plumbing.FlexPipe), McDiscipline.Piping));
                // Uses its own McFilters resource, as the other insulation and lining entries do.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_PipeInsulations.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Pipe_Insulations), Quavevia.Revit.DB.Resources.McFilters.Filters_PipeInsulation_32png, typeof(Autodesk.Revit.DB.Plumbing.PipeInsulation), McDiscipline.Piping));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Sprinklers.ToStringMcBuilt(), "Systems", "piping_rme", 8, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Piping));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_PipingSystem.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Piping_Systems), Quavevia.Revit.DB.Resources.McFilters.PipeNetwork, typeof(Autodesk.Revit.DB.Plumbing.PipingSystem), McDiscipline.Piping));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Dimensions.ToStringMcBuilt(), "Annotate", "dimension_shr", 1, -1, typeof(Autodesk.Revit.DB.Dimension), McDiscipline.Annotate));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_SpotElevations.ToStringMcBuilt(), "Annotate", "dimension_shr", 6, -1, typeof(Autodesk.Revit.DB.SpotDimension), McDiscipline.Annotate));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Lines.ToStringMcBuilt(), "Annotate", "detail_shr", 0, -1, typeof(Autodesk.Revit.DB.CurveElement), McDiscipline.Annotate));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_RevisionClouds.ToStringMcBuilt(), "Annotate", "detail_shr", 3, -1, typeof(Autodesk.Revit.DB.RevisionCloud), McDiscipline.Annotate));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_IOSDetailGroups.ToStringMcBuilt(), "Annotate", "detail_shr", 4, -1, typeof(Autodesk.Revit.DB.Group), McDiscipline.Annotate));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_InsulationLines.ToStringMcBuilt(), "Annotate", "detail_shr", 5, -1, typeof(Autodesk.Revit.DB.CurveElement), McDiscipline.Annotate));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_TextNotes.ToStringMcBuilt(), "Annotate", "text_shr", 1, -1, typeof(Autodesk.Revit.DB.TextNote), McDiscipline.Annotate));
                // Multi-category tags use the first shape with a second integer of 1 and the
                // Element type, so any element class satisfies a type-aware lookup that passes
                // typeof(Element).
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_MultiCategoryTags.ToStringMcBuilt(), "Annotate", "tag_shr", 12, 1, typeof(Autodesk.Revit.DB.Element), McDiscipline.Annotate));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Wire.ToStringMcBuilt(), "Systems", "electrical_rme", 0, 1, typeof(Autodesk.Revit.DB.Electrical.Wire), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_CableTray.ToStringMcBuilt(), "Systems", "electrical_rme", 2, -1, typeof(Autodesk.Revit.DB.Electrical.CableTray), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Conduit.ToStringMcBuilt(), "Systems", "electrical_rme", 3, -1, typeof(Autodesk.Revit.DB.Electrical.Conduit), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_CableTrayFitting.ToStringMcBuilt(), "Systems", "electrical_rme", 5, -1, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_ConduitFitting.ToStringMcBuilt(), "Systems", "electrical_rme", 6, -1, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalEquipment.ToStringMcBuilt(), "Systems", "electrical_rme", 8, -1, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                // The electrical device entries from here on share the panel string and first
                // integer of 9, differing only in the second integer from 0 to 7 and in their
                // localized labels.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalFixtures.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Electrical_Fixture), "Systems", "electrical_rme", 9, 0, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_CommunicationDevices.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Communication), "Systems", "electrical_rme", 9, 1, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_DataDevices.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Data), "Systems", "electrical_rme", 9, 2, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_FireAlarmDevices.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Fire_Alarm), "Systems", "electrical_rme", 9, 3, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_LightingDevices.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Lighting), "Systems", "electrical_rme", 9, 4, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_NurseCallDevices.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Nurse_Call), "Systems", "electrical_rme", 9, 5, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_SecurityDevices.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Security), "Systems", "electrical_rme", 9, 6, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_TelephoneDevices.ToStringMcBuilt(), McLanguage.GetButton(Quavevia.Revit.DB.Resources.McFilters.Telephone), "Systems", "electrical_rme", 9, 7, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_LightingFixtures.ToStringMcBuilt(), "Systems", "electrical_rme", 10, -1, typeof(Autodesk.Revit.DB.Element), McDiscipline.Electrical));
                // From here to the end, keys come from plain ToString. All these entries are
                // tagged McDiscipline.Other.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Levels.ToString(), "Architecture", "datum_shr", 0, -1, typeof(Autodesk.Revit.DB.Level), McDiscipline.Other));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_TitleBlocks.ToString(), "View", "sheets_shr", 2, -1, typeof(Autodesk.Revit.DB.FamilyInstance), McDiscipline.Other));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_RvtLinks.ToString(), "Insert", "link_shr", 0, -1, typeof(Autodesk.Revit.DB.RevitLinkInstance), McDiscipline.Other));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Schedules.ToString(), "View", "createview_shr", 16, -1, typeof(Autodesk.Revit.DB.ViewSchedule), McDiscipline.Other));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Revisions.ToString(), "View", "sheets_shr", 3, -1, typeof(Autodesk.Revit.DB.Revision), McDiscipline.Other));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_CLines.ToString(), "Architecture", "workplane_shr", 2, -1, typeof(Autodesk.Revit.DB.ReferencePlane), McDiscipline.Other));
                // Its label comes from CaltatraRevit.GetText using arguments different from the
                // string and integer arguments passed after it.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Views.ToString(), CaltatraRevit.GetText("View", "sheets_shr", 1), "View", "createview_shr", 8, -1, typeof(Autodesk.Revit.DB.View), McDiscipline.Other));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_Sheets.ToString(), "View", "sheets_shr", 0, -1, typeof(Autodesk.Revit.DB.ViewSheet), McDiscipline.Other));
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_ScheduleGraphics.ToString(), "View", "createview_shr", 17, -1, typeof(Autodesk.Revit.DB.ScheduleSheetInstance), McDiscipline.Other));
                // Last entry. Adding new entries after this point leaves every existing
                // first-match result unchanged.
                buttons.Add(new McRevitButton(Autodesk.Revit.DB.BuiltInCategory.OST_ProjectInformation.ToString(), "Manage", "settings_shr", 3, -1, typeof(Autodesk.Revit.DB.ProjectInfo), McDiscipline.Other));
            }
            // Returns the field itself. Callers that change the returned list change the cache
            // used by every later lookup.
            return buttons;
        }
    }
}
