/*
 * Extends Revit geometry types with helpers that pull solids out of elements, merge them and
 * measure or compare them. Element-level GetSolid calls route to the GetSolids overloads, which
 * read an element's geometry, apply the link transform and flatten nested instances into a list of
 * solids. When no visible solid comes back, the GetSolidCuts helpers retry with non-visible
 * objects and step down the detail levels. The resulting solids then feed the boolean, offset,
 * scaling, face-filtering and tessellation helpers. Almost every helper first checks IsValid and
 * returns null or an empty list for a solid that fails it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public static class CaltatraSolid
    {
        /// <summary>
        /// Unions the list into one solid by starting from the smallest valid solid and adding the
        /// larger ones in turn. For volumes 5, 1 and 3 the order is 1, then 3, then 5. A union that
        /// throws is skipped and the running result is kept. An empty list, or one with no valid
        /// solid, gives null.
        /// </summary>
        public static Solid Union(this IList<Solid> lst)
        {
            if (lst.Count > 0)
            {
                // Invalid solids are dropped before sorting, so the seed taken next is always
                // valid.
                var solids = lst.Where(s => s.IsValid()).OrderBy(x => x.Volume).ToList();
                if (solids.Count > 0)
                {
                    Solid solid = solids[0];
                    solids.RemoveAt(0);

                    foreach (var s in solids)
                    {
                        try
                        {
                            solid = BooleanOperationsUtils.ExecuteBooleanOperation(solid, s, BooleanOperationsType.Union);
                        }
                        catch (Exception ex1) { }
                    }

                    return solid;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Follows the same steps as Union: valid solids in ascending volume, unioned one by one
        /// from the smallest, with failed unions skipped and null for no valid input.
        /// </summary>
        public static Solid JoinGeometry(this List<Solid> lst)
        {
            if (lst.Count > 0)
            {
                var solids = lst.Where(s => s.IsValid()).OrderBy(x => x.Volume).ToList();
                if (solids.Count > 0)
                {
                    Solid solid = solids[0];
                    solids.RemoveAt(0);

                    foreach (var s in solids)
                    {
                        try
                        {
                            solid = BooleanOperationsUtils.ExecuteBooleanOperation(solid, s, BooleanOperationsType.Union);
                        }
                        catch (Exception ex1) { }
                    }

                    return solid;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Copies the edges of a valid solid into a new list; an invalid or null solid gives an
        /// empty list.
        /// </summary>
        public static List<Edge> GetEdges(this Solid solid)
        {
            List<Edge> lst = new List<Edge>();
            if (solid.IsValid())
            {
                foreach (Edge e in solid.Edges)
                {
                    lst.Add(e);
                }
            }
            return lst;
        }

        /// <summary>
        /// Visible-geometry shortcut for an element, optionally placed through a link; gives null
        /// instead of an invalid solid.
        /// </summary>
        public static Solid GetSolid(this Element elem, RevitLinkInstance rlink)
        {
            var solid = elem.GetSolid(rlink, GeometryVisibility.Visible);
            if (solid.IsValid())
            {
                return solid;
            }

            return null;
        }

        /// <summary>
        /// Builds one solid for an element. For visible geometry it first handles curtain walls,
        /// curtain panels and levels as special shapes, then fabrication parts, spatial elements
        /// and everything else. If that result is invalid it falls back to the union of the cut
        /// solids. For any other visibility it returns the cut-solid union directly, which may be
        /// null.
        /// </summary>
        public static Solid GetSolid(this Element e, RevitLinkInstance rlink, GeometryVisibility type)
        {
            if (type == GeometryVisibility.Visible)
            {
                Solid solid = null;
                // A curtain wall is represented by the union of its panels' and mullions' solids,
                // each already placed through the link.
                if (CaltatraOST.OfClass_WallCurtain(e))
                {
                    var wall = e as Wall;

                    List<Solid> lstSolid = new List<Solid>();
                    var lstPanel = CaltatraWall.CurtainPanels(wall);
                    var lstMullion = CaltatraWall.CurtainMullions(wall);
                    if (lstPanel.Count > 0)
                    {
                        lstSolid.AddRange(lstPanel.Select(x => x.GetSolid(rlink)).Where(x => x.IsValid()).ToList());
                    }
                    if (lstMullion.Count > 0)
                    {
                        lstSolid.AddRange(lstMullion.Select(x => x.GetSolid(rlink)).Where(x => x.IsValid()).ToList());
                    }

                    solid = lstSolid.Union();


                    return solid;
                }
                if (CaltatraOST.OfClass_CurtainPanel(e))
                {

                    // A curtain panel unions all solids its own geometry yields, including
                    // subcomponents.
                    solid = e.GetSolids(rlink).Union();

                   
                    return solid;
                }
                // A level becomes a slab-shaped solid extruded upward from a curve loop at its
                // project elevation, made by ToCurveloopXY with 100000 as its argument.
                if (CaltatraOST.OfClass_Level(e))
                {
                    var lv = e as Level;

                    Document doc = e.Document;
                    var rungroup = e.Name;
                    var elev = lv.ProjectElevation;
                    var curveloop = new XYZ(0, 0, elev).ToCurveloopXY(100000);
                    // Takes the first level above this one in the order GetSortedLevels_Elevation
                    // returns. With levels at 0 and 12 the slab for the level at 0 is 12 tall.
                    var upperlevel = doc.GetSortedLevels_Elevation().Where(x => x.ProjectElevation > elev).FirstOrDefault();
                    
                    if (upperlevel != null)
                    {
                        var height = upperlevel.ProjectElevation - elev;
                        // Two levels closer than 1.0.ToFt() still get a slab of that height, so
                        // the extrusion never has zero or negative height.
                        if (height < 1.0.ToFt()) height = 1.0.ToFt();


                        solid = curveloop.ToSolid(height);
                    }
                    else
                    {
                        // The topmost level has no upper neighbour and gets a fixed extrusion
                        // height of 10000.
                        solid = curveloop.ToSolid(10000);
                    }

                    return solid;
                }

                if (e is FabricationPart)
                {
                    solid = ((FabricationPart)e).GetSolid(rlink);
                }
                else if (e is SpatialElement)
                {
                    solid = ((SpatialElement)e).GetSolidShell(rlink);
                }
                else
                {
                    var lstSolid = e.GetSolids(rlink);
                    solid = lstSolid.Union();
                }

                // Invalid results, including a null union from an empty list, fall through to the
                // cut-solid retry below.
                if (solid.IsValid())
                {
                    return solid;
                }
                // GetSolidCuts includes non-visible objects and tries Fine, Medium and Coarse
                // detail, so it can find geometry the visible pass missed.
                var solidCut = GetSolidCuts(e, rlink).Union();
                if (solidCut.IsValid())
                {
                    return solidCut;
                }

                return null;
            }
            else
            {
                var solidCut = GetSolidCuts(e, rlink).Union();
                return solidCut;
            }
        }

        /// <summary>
        /// Creates a fresh Options and always asks for subcomponents and for solids inside geometry
        /// instances.
        /// </summary>
        public static List<Solid> GetSolids(this Element e, RevitLinkInstance rlink, bool isAddSubComponents, GeometryVisibility type)
        {
            Options geomOptions = new Options();
            var solids = e.GetSolids(rlink, geomOptions, true, type, false);

            return solids.ToList();
        }

        /// <summary>
        /// Main element-to-solids routine. The Options object passed in is modified here:
        /// ComputeReferences is set, and for openings IncludeNonVisibleObjects is set too. Every
        /// returned solid is valid and already placed through the link when one is given.
        /// Visibilities other than Visible go to GetSolidCuts instead.
        /// </summary>
        public static List<Solid> GetSolids(this Element e, RevitLinkInstance rlink, Options geomOptions, bool AddSubComponents, GeometryVisibility type, bool OnlyBaseSolid)
        {
            if (type == GeometryVisibility.Visible)
            {
                // Openings are shown to Revit through non-visible geometry, so that geometry is
                // requested for them.
                if (e is Opening)
                {
                    geomOptions.IncludeNonVisibleObjects = true;
                }
                geomOptions.ComputeReferences = true;

                GeometryElement geomTmp = null;

                // A run belonging to multistory stairs is read from the geometry of its parent
                // Stairs, keeping only instances whose symbol id equals the run's id. Runs of
                // ordinary stairs skip this block and use the general path below.
                if (e is StairsRun)
                {
                    var run = e as StairsRun;
                    var stair = run.GetStairs();
                    if ((BuiltInCategory)stair.BuiltCategory() == BuiltInCategory.OST_MultistoryStairs || stair.MultistoryStairsId != ElementId.InvalidElementId)
                    {
                        var geomEmlemStair = ((StairsRun)e).GetStairs().get_Geometry(geomOptions);
                        if (rlink != null)
                        {
                            // Only the matching instances are expanded into solids before the link
                            // transform is applied to each one.
                            var run_instances = geomEmlemStair.GetGeometryInstances().Where(x => x.Symbol.Id.IntegerValue == run.Id.IntegerValue);

                            var tr = rlink.GetTotalTransform();
                            return run_instances.SelectMany(x => x.GetInstanceGeometry().GetGeometryObjects().Where(y => y is Solid)).OfType<Solid>().Where(s => s != null && s.IsValid()).Select(x => x.Transform(tr)).ToList();
                        }

                        return geomEmlemStair.GetGeometryInstances().Where(x => x.Symbol.Id.IntegerValue == run.Id.IntegerValue)
                        .SelectMany(x => x.GetInstanceGeometry().GetGeometryObjects().Where(y => y is Solid)).OfType<Solid>().Where(s => s != null && s.IsValid()).ToList();
                    }
                }
                else if (e is StairsLanding)
                {
                    // Landings in multistory stairs are handled the same way as runs, matched by
                    // the landing's id among the parent stair's instances.
                    var landing = e as StairsLanding;
                    var stair = landing.GetStairs();
                    if ((BuiltInCategory)stair.BuiltCategory() == BuiltInCategory.OST_MultistoryStairs || stair.MultistoryStairsId != ElementId.InvalidElementId)
                    {
                        var geomEmlemStair = ((StairsLanding)e).GetStairs().get_Geometry(geomOptions);
                        if (rlink != null)
                        {
                            var landing_instances = geomEmlemStair.GetGeometryInstances().Where(x => x.Symbol.Id.IntegerValue == landing.Id.IntegerValue);

                            var tr = rlink.GetTotalTransform();
                            return landing_instances.SelectMany(x => x.GetInstanceGeometry().GetGeometryObjects().Where(y => y is Solid)).OfType<Solid>().Where(s => s != null && s.IsValid()).Select(x => x.Transform(tr)).ToList();
                        }

                        return geomEmlemStair.GetGeometryInstances().Where(x => x.Symbol.Id.IntegerValue == landing.Id.IntegerValue)
                        .SelectMany(x => x.GetInstanceGeometry().GetGeometryObjects().Where(y => y is Solid)).OfType<Solid>().Where(s => s != null && s.IsValid()).ToList();
                    }
                }

                // A null geometry element is returned as an empty list, not null.
                geomTmp = e.get_Geometry(geomOptions);
                if (geomTmp == null)
                {
                    return new List<Solid>();
                }

                // The GeometryElement overload is called without a link, and the link transform is
                // applied once below, so solids are not moved twice.
                List<Solid> lst = geomTmp.GetSolids(type, OnlyBaseSolid).OfType<Solid>().Where(s => s != null && s.IsValid()).ToList();

                if (rlink != null)
                {
                    var rlink_transform = rlink.GetTotalTransform();
                    lst = lst.Select(x => x.Transform(rlink_transform)).ToList();
                }

                // Each subcomponent goes through GetSolid with the same link, so its solid is
                // already transformed and is added as it comes back.
                if (AddSubComponents && e is FamilyInstance)
                {
                    var l = e as FamilyInstance;
                    var subcomponents = l.GetSubComponents();
                    if (subcomponents.Count > 0)
                    {
                        foreach (var subel in subcomponents)
                        {
                            var solid = subel.GetSolid(rlink);
                            if (solid.IsValid())
                            {
                                lst.Add(solid);
                            }
                        }
                    }
                }

                // Final filter, so callers never get a null or invalid solid in the list.
                return lst.OfType<Solid>().Where(s => s != null && s.IsValid()).ToList();
            }

            return e.GetSolidCuts(rlink, geomOptions, AddSubComponents);
        }

        /// <summary>
        /// Visible solids from this geometry, with nested instances expanded and no link transform.
        /// </summary>
        public static IList<Solid> GetSolids(this GeometryElement geomElem)
        {
            return geomElem.GetSolids(null, GeometryVisibility.Visible, false);
        }

        public static IList<Solid> GetSolids(this GeometryElement geomElem, GeometryVisibility type)
        {
            return geomElem.GetSolids(null, type, false);
        }

        public static IList<Solid> GetSolids(this GeometryElement geomElem, RevitLinkInstance rlink)
        {
            return geomElem.GetSolids(rlink, GeometryVisibility.Visible, false);
        }

        public static IList<Solid> GetSolids(this GeometryElement geomElem, RevitLinkInstance rlink, GeometryVisibility type)
        {
            return geomElem.GetSolids(rlink, type, false);
        }

        public static IList<Solid> GetSolids(this GeometryElement geomElem, bool OnlyBaseSolid)
        {
            return geomElem.GetSolids(null, GeometryVisibility.Visible, OnlyBaseSolid);
        }

        public static IList<Solid> GetSolids(this GeometryElement geomElem, GeometryVisibility type, bool OnlyBaseSolid)
        {
            return geomElem.GetSolids(null, type, OnlyBaseSolid);
        }

        /// <summary>
        /// Collects solids from a geometry element. With a link, the whole element is first moved
        /// by the link's total transform. In Visible mode it keeps valid top-level solids. Unless
        /// OnlyBaseSolid is set, it also keeps solids found inside geometry instances, placed by
        /// each instance's transform. Any other visibility uses the cut-solid filter.
        /// </summary>
        public static IList<Solid> GetSolids(this GeometryElement geomElem, RevitLinkInstance rlink, GeometryVisibility type, bool OnlyBaseSolid)
        {
            if (rlink != null)
            {
                geomElem = geomElem.GetTransformed(rlink.GetTotalTransform());
            }

            if (type == GeometryVisibility.Visible)
            {
                IList<Solid> lst = new List<Solid>();

                foreach (GeometryObject geomObj in geomElem)
                {
                    if (geomObj is Solid)
                    {
                        Solid solid = geomObj as Solid;
                        if (solid.IsValid())
                        {
                            lst.Add(solid);
                        }
                    }
                    else if (geomObj is GeometryInstance && !OnlyBaseSolid)
                    {
                        GeometryInstance geomInst = (GeometryInstance)geomObj;
                        // The recursive call uses the default overload, so instances nested at any
                        // depth are expanded as well, without applying the link again.
                        foreach (var solid in geomInst.SymbolGeometry.GetTransformed(geomInst.Transform).GetSolids())
                        {
                            if (solid.IsValid())
                            {
                                lst.Add(solid);
                            }
                        }
                    }
                }

                return lst;
            }

            return geomElem.GetSolidCuts();
        }

        /// <summary>
        /// Cut-solid variant of the element reader. It forces IncludeNonVisibleObjects and
        /// ComputeReferences on the Options object passed in, and that same object is reused for
        /// every subcomponent in the recursion. The link transform is applied once to this
        /// element's geometry. Subcomponents are read recursively only when IsSubComponents reports
        /// them.
        /// </summary>
        private static List<Solid> GetSolidCuts(this Element e, RevitLinkInstance rlink, Options geomOptions, bool isAddSubComponents)
        {
            geomOptions.IncludeNonVisibleObjects = true;
            geomOptions.ComputeReferences = true;

            GeometryElement geomTmp = e.get_Geometry(geomOptions);
            if (geomTmp == null)
            {
                return new List<Solid>();
            }

            if (rlink != null)
            {
                geomTmp = geomTmp.GetTransformed(rlink.GetTotalTransform());
            }

            List<Solid> lst = geomTmp.GetSolidCuts().ToList();
            if (isAddSubComponents && e is FamilyInstance)
            {
                var l = e as FamilyInstance;
                if (l.IsSubComponents())
                {
                    var subcomponents = l.GetSubComponents();
                    foreach (var subel in subcomponents)
                    {
                        // Each subcomponent call transforms its own geometry by the link, so the
                        // solids are added as they come back.
                        foreach (var solid in subel.GetSolidCuts(rlink, geomOptions, isAddSubComponents))
                        {
                            if (solid.IsValid())
                            {
                                lst.Add(solid);
                            }
                        }
                    }
                }
            }

            return lst.OfType<Solid>().Where(s => s != null && s.IsValid()).ToList();
        }

        /// <summary>
        /// Keeps valid solids that either have negative volume or whose Visibility is Visible or
        /// NotDisplayedByCategory. Any other visibility value is dropped. Solids inside geometry
        /// instances are placed by the instance transform and pass the same test, recursively.
        /// </summary>
        private static IList<Solid> GetSolidCuts(this GeometryElement geomElem)
        {
            IList<Solid> lst = new List<Solid>();

            foreach (GeometryObject geomObj in geomElem)
            {
                if (geomObj is Solid)
                {
                    Solid solid = (Solid)geomObj;
                    // The non-short-circuit operator evaluates all three conditions; a solid
                    // passes if any one of them holds.
                    if (solid.IsValid() && (solid.Volume < 0 | solid.Visibility == Visibility.Visible | solid.Visibility == Visibility.NotDisplayedByCategory))
                    {
                        lst.Add(solid);
                    }
                }
                else if (geomObj is GeometryInstance)
                {
                    GeometryInstance geomInst = (GeometryInstance)geomObj;
                    foreach (var solid in geomInst.SymbolGeometry.GetTransformed(geomInst.Transform).GetSolidCuts())
                    {
                        if (solid.IsValid() && (solid.Volume < 0 | solid.Visibility == Visibility.Visible | solid.Visibility == Visibility.NotDisplayedByCategory))
                        {
                            lst.Add(solid);
                        }
                    }
                }
            }

            return lst.OfType<Solid>().Where(s => s != null && s.IsValid()).ToList();
        }

        /// <summary>
        /// Tries Fine detail first, then Medium, then Coarse, and returns the first non-empty
        /// result. An element with no qualifying solids at any level gives an empty list.
        /// Subcomponents are always included.
        /// </summary>
        private static List<Solid> GetSolidCuts(this Element e, RevitLinkInstance rlink)
        {
            Options geomOptions = e.Document.Application.Create.NewGeometryOptions();
            geomOptions.ComputeReferences = true;
            geomOptions.DetailLevel = ViewDetailLevel.Fine;

            var lst = e.GetSolidCuts(rlink, geomOptions, true);
            if (lst.Count == 0)
            {
                geomOptions.DetailLevel = ViewDetailLevel.Medium;
                lst = e.GetSolidCuts(rlink, geomOptions, true);
            }
            if (lst.Count == 0)
            {
                geomOptions.DetailLevel = ViewDetailLevel.Coarse;
                lst = e.GetSolidCuts(rlink, geomOptions, true);
            }
            return lst;
        }

        /// <summary>
        /// Returns a transformed copy made by SolidUtils.CreateTransformed, or null for an invalid
        /// solid.
        /// </summary>
        public static Solid Transform(this Solid solid, Transform tr)
        {
            if (solid.IsValid())
            {
                return SolidUtils.CreateTransformed(solid, tr);
            }
            return null;
        }

        /// <summary>
        /// Shifts the solid along Z only; a value of -2 moves it 2 units down. An invalid solid
        /// gives null.
        /// </summary>
        public static Solid TransformZ(this Solid solid, double value)
        {
            var lowerTransfom = global::Autodesk.Revit.DB.Transform.CreateTranslation(XYZ.BasisZ * value);

            return solid.Transform(lowerTransfom);
        }

        /// <summary>
        /// Visible solids of the element, placed through the link, including subcomponents.
        /// </summary>
        public static List<Solid> GetSolids(this Element elem, RevitLinkInstance rlink)
        {
            return elem.GetSolids(rlink, isAddSubComponents: true, GeometryVisibility.Visible);
        }

        public static List<Solid> GetSolids(this Element elem, RevitLinkInstance rlink, GeometryVisibility visibility)
        {
            return elem.GetSolids(rlink, isAddSubComponents: true, visibility);
        }

        /// <summary>
        /// Visible solids in host coordinates, since no link is given.
        /// </summary>
        public static List<Solid> GetSolids(this Element elem)
        {
            return elem.GetSolids(null, isAddSubComponents: true, GeometryVisibility.Visible);
        }

        /// <summary>
        /// Visible single solid in host coordinates, or null.
        /// </summary>
        public static Solid GetSolid(this Element elem)
        {
            var solid = elem.GetSolid(null);
            if (solid.IsValid())
            {
                return solid;
            }

            return null;
        }

        /// <summary>
        /// Reads the wrapped element's solid through the wrapper's LinkElement, so linked elements
        /// come back in host coordinates.
        /// </summary>
        public static Solid GetSolid(this McElement mcelem)
        {
            var solid = mcelem.Element.GetSolid(mcelem.LinkElement);
            if (solid.IsValid())
            {
                return solid;
            }

            return null;
        }

        public static Solid GetSolid(this McElement mcelem, GeometryVisibility visibility)
        {
            var solid = mcelem.Element.GetSolid(mcelem.LinkElement, visibility);
            if (solid.IsValid())
            {
                return solid;
            }

            return null;
        }

        public static List<Solid> GetSolids(this McElement mcelem)
        {
            return mcelem.Element.GetSolids(mcelem.LinkElement);
        }

        public static List<Solid> GetSolids(this McElement mcelem, GeometryVisibility visibility)
        {
            return mcelem.Element.GetSolids(mcelem.LinkElement, visibility);
        }

        /// <summary>
        /// Builds a shell-like solid of the given thickness over the solid's surface. Each planar
        /// face's base loop is extruded by the offset along the face normal. Cylindrical faces are
        /// split into triangulated loops, each extruded along the face normal. Other face kinds add
        /// nothing. The fragments are merged pairwise with Union(Solid, Solid), and null is
        /// returned when no valid fragment exists.
        /// </summary>
        public static Solid OffsetShell(this Solid solid, double offset)
        {
            List<Solid> solids = solid.GetFaces().SelectMany(x =>
            {
                if (x is PlanarFace)
                {
                    return new List<Solid>() { ((PlanarFace)x).CurveloopBase().ToSolid(offset, ((PlanarFace)x).Normal()) };
                }
                else if (x is CylindricalFace)
                {
                    return ((CylindricalFace)x).CurveLoopsTriangulate().Select(y => y.ToSolid(offset, ((CylindricalFace)x).Normal())).ToList();
                }

                return new List<Solid>();
            }).Where(x => x.IsValid()).ToList();

            if (solids.Count == 0)
                return null;
            var solidFirst = solids.First();
            solids.RemoveAt(0);

            foreach (var s in solids)
            {
                try
                {
                    solidFirst = solidFirst.Union(s);
                }
                catch (Exception ex1) { }
            }

            return solidFirst;
        }

        /// <summary>
        /// Centroid scaling keeps the centroid fixed; BoundingBox scaling keeps the midpoint of the
        /// tessellated bounding box fixed. Any other ScaleType returns the input solid unchanged.
        /// </summary>
        public static Solid ScaleBy(this Solid solid, ScaleType scaletype, double scale)
        {
            if (scaletype == ScaleType.Centroid)
            {
                return Scale(solid, scale);
            }
            else if (scaletype == ScaleType.BoundingBox)
            {
                return ScaleByBoundingBox(solid, scale);
            }

            return solid;
        }

        /// <summary>
        /// Scales about the origin, then translates the result so its centroid returns to the
        /// original centroid. With factor 2 and a centroid at (10,0,0), the scaled centroid lands
        /// at (20,0,0) and the solid is moved back by (-10,0,0).
        /// </summary>
        private static Solid Scale(Solid solid, double scale)
        {
            Transform tr = global::Autodesk.Revit.DB.Transform.CreateTranslation(XYZ.Zero).ScaleBasis(scale);
            var newsolid = SolidUtils.CreateTransformed(solid, tr);

            tr = global::Autodesk.Revit.DB.Transform.CreateTranslation(solid.ComputeCentroid() - newsolid.ComputeCentroid());

            return SolidUtils.CreateTransformed(newsolid, tr);
        }

        /// <summary>
        /// Scales about the origin, then moves the copy so the midpoint of its tessellated bounding
        /// box matches the original solid's midpoint.
        /// </summary>
        private static Solid ScaleByBoundingBox(this Solid solid, double scale)
        {
            Transform tr = global::Autodesk.Revit.DB.Transform.CreateTranslation(XYZ.Zero).ScaleBasis(scale);
            var newsolid = SolidUtils.CreateTransformed(solid, tr);

            tr = global::Autodesk.Revit.DB.Transform.CreateTranslation(solid.Tessellate().ToBoundingBox().MidPoint() - newsolid.Tessellate().ToBoundingBox().MidPoint());

            return SolidUtils.CreateTransformed(newsolid, tr);
        }

        /// <summary>
        /// Treats a solid as valid only if it is non-null, has at least one edge and one face, and
        /// its Volume can be read without an exception.
        /// </summary>
        public static bool IsValid(this Solid solid)
        {
            if (solid == null)
            {
                return false;
            }

            // Both emptiness checks are always evaluated; the solid must pass both.
            if (!solid.Edges.IsEmpty & !solid.Faces.IsEmpty)
            {
                try
                {
                    double dblVol = solid.Volume;
                    return true;
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Height is measured on the points from tessellating every valid face.
        /// </summary>
        public static double Height(this Solid solid)
        {
            return solid.Tessellate().Height();
        }

        /// <summary>
        /// Returns the boolean union of two solids. It gives null when either solid is invalid or
        /// when the operation throws, so callers must check for null.
        /// </summary>
        public static Solid Union(this Solid sol1, Solid sol2)
        {
            Solid solUnion;
            if (sol1.IsValid() & sol2.IsValid())
            {
                try
                {
                    solUnion = BooleanOperationsUtils.ExecuteBooleanOperation(sol1, sol2, BooleanOperationsType.Union);
                }
                catch { solUnion = null; }
            }
            else
            {
                return null;
            }
            return solUnion;
        }

        /// <summary>
        /// Tessellates with default controls and returns each triangle as a list of its three
        /// vertices, across every shell component. An invalid solid gives an empty list.
        /// </summary>
        public static List<List<XYZ>> TriangulatedSolidOrShell(this Solid solid)
        {
            List<List<XYZ>> lst = new List<List<XYZ>>();
            if (solid.IsValid())
            {
                TriangulatedSolidOrShell soild_triangle = SolidUtils.TessellateSolidOrShell(solid, new SolidOrShellTessellationControls());
                for (int i = 0; i < soild_triangle.ShellComponentCount; i++)
                {
                    TriangulatedShellComponent shell = soild_triangle.GetShellComponent(i);

                    for (int j = 0; j < shell.TriangleCount; j++)
                    {
                        List<XYZ> pts = new List<XYZ>();

                        TriangleInShellComponent tri = shell.GetTriangle(j);
                        pts.Add(shell.GetVertex(tri.VertexIndex0));
                        pts.Add(shell.GetVertex(tri.VertexIndex1));
                        pts.Add(shell.GetVertex(tri.VertexIndex2));

                        lst.Add(pts);
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// Subtracts sol2 from sol1. It gives null when either solid is invalid, and an exception
        /// from the boolean operation reaches the caller.
        /// </summary>
        public static Solid Difference(this Solid sol1, Solid sol2)
        {
            if (sol1.IsValid() & sol2.IsValid())
            {
                return BooleanOperationsUtils.ExecuteBooleanOperation(sol1, sol2, BooleanOperationsType.Difference);
            }

            return null;
        }

        /// <summary>
        /// Copies the faces of a valid solid; an invalid one gives an empty list.
        /// </summary>
        public static IList<Face> GetFaces(this Solid solid)
        {
            IList<Face> lstFace = new List<Face>();
            if (solid.IsValid())
            {
                foreach (Face fc in solid.Faces)
                {
                    lstFace.Add(fc);
                }
            }
            return lstFace;
        }

        /// <summary>
        /// Reports whether a planar face of one solid touches a planar face of the other. Faces
        /// from the solid with fewer planar faces are paired with faces of the other whose normals
        /// point the opposite way. Their outlines must intersect or contain each other within
        /// 1.0.ToFt(). Lines of length 2.0.ToFt() along the base normal are then cast from points
        /// on the smaller face and tested against the larger face. The first hit returns true with
        /// the matched pair in contactfaces.
        /// </summary>
        private static bool ContactFaceToFace(this Solid solid1, Solid solid2, CalculateType caltype, out List<Face> contactfaces)
        {
            contactfaces = new List<Face>();

            var lstFace_1 = solid1.GetFaces().Where(x => x is PlanarFace).ToList();
            var lstFace_2 = solid2.GetFaces().Where(x => x is PlanarFace).ToList();

            var lstFace_less = new List<Face>();
            var lstFace_more = new List<Face>();

            if (lstFace_1.Count > lstFace_2.Count)
            {
                lstFace_less = lstFace_2;
                lstFace_more = lstFace_1;
            }
            else
            {
                lstFace_less = lstFace_1;
                lstFace_more = lstFace_2;
            }

            foreach (var face_base in lstFace_less)
            {
                var normal_base = face_base.Normal();
                var ol_base = face_base.ToOutline();

                var lstFaceMore = lstFace_more.Where(x => x.Normal().Negate().IsAlmostEqualTo(normal_base));
                foreach (var face_compare in lstFaceMore)
                {
                    var ol_compare = face_compare.ToOutline();

                    if (ol_base.IsIntersectOrContains(ol_compare, 1.0.ToFt()))
                    {
                        var lstFace_1_1 = new List<Face>() { face_base, face_compare };

                        // The face with the smaller area ends up in faceHigh and the larger one in
                        // faceLow; with equal areas both names refer to face_base.
                        var faceHigh = lstFace_1_1.OrderBy(x => x.Area).First();
                        var faceLow = lstFace_1_1.OrderByDescending(x => x.Area).First();

                        // Probe lines start from the tessellated points of the smaller face; if
                        // none hits, the centres and points of its triangulated loops are tried
                        // next.
                        foreach (var v in faceHigh.Tessellate())
                        {
                            var line = v.ToLine(normal_base, 2.0.ToFt());
                            if (faceLow.IsIntersecting(line))
                            {
                                contactfaces = lstFace_1_1;
                                return true;
                            }
                        }

                        foreach (var cl in faceHigh.CurveLoopsTriangulate())
                        {
                            var line = cl.Center3Points().ToLine(normal_base, 2.0.ToFt());
                            if (faceLow.IsIntersecting(line))
                            {
                                contactfaces = lstFace_1_1;
                                return true;
                            }

                            foreach (var v in cl.Tessellate())
                            {
                                var line_ = v.ToLine(normal_base, 2.0.ToFt());
                                if (faceLow.IsIntersecting(line_))
                                {
                                    contactfaces = lstFace_1_1;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        private static bool ContactFaceToFace(this Solid solid1, Solid solid2, CalculateType caltype)
        {
            return solid1.ContactFaceToFace(solid2, caltype, out var cosxxx);
        }

        private static bool ContactFaceToFace(this Solid solid1, Solid solid2)
        {
            return solid1.ContactFaceToFace(solid2, CalculateType.High, out var cosxxx);
        }

        /// <summary>
        /// Moves edges shared by two planar faces outward by the offset. Each curve is translated
        /// along one face normal and then along the other, so a box edge between +X and +Z faces
        /// with offset 0.1 moves by (0.1,0,0.1). Lines are then passed through Offset(offset).
        /// Edges that touch a non-planar or missing face are skipped.
        /// </summary>
        public static List<Curve> OffsetEdges(this Solid solid, double offset)
        {
            List<Curve> lst = new List<Curve>();

            foreach (Edge edge in solid.Edges)
            {
                var f1 = edge.GetFace(0);
                if (f1 != null && f1 is PlanarFace)
                {
                    var f2 = edge.GetFace(1);
                    if (f2 != null && f2 is PlanarFace)
                    {
                        var pf1 = f1.Normal();
                        var pf2 = f2.Normal();

                        var curve = edge.GetCurve();
                        var tr1 = global::Autodesk.Revit.DB.Transform.CreateTranslation(pf1 * offset);
                        var tr2 = global::Autodesk.Revit.DB.Transform.CreateTranslation(pf2 * offset);

                        var newcurve = curve.CreateTransformed(tr1).CreateTransformed(tr2);
                        if (curve is Line)
                        {
                            newcurve = newcurve.ToLine().Offset(offset);
                        }

                        lst.Add(newcurve);
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// Treats two solids as touching when any offset edge of the smaller-volume solid
        /// intersects the larger one. With equal volumes, solid1 is taken as the smaller because
        /// OrderBy keeps input order. When add_negate_offset is set, edges offset inward by the
        /// same amount are also tested.
        /// </summary>
        public static bool IsContactFaces(this Solid solid1, Solid solid2, double offset_contact, bool add_negate_offset)
        {
            var lstSolid = new List<Solid>() { solid1, solid2 };
            var solidLow = lstSolid.OrderBy(x => x.Volume).First();
            var solidHigh = solidLow == solid1 ? solid2 : solid1;

            foreach (var l in solidLow.OffsetEdges(offset_contact))
            {
                if (solidHigh.IsIntersecting(l))
                {
                    return true;
                }
            }

            if (add_negate_offset)
            {
                foreach (var l in solidLow.OffsetEdges(-offset_contact))
                {
                    if (solidHigh.IsIntersecting(l))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the valid intersection of two valid solids, or null. Two positive volumes are
        /// intersected directly, and a failure there leaves the list empty so the result is null.
        /// When only sol1 has negative volume the operands are swapped. In the remaining cases it
        /// tries sol1 first and then sol2 first. Any other exception also gives null.
        /// </summary>
        public static Solid Intersect(this Solid sol1, Solid sol2)
        {
            if (sol1.IsValid() & sol2.IsValid())
            {
                try
                {
                    var sols = new List<Solid>();

                    if (sol1.Volume > 0 & sol2.Volume > 0)
                    {
                        try
                        {
                            sols.Add(BooleanOperationsUtils.ExecuteBooleanOperation(sol1, sol2, BooleanOperationsType.Intersect));
                        }
                        catch (Exception x) { }
                    }
                    else if (sol1.Volume < 0 & sol2.Volume > 0)
                    {
                        sols.Add(BooleanOperationsUtils.ExecuteBooleanOperation(sol2, sol1, BooleanOperationsType.Intersect));
                    }
                    else
                    {
                        try
                        {
                            sols.Add(BooleanOperationsUtils.ExecuteBooleanOperation(sol1, sol2, BooleanOperationsType.Intersect));
                        }
                        catch
                        {
                            sols.Add(BooleanOperationsUtils.ExecuteBooleanOperation(sol2, sol1, BooleanOperationsType.Intersect));
                        }
                    }

                    // The list holds at most one solid, so Union only filters it and returns null
                    // for an empty or invalid result.
                    var sol = sols.Union();

                    if (sol.IsValid())
                    {
                        return sol;
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Filters faces by orientation. A null type returns every valid face. Top keeps planar
        /// faces whose normal Z, rounded to one decimal, is 1, and Bottom keeps those at -1. A
        /// normal Z of 0.97 counts as top, while 0.93 rounds to 0.9 and counts as side. Side, and
        /// any other value, keeps planar faces that are neither. Side also adds valid cylindrical,
        /// revolved and ruled faces. Other face kinds never appear except in the null case.
        /// </summary>
        public static IList<Face> GetFaces(this Solid solid, SubfaceType? subfacetype)
        {
            List<Face> lstFace = new List<Face>();
            if (solid.IsValid())
            {
                var f0 = 0;
                PlanarFace plFc;

                if (subfacetype == SubfaceType.Top)
                {
                    f0 = 1;
                }
                else if (subfacetype == SubfaceType.Bottom)
                {
                    f0 = -1;
                }
                else if (subfacetype == null)
                {
                    foreach (Face fc in solid.Faces)
                    {
                        if (fc.IsValid())
                        {
                            lstFace.Add(fc);
                        }
                    }
                    return lstFace;
                }

                plFc = null;
                foreach (Face fc in solid.Faces)
                {
                    plFc = fc as PlanarFace;
                    if (null != plFc)
                    {
                        if (f0.Equals(0))
                        {
                            if (Math.Abs(Math.Round(plFc.Normal().Z, 1)) != 1 && fc.IsValid())
                            {
                                lstFace.Add(fc);
                            }
                        }
                        else
                        {
                            if (Math.Round(plFc.Normal().Z, 1) == f0 && fc.IsValid())
                            {
                                lstFace.Add(fc);
                            }
                        }

                    }
                    else if (fc is CylindricalFace && subfacetype == SubfaceType.Side)
                    {
                        if (fc.IsValid())
                        {
                            lstFace.Add(fc);
                        }
                    }
                    else if (fc is RevolvedFace && subfacetype == SubfaceType.Side)
                    {
                        if (fc.IsValid())
                        {
                            lstFace.Add(fc);
                        }
                    }
                    else if (fc is RuledFace && subfacetype == SubfaceType.Side)
                    {
                        if (fc.IsValid())
                        {
                            lstFace.Add(fc);
                        }
                    }
                }
            }

            return lstFace;
        }

        /// <summary>
        /// Intersects a curve with the solid and returns the resulting segments. A non-null type
        /// overrides the option's ResultType, and a null intersection result gives an empty list.
        /// </summary>
        public static List<Curve> IntersectWithCurve(this Solid solid, Curve curve, SolidCurveIntersectionMode? type)
        {
            var _options = new SolidCurveIntersectionOptions();
            if (type != null)
            {
                _options.ResultType = (SolidCurveIntersectionMode)type;
            }

            SolidCurveIntersection intersections = solid.IntersectWithCurve(curve, _options);

            List<Curve> lst = new List<Curve>();
            if (intersections != null)
            {
                for (int i = 0; i < intersections.SegmentCount; i++)
                {
                    lst.Add(intersections.GetCurveSegment(i));
                }
            }
            return lst;
        }

        /// <summary>
        /// Concatenates the tessellation points of every valid face. Points on shared edges appear
        /// once for each face that tessellates them.
        /// </summary>
        public static List<XYZ> Tessellate(this Solid solid)
        {
            List<XYZ> lstXYZ = new List<XYZ>();
            if (solid.IsValid())
            {
                foreach (Face fc in solid.Faces)
                {
                    if (fc.IsValid())
                    {
                        lstXYZ.AddRange(fc.Tessellate());
                    }
                }
            }

            return lstXYZ;
        }

        /// <summary>
        /// Builds an eight-character identifier from the solid's geometry. The tessellated points
        /// are sorted by X, then Y, then Z, converted with PointTo and joined into one string,
        /// which is hashed through GetGuid. The first four bytes of that value are read as an
        /// integer, taken as an absolute value, passed through PostZero(8) and cut to eight
        /// characters. Solids with the same tessellated points in any face order give the same
        /// identifier. A null solid gives "0".
        /// </summary>
        public static string UniqueId(this Solid solid)
        {
            if (solid == null)
            {
                return "0";
            }

            var id = Math.Abs(BitConverter.ToInt32(string.Join("", solid.Tessellate().OrderBy(x => x[0]).ThenBy(x => x[1]).ThenBy(x => x[2]).Select(x => x.PointTo()).ToList()).GetGuid().ToByteArray(), 0)).ToString().PostZero(8);

            return id.Substring(0, 8);
        }
    }
}
