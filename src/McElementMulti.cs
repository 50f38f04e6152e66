/*
 * Helpers that take an element and check whether it is a wall, floor, ceiling or footprint roof,
 * or a type of one of these, and then read its compound structure or structure layers, collect the
 * model curves of its sketch, or shift a wall's end points sideways to a location line. IsValid is
 * the gate for both structure readers. For an instance, the readers do not read the instance
 * itself: they go through its type element, so every instance of one type gives the same layers.
 * The methods share no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public static class McElementMulti
    {
        /// <summary>
        /// Verify an Element
        /// </summary>
        public static bool IsValid(Element elem)
        {
            if (elem == null) return false;
            if (elem is Wall
                || elem is Floor
                || elem is FootPrintRoof
                || elem is Ceiling
                || elem is WallType
                || elem is FloorType
                || elem is RoofType
                || elem is CeilingType) return true;
            return false;
        }

        /// <summary>
        /// Returns the layers of the element's compound structure, in the order GetLayers gives
        /// them. When IsValid rejects the element, or the structure is null or empty, the result is
        /// a new empty list and never null, so callers can loop without a check.
        /// </summary>
        public static List<CompoundStructureLayer> GetCompoundStructureLayers(this Element el)
        {
            if (IsValid(el))
            {
                // Each family branch tests the type class first and the instance class second, so
                // each element takes exactly one path.
                if (el is Wall || el is WallType)
                {
                    if (el is WallType)
                    {
                        var wallType = el as WallType;
                        if (wallType.GetCompoundStructure() != null && !wallType.GetCompoundStructure().IsEmpty) return wallType.GetCompoundStructure().GetLayers().ToList();
                    }
                    else
                    {
                        var e = el as Wall;
                        if (e != null)
                        {
                            // For an instance, the layers come from its type element cast to the
                            // matching type class, not from the instance.
                            var elementType = e.GetTypeElement() as WallType;
                            if (elementType.GetCompoundStructure() != null &&
                                !elementType.GetCompoundStructure().IsEmpty)
                                return elementType.GetCompoundStructure().GetLayers().ToList();
                        }
                    }
                }
                else if (el is Floor || el is FloorType)
                {
                    if (el is FloorType)
                    {
                        var floorType = el as FloorType;
                        if (floorType.GetCompoundStructure() != null && !floorType.GetCompoundStructure().IsEmpty)
                            return floorType.GetCompoundStructure().GetLayers().ToList();
                    }
                    else
                    {
                        var e = el as Floor;
                        if (e != null)
                        {
                            var elementType = e.GetTypeElement() as FloorType;
                            if (elementType.GetCompoundStructure() != null &&
                                !elementType.GetCompoundStructure().IsEmpty)
                                return elementType.GetCompoundStructure().GetLayers().ToList();
                        }
                    }
                }
                else if (el is Ceiling || el is CeilingType)
                {
                    if (el is CeilingType)
                    {
                        var ceilingType = el as CeilingType;
                        if (ceilingType.GetCompoundStructure() != null && !ceilingType.GetCompoundStructure().IsEmpty)
                            return ceilingType.GetCompoundStructure().GetLayers().ToList();
                    }
                    else
                    {
                        var e = el as Ceiling;
                        if (e != null)
                        {
                            var elementType = e.GetTypeElement() as CeilingType;
                            if (elementType.GetCompoundStructure() != null &&
                                !elementType.GetCompoundStructure().IsEmpty)
                                return elementType.GetCompoundStructure().GetLayers().ToList();
                        }
                    }
                }
                else if (el is FootPrintRoof || el is RoofType)
                {
                    // The roof branch pairs RoofType with FootPrintRoof only, matching the roof
                    // cases IsValid accepts.
                    if (el is RoofType)
                    {
                        var roofType = el as RoofType;
                        if (roofType.GetCompoundStructure() != null && !roofType.GetCompoundStructure().IsEmpty)
                            return roofType.GetCompoundStructure().GetLayers().ToList();
                    }
                    else
                    {
                        var e = el as FootPrintRoof;
                        if (e != null)
                        {
                            var elementType = e.GetTypeElement() as RoofType;
                            if (elementType.GetCompoundStructure() != null &&
                                !elementType.GetCompoundStructure().IsEmpty)
                                return elementType.GetCompoundStructure().GetLayers().ToList();
                        }
                    }
                }
            }

            // This one return covers three cases: an element IsValid rejects, a structure that is
            // null, and a structure whose IsEmpty is true.
            return new List<CompoundStructureLayer>();
        }

        /// <summary>
        /// Collects the ModelCurve elements of the sketch behind a Floor, Ceiling or Wall. The
        /// element's SketchId is resolved to a Sketch. Every id that GetAllElements returns is then
        /// resolved, and only curves that have a PHASE_CREATED parameter are kept.
        /// </summary>
        public static List<ModelCurve> GetSketchModelCurves(this Element hostobject)
        {
            Sketch sketch = null;
            if (hostobject is Floor)
                sketch = (hostobject as Floor).SketchId.ToElement() as Sketch;
            else if (hostobject is Ceiling)
                sketch = (hostobject as Ceiling).SketchId.ToElement() as Sketch;
            else if (hostobject is Wall)
                sketch = (hostobject as Wall).SketchId.ToElement() as Sketch;
            if (sketch == null) return new List<ModelCurve>();
            // Sketch members that are not model curves are dropped before the cast, so
            // Cast<ModelCurve> only sees items that passed the type test.
            return sketch.GetAllElements().Select(x => x.ToElement()).Where(x => x is ModelCurve).Cast<ModelCurve>()
                .Where(x => x.get_Parameter(BuiltInParameter.PHASE_CREATED) != null).ToList();
        }

        /// <summary>
        /// Applies the same family and type lookup as GetCompoundStructureLayers but returns the
        /// structure itself. Where the layers method gives an empty list, this gives null. For
        /// example, a WallType whose structure has IsEmpty true yields null here and an empty list
        /// there.
        /// </summary>
        public static CompoundStructure GetCompoundStructure(this Element el)
        {
            if (IsValid(el))
            {
                if (el is Wall || el is WallType)
                {
                    if (el is WallType)
                    {
                        var wallType = el as WallType;
                        if (wallType.GetCompoundStructure() != null && !wallType.GetCompoundStructure().IsEmpty)
                            return wallType.GetCompoundStructure();
                    }
                    else
                    {
                        var e = el as Wall;
                        if (e != null)
                        {
                            var elementType = e.GetTypeElement() as WallType;
                            if (elementType.GetCompoundStructure() != null &&
                                !elementType.GetCompoundStructure().IsEmpty)
                                return elementType.GetCompoundStructure();
                        }
                    }
                }
                else if (el is Floor || el is FloorType)
                {
                    if (el is FloorType)
                    {
                        var floorType = el as FloorType;
                        if (floorType.GetCompoundStructure() != null && !floorType.GetCompoundStructure().IsEmpty)
                            return floorType.GetCompoundStructure();
                    }
                    else
                    {
                        var e = el as Floor;
                        if (e != null)
                        {
                            var elementType = e.GetTypeElement() as FloorType;
                            if (elementType.GetCompoundStructure() != null &&
                                !elementType.GetCompoundStructure().IsEmpty)
                                return elementType.GetCompoundStructure();
                        }
                    }
                }
                else if (el is Ceiling || el is CeilingType)
                {
                    if (el is CeilingType)
                    {
                        var ceilingType = el as CeilingType;
                        if (ceilingType.GetCompoundStructure() != null && !ceilingType.GetCompoundStructure().IsEmpty)
                            return ceilingType.GetCompoundStructure();
                    }
                    else
                    {
                        var e = el as Ceiling;
                        if (e != null)
                        {
                            var elementType = e.GetTypeElement() as CeilingType;
                            if (elementType.GetCompoundStructure() != null &&
                                !elementType.GetCompoundStructure().IsEmpty)
                                return elementType.GetCompoundStructure();
                        }
                    }
                }
                else if (el is FootPrintRoof || el is RoofType)
                {
                    if (el is RoofType)
                    {
                        var roofType = el as RoofType;
                        if (roofType.GetCompoundStructure() != null && !roofType.GetCompoundStructure().IsEmpty)
                            return roofType.GetCompoundStructure();
                    }
                    else
                    {
                        var e = el as FootPrintRoof;
                        if (e != null)
                        {
                            var elementType = e.GetTypeElement() as RoofType;
                            if (elementType.GetCompoundStructure() != null &&
                                !elementType.GetCompoundStructure().IsEmpty)
                                return elementType.GetCompoundStructure();
                        }
                    }
                }
            }

            // Null here means the element was not accepted, or its structure was missing or empty.
            return null;
        }

        /// <summary>
        /// Returns two points, start first and then end, for the wall's base curve. Each point is
        /// shifted sideways by the distance between the structure's center and the requested
        /// location line.
        /// </summary>
        public static IList<XYZ> GetPointsOffset(this Wall wall, RevitLinkInstance rlink, WallLocationLine wl)
        {
            var pts = new List<XYZ>();
            // GetOffsetForLocationLine measures from the center of the structure of the wall's
            // type to the line wl. The structure comes from wall.WallType and not from the
            // instance.
            var structure = wall.WallType.GetCompoundStructure();
            var offset = structure != null ? structure.GetOffsetForLocationLine(wl) : 0.0;
            var loc = (LocationCurve)wall.Location;
            // The points come from the curve that BaseCurve gives for rlink, not from the wall's
            // location curve.
            var crv = wall.BaseCurve(rlink);
            var angle = crv.Angle();
            // The direction passed is angle plus π/2, a quarter turn from the curve's angle. If
            // Angle() yields 0, the value passed is π/2. If it yields π/2, the value passed is π.
            pts.Add(crv.StartPoint().TransformXY(AnglePlus.Ang0, angle + Math.PI / 2, offset));
            // The end point gets the same angle and offset as the start point, so both ends move
            // together and the pair stays parallel to the base curve.
            pts.Add(crv.EndPoint().TransformXY(AnglePlus.Ang0, angle + Math.PI / 2, offset));
            return pts;
        }
    }
}
