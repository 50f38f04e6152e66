/*
 * Holds process-wide static state (a storage guid, a list of McParameter values, two flags and a
 * dictionary of McParameterDependent lists) alongside static and extension methods over Revit
 * Element, DirectShape and McElement values. The method bodies return null, default values or
 * true, and the void methods return at once. Nothing flows from one method to another, and no call
 * order is required between them. The static fields are the only shared data, and they live for
 * the whole process once the class is first touched.
 */
using System;
using System.Collections;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Quavevia Hub - Revit database model with properties and relation between Revit and Microsoft Database 
    /// </summary>
    public static class CaltatraHub
    {
        #region [Hub parameters]
        /// <summary>
        /// Gets the extensible storage id for internal parameters set.
        /// </summary>
        internal static Guid CurrentGuid = Guid.Empty;
        /// <summary>
        /// The key name under which a host's unique id is stored. Because it is a public const,
        /// assemblies that use it copy the literal at build time and must be rebuilt if the text
        /// changes.
        /// </summary>
        public const string Parameter_HostUniqueId = "McCm_HostUniqueId";

        /// <summary>
        /// One list shared by every caller in the process. It starts empty rather than null, so
        /// code can enumerate or add to it without a null check.
        /// </summary>
        internal static List<McParameter> ParameterCache = new List<McParameter>();
        /// <summary>
        /// Both flags are static and begin as false when the class is first used.
        /// </summary>
        internal static bool IsEnabled = false;
        internal static bool IsLoaded = false;
        /// <summary>
        /// A public mutable field, so any caller can add to, clear or replace the dictionary. It
        /// uses the default string comparer, so keys are case-sensitive: "A1" and "a1" are two
        /// separate entries.
        /// </summary>
        public static Dictionary<string, List<McParameterDependent>> _dict_McParameterDependent = new Dictionary<string, List<McParameterDependent>>();
        #endregion

        #region [Hub parameter handler]
        /// <summary>
        /// Creates an original hub DirectShape shape from MC element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DirectShape ToHub(this McElement mcelem)
        {
            return null;
        }
        /// <summary>
        /// Creates an original hub DirectShape shape from MC elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DirectShape ToHub(this List<DirectShape> lst_ds)
        {
            return null;
        }
        #endregion

        #region [Mass element is used to resolve inctersect unresolve issue on replacement/new active/delete element, Reference {C637D3E6-9F25-4EAC-8AEA-00F7472ED3E6}]
        /// <summary>
        /// Get intersect mass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McElement GetIntersectMass(Element ds)
        {
            return null;
        }
        /// <summary>
        /// Gets the intersect mass identifier.
        /// </summary>
        /// <param name="ds">The ds.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetIntersectMassId(Element ds)
        {
            return null;
        }

        /// <summary>
        /// Set intersect mass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetIntersectMass(Element ds, McElement masselement)
        {
        }

        /// <summary>
        /// Sets the intersect mass identifier.
        /// </summary>
        /// <param name="ds">The ds.</param>
        /// <param name="MassUniqueId">The mass unique identifier.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetIntersectMass(Element ds, string MassUniqueId)
        {
        }
        #endregion

        #region [Hub parameter getter/setter]
        /// <summary>
        /// Sets the hub status.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubStatus(this DirectShape ds, HubStatus status)
        {
        }
        /// <summary>
        /// Sets the hub geographical area.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubGeoArea(this DirectShape ds, double value)
        {
        }

        /// <summary>
        /// Sets the hub geographical perimeter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubGeoPerimeter(this DirectShape ds, double value)
        {
        }

        /// <summary>
        /// Clear the hub geographical area.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearHubGeoArea(this DirectShape ds)
        {
        }

        /// <summary>
        /// Clear the hub geographical perimeter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearHubGeoPerimeter(this DirectShape ds)
        {
        }

        /// <summary>
        /// Sets the hub name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubName(this DirectShape ds, string name)
        {
        }

        /// <summary>
        /// Sets the hub parameters path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubParametersPath(Element ds, string path)
        {
        }

        /// <summary>
        /// Sets the building region geometry properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetExtGeoProperties(this Element ds, McElement mcelem, Solid sol)
        {
        }

        /// <summary>
        /// Gets the hub parameters path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetHubParametersPath(Element ds)
        {
            return null;
        }

        /// <summary>
        /// Gets the hub elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Element> GetHubElements()
        {
            return null;
        }

        /// <summary>
        /// Answers true for any argument, null included. A caller that filters candidates through
        /// it therefore keeps every one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsValidHubObject(object obj)
        {
            return true;
        }

        /// <summary>
        /// Gets all the mc hub elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<McElement> GetMcHubAllElements()
        {
            return null;
        }

        /// <summary>
        /// A private helper; only members of this class can call it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static List<McParameter> GetElementParameters()
        {
            return null;
        }

        /// <summary>
        /// A private helper like the one above, reachable only from inside the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static List<McParameter> GetPropertySetsParameters()
        {
            return null;
        }
        /// <summary>
        /// Gets hub properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<McParameter> GetProperties()
        {
            return null;
        }

        /// <summary>
        /// Creates the properties.
        /// </summary>
        /// <param name="IsUseTransaction">if set to <c>true</c> [is use transaction].</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateProperties(bool IsUseTransaction)
        {
        }

        /// <summary>
        /// Sets the specified element type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetType(this DirectShape ds, ElementType type)
        {
        }

        /// <summary>
        /// Sets the specified revit built in category and type by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DirectShapeType SetType(this DirectShape ds, BuiltInCategory bic, string familyname, string typename)
        {
            return null;
        }
        #endregion

        #region [Hub Id Handler]
        /// <summary>
        /// Sets the hub id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubId(this Element elem, McElement mcelem_host)
        {
        }
        /// <summary>
        /// Sets the hub reference id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubId(this Element elem, string referenceid)
        {
        }
        /// <summary>
        /// Sets the hub reference id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubId(this Element elem, Reference reference)
        {
        }
        /// <summary>
        /// Sets the hub reference id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubId(this Element elem, Face face)
        {
        }
        /// <summary>
        /// Sets the hub reference id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubId(this Element elem, Edge edge)
        {
        }
        /// <summary>
        /// Sets the hub reference id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubId(this Element elem, Element elem_host)
        {
        }
        #endregion

        #region [Hub update function]
        /// <summary>
        /// Updates the hub.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HubStatus UpdateHub(this Element elem, bool editGeometry)
        {
            // default(HubStatus) is the enum's zero value: the member declared as 0 if there is
            // one, otherwise an unnamed 0.
            return default(HubStatus);
        }

        /// <summary>
        /// Determines whether [is sketch scope] [the specified elem].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSketchScope(this Element elem)
        {
            // Gives true for every element passed in, so callers that branch on it always take the
            // sketch-scope path.
            return true;
        }

        /// <summary>
        /// Updates the hub system / generic model.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateHubSystem(this Element elem)
        {
        }

        /// <summary>
        /// Hub or not
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHub(this Element ds)
        {
            // Gives true for every element, so any element passed in is treated as a hub by
            // callers that test it.
            return true;
        }

        /// <summary>
        /// C# requires every out parameter to be set before the method returns, and each one is
        /// given a fixed value here. A caller gets 0 for value, area and perimeter, null for point
        /// and materialId, and false for both has-flags. A caller that checks hasArea and
        /// hasPerimeter first will therefore skip the zero area and perimeter instead of using them
        /// as real measurements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReadHubGeometry(object hub, out double value, out XYZ point, out ElementId materialId, out double area, out double perimeter, out bool hasArea, out bool hasPerimeter)
        {
            value = 0;
            // point and materialId come back null, so callers must check them before reading
            // coordinates or comparing ids.
            point = null;
            materialId = null;
            area = 0;
            perimeter = 0;
            hasArea = false;
            hasPerimeter = false;
        }
        #endregion

        #region [Status of Hub]
        /// <summary>
        /// Gets the hub material.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementId GetHubMaterial(this DirectShape ds)
        {
            return null;
        }
        #endregion

        #region [Modification in the original Hub ent. parameters or geometry properties]
        /// <summary>
        /// Purpose: When user manually modify original hub ent. parameters or geometry, the parameter values (column value from mc database) will be overwritten with custom values (updated within revit environment only.)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubGeoProperties(this Element ds, Solid sol)
        {
        }

        /// <summary>
        /// Sets the hub material.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubMaterial(this Element ds, ElementId material_id)
        {
        }

        /// <summary>
        /// Sets the hub default properties based on room/opening/outline shape geometry properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubDefaultProperties(this Element ds, McHubType type)
        {
        }

        /// <summary>
        /// Sets the hub thickness.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubThickness(this Element ds, double thickness)
        {
        }

        /// <summary>
        /// Sets the hub offset curve loop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetHubOffsetCurveLoop(this Element ds, double offset)
        {
        }
        #endregion

        #region [Clone hub parameters]
        /// <summary>
        /// Clones the hub parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CloneHubParameters(this DirectShape el_set, DirectShape el_read)
        {
        }
        #endregion

        #region [Open hub]
        /// <summary>
        /// Gets the hub value (MC_LI_000000) from this element.
        /// If this element is room/area/outline/opening, then get MC_LI_000000 by reading room/area/outline/opening built-in parameter value.
        /// If this element is newly added, and has not been commit into database, then return null value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetHubValue(this Element elem)
        {
            return null;
        }
        /// <summary>
        /// Gets the nested mc element.
        /// Purpose 1. proxy layoutrule on import mc brick wall to host map.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McElement GetHubNested(this Element elem)
        {
            return null;
        }
        /// <summary>
        /// Gets the hub element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Element GetHubId(this McElement mcelem)
        {
            return null;
        }
        /// <summary>
        /// Gets the hub element's value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<object> GetHubId(this Element elem)
        {
            return null;
        }
        /// <summary>
        /// Gets the hub mc element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<McElement> GetHubMc(this Element elem)
        {
            return null;
        }
        #endregion

        #region [Extensible Storage Key and Property]
        /// <summary>
        /// The GUID for target extensible storage object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Guid HubGuid()
        {
            return default(Guid);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Guid ShapeVertexesGuid()
        {
            return default(Guid);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Guid CreateShapeVertexesId(bool IsUseTransaction)
        {
            return default(Guid);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Guid CreateHostUniqueId(bool IsUseTransaction)
        {
            return default(Guid);
        }
        #endregion
    }
}
