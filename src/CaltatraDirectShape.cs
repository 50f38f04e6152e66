/*
 * Collects extension methods that turn Revit meshes, solids, faces, project elements and their
 * parts into DirectShape elements, rebuild the geometry of existing shapes, and pick or apply
 * their materials. Conversions come as overload sets on Mesh, Solid, Face, DirectShape, McElement
 * and McPartElement, so the caller's argument types choose the path. Nested helpers supply the
 * fixed property key strings for shape data and a family load handler that always replaces
 * existing values. Two small read-only holders pair a part with its solid and a material with a
 * quantity.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Quavevia.Geom;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Quavevia.Revit.DB
{

    /// <summary>
    /// Because the class is static and the public methods mark their first parameter with this,
    /// they are called as instance methods on the geometry or element, for example
    /// ds.EditShapeGeometry(solids).
    /// </summary>
    public static class CaltatraDirectShape
    {
        #region ToGeometryObjects

        /// <summary>
        /// All three GetObjects overloads take the same material id, graphics style id and isSolid
        /// flag, so a caller can switch the source geometry type without changing the other
        /// arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<GeometryObject> GetObjects(this Mesh mesh, ElementId mat_id, ElementId graphstyle, bool isSolid )
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IList<GeometryObject> GetObjects(this Solid solid, ElementId mat_id, ElementId graphstyle, bool isSolid )
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IList<GeometryObject> GetObjects(this Face face, ElementId mat_id, ElementId graphstyle, bool isSolid )
		{
			return null;
		}

		#endregion

		#region ToDirectShape object

		/// <summary>
		/// The overload is bound at compile time from the receiver's static type, so a Face or Mesh
		/// held only as a GeometryObject matches none of these ToDirectTriangles overloads and must
		/// be cast first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DirectShape ToDirectTriangles(this Mesh mesh, BuiltInCategory bic, bool isUseTransaction)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DirectShape ToDirectTriangles(this Solid solid, BuiltInCategory bic, bool isUseTransaction)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DirectShape ToDirectTriangles(this Face face, BuiltInCategory bic, bool isUseTransaction)
		{
			return null;
		}

        #endregion

        #region Properties

        /// <summary>
        /// These are const strings, so their text is copied into every caller at build time, and
        /// callers that are not rebuilt keep the old text after a change. Data already written
        /// under an old key no longer matches a renamed one.
        /// </summary>
        public static class Properties
        {
            public const String Volume = "McDs_Volume";
            public const String Area = "McDs_Area";
            public const String Perimeter = "McDs_Perimeter";
            public const String Height = "McDs_Height";
            public const String Thickness = "McDs_Thickness";
            public const String Length = "McDs_Length";
            public const String Material = "McDs_Material";
            /// <summary>
            /// The constant names and their text differ here: DirectionThickness holds
            /// "McDs_Normal" and DirectionOffset holds "McDs_NormalOffset", so look these keys up
            /// by their string, not their field name.
            /// </summary>
            public const String DirectionThickness = "McDs_Normal";
            public const String DirectionOffset = "McDs_NormalOffset";
            public const String OffsetCurveLoop = "McDs_OffsetLoop";
            public const String OffsetStart = "McDs_OffsetStart";
            public const String OffsetEnd = "McDs_OffsetEnd";
            public const String BaseCurve = "McDs_BaseCurve";
            public const String Type = "McDs_Type";
            public const String Family = "McDs_Family";
            public const String Model = "McDs_Model";
            public const String Mark = "McDs_Mark";
            public const String MarkType = "McDs_MarkType";
            public const String ShapeVertices = "McDs_ShapeVertices";
            public const String Hole = "McDs_Hole";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetCategoryName( BuiltInCategory bic )
        {
			return null;
		}
        
        #endregion
        
        #region Family Loader
        
        /// <summary>
        /// Revit calls this IFamilyLoadOptions handler during Document.LoadFamily when the family
        /// already exists in the project. Both callbacks return true, so loading always goes on
        /// whether or not the family is in use.
        /// </summary>
        class FamilyLoadOptionsHandler : IFamilyLoadOptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool OnFamilyFound( bool familyInUse, out bool overwriteParameterValues )
            {
                // Set to true, so the parameter values in the loaded family replace those already
                // in the project, even when familyInUse is true.
                overwriteParameterValues = true;
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool OnSharedFamilyFound( Family sharedFamily, bool familyInUse, out FamilySource source, out bool overwriteParameterValues )
            {
                overwriteParameterValues = true;
                // For a shared nested family, FamilySource.Project keeps the copy already in the
                // project and does not use the one inside the family being loaded.
                source = FamilySource.Project;
                return true;
            }
        }
        #endregion
        
        #region Create DirectShape
        
        /// <summary>
        /// Returns a FamilyInstance, not a DirectShape, so callers get a family placement from this
        /// path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilyInstance CreateDirectShapeExtrusion( McElement mcelem )
        {
			return null;
		}

		#endregion
		
		#region EditShapeGeometry
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void EditShapeGeometry(this DirectShape ds, Solid solid)
		{

		}
		
		/// <summary>
		/// The three EditShapeGeometry overloads that take a Solid, an McElement or a
		/// List&lt;Solid&gt; are told apart only by the argument type. Passing null without a cast
		/// is ambiguous and will not compile.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Material EditShapeGeometry(this DirectShape ds, McElement mcelem)
		{
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Material EditShapeGeometry(this DirectShape ds, McElement mcelem, List<GeometryObject> objs)
		{
			return null;
		}
		
		#endregion

		#region PartsDirectShape

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DirectShape ToDirectShapeAndParts(this McPartElement mpelem, out List<Solid> lst_obj_error)
		{
			// An out parameter must be assigned on every return path, so lst_obj_error is set
			// before the method returns.
			lst_obj_error = null;
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Material GetMaterialForParts(Document revitdoc, ElementId mayberemove, List<McPart> lmcp)
		{
			return null;
		}

		#endregion

		#region EditGeometry from McPartElement

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void EditShapeGeometry(this DirectShape ds, List<McPartElement> lst_mpelem)
		{
			
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetMaterialPaint(this DirectShape ds, ElementId material )
		{
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void UpdateMaterialPaint(this DirectShape ds )
		{
		}

		#endregion
		
		#region EditGeometry from Solid List

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void EditShapeGeometry(this DirectShape ds, List<Solid> solids)
		{
		}

        #endregion
        
        #region Utilits
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DirectShape CreateShape( Categories cats, Document revitdoc )
		{
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DirectShape CreateShapeFromParts(Category mayberemove, Document revitdoc, ExtensibleStorageProcAPI ext_stor, object name, object parts)
		{
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Material GetMaterialFor(Document revitdoc, ElementId mayberemove)
		{
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Material GetMaterialForObjects(Document revitdoc, ElementId mayberemove, List<GeometryObject> objs)
		{
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<Material> GetMaterials(this McElement mcelem)
		{
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		static void RemoveElement( Document document, ElementId mayberemove )
		{
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		static void CleanupMaterials( Document document )
		{
		}
		
		#endregion

		#region Extra
            
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReadSATFile(Document revitDoc)
		{

		}

        #endregion

        #region Helpers

        static class MessageLogWriter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void AppendMessages(object source, object target, List<string> messages)
            {
            }
        }

        /// <summary>
        /// Both fields are readonly and set only in the constructor, so a part cannot be moved to a
        /// different solid after the pair is built.
        /// </summary>
        class PartSolidPair
        {
            private readonly Part part;
            private readonly Solid solid;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PartSolidPair(Part part, Solid solid)
            {
                // Neither argument is checked, so a null part or solid is stored as given.
                this.part = part;
                this.solid = solid;
            }

            public Part Part
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return null; }
            }

            public Solid Solid
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return null; }
            }
        }

        /// <summary>
        /// Links a material with a numeric quantity in read-only fields. No unit is fixed or
        /// converted here.
        /// </summary>
        class MaterialQuantity
        {
            private readonly Material material;
            private readonly double quantity;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public MaterialQuantity(Material material, double quantity)
            {
                // The quantity is stored unchecked, so zero and negative values are kept as given.
                this.material = material;
                this.quantity = quantity;
            }

            public Material Material2
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return null; }
            }

            public double Quantity
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return 0; }
            }
        }

        #endregion
    }
}
