/*
 * Moves structural elements vertically by rewriting their level-relative offset parameters. Column
 * adds the Z difference between two points to both top and base offsets. ColumnUpdate and Beam
 * instead set an absolute height, Z_move, by subtracting the element's level elevation from it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Quavevia.Revit.DB
{
	internal class CaltatraHubSystemEdit
	{
		internal static void Column(Element elx, XYZ ptx,XYZ pt)
		{
			double _elevation = (ptx.Z - pt.Z);
			// A zero difference skips all parameter writes.
			if (_elevation != 0)
			{
				// Both offsets must exist; elements lacking either parameter are left untouched.
				if (elx.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM) != null && elx.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM) != null)
				{
					var topV = elx.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).AsDouble();
					var baseV = elx.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).AsDouble();
					elx.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).Set(topV + _elevation);
					elx.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).Set(baseV + _elevation);
				}
			}
		}
		
		internal static void ColumnUpdate(Element elx, double Z_move)
		{
			var _lev = CaltatraElement.GetLevel(elx).Elevation;
			if (elx.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM) != null && elx.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM) != null)
			{
				var topV = elx.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).AsDouble();
				var baseV = elx.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).AsDouble();
				// Keeping the top-base gap keeps the column's height: with top 10, base 0, level
				// elevation 5 and Z_move 12, base becomes 7 and top becomes 17.
				var topbase_offset = topV - baseV;
				
				elx.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).Set(Z_move-_lev+topbase_offset);
				elx.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).Set(Z_move-_lev);
			}
		}
		
		internal static void Beam(Element elx, double Z_move)
		{
			var _lev = CaltatraElement.GetLevel(elx).Elevation;
			// Both end elevations get the same value, so the beam ends up horizontal at Z_move
			// relative to its level.
			if (elx.get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_BOTTOM) != null && elx.get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP) != null)
			{
				elx.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION).Set(Z_move - _lev);
				elx.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION).Set(Z_move - _lev);
			}
		}

		internal static void Slab(Floor floor, System.Collections.Generic.List<XYZ> points)
		{

			var HS = floor.SlabShapeEditor.IsEnabled;
			foreach (var FloorCoord in floor.SlabShapeEditor.SlabShapeVertices)
			{
				var vertex = (SlabShapeVertex)FloorCoord;
			}

		}

	}
}
