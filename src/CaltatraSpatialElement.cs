/*
 * Extension methods on Revit rooms, spaces and other spatial elements: matching a room to its MEP
 * space and back, pulling boundary faces, curve loops and areas, listing bounding elements by
 * category, and testing whether points lie inside. Room and space matching narrows candidates in
 * stages: same associated name and number, then same level name, then same level elevation, then a
 * geometric test of the source's location point against each candidate's solid. All the category
 * filters and the opening search go through GetBoundaryElements, which runs
 * SpatialElementGeometryCalculator and returns each host or linked bounding element once. Geometry
 * helpers that take a RevitLinkInstance use it to move results through the link's total transform
 * or to build solids. Most failures are caught and become false, an empty list, a dropped loop or
 * a fallback path rather than an exception.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public static class CaltatraSpatialElement
    {

        /// <summary>
        /// Finds the MEP space tied to this room, searching the documents Mc_Collector.CollectDocs
        /// returns for the active document. A later stage replaces the candidate set only when it
        /// still has more than one match, so a stage with no matches leaves the earlier set in
        /// place. Returns null if no candidate passes the final containment test.
        /// </summary>
        public static McElement GetSpace(this Room room)
        {
            Document doc = McDocument.ActiveDocument;
            string room_name = room.get_Parameter(BuiltInParameter.ROOM_NAME).AsString();
            string room_number = room.get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString();
            // Candidates are spaces whose associated room name and number both equal the room's
            // own name and number.
            var spaces = Mc_Collector.CollectToElements(
                Mc_Collector.OfCategory(
                    Mc_Collector.CollectDocs(doc, true, true),
                    BuiltInCategory.OST_MEPSpaces
                )).
                Where(x =>
                    x.Element.
                    get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NAME).
                    AsString().
                    Equals(room_name)
                    &
                    x.Element.
                    get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER).
                    AsString().
                    Equals(room_number));
            // A single name-and-number match is taken at once, with no geometric check.
            if (spaces.Count() == 1)
            {
                return spaces.First();
            }
            string level_room_name = room.GetLevelName();
            // Tie-break by level name: if two spaces match, one on "Level 1" and one on "Level 2",
            // and the room is on "Level 2", only that space is left and returned.
            var level_space = spaces.Where(x => x.GetLevelName() == level_room_name).ToList();
            if (level_space.Count() == 1)
            {
                return level_space.First();
            }
            // Several matches on the same level shrink the set; none leaves all name matches for
            // the elevation stage.
            if (level_space.Count() > 1)
            {
                spaces = level_space;
            }
            // Compares level elevations with CaltatraMath.IsEquals, so spaces on differently named
            // levels at the same height can still match.
            double level_room_z = room.GetLevel().ProjectElevation;
            var level_z_space = spaces.Where(x =>
             CaltatraMath.IsEquals(x.Element.GetLevel().ProjectElevation, level_room_z)).ToList();
            if (level_z_space.Count() == 1)
            {
                return level_z_space.First();
            }
            else if (level_z_space.Count() > 1)
            {
                spaces = level_z_space;
            }

            // Last resort: the room's location point is moved vertically to each candidate's
            // bounding-box mid height and tested against the candidate's solid; the first
            // candidate containing it is returned. Any exception while building the box or solid
            // makes that candidate fail rather than stopping the search.
            XYZ pt_room = room.GetLocationPoint();
            return spaces.Where(x =>
             {
                 try
                 {
                     double zmid = CaltatraBoundingBox.MidPoint(CaltatraBoundingBox.GetBoundingBoxXYZ(x)).Z;
                     var pt_tr = CaltatraTransform.TransformZ(pt_room, ZType.MoveTo, zmid);
                     var solid = CaltatraSolid.GetSolid(x);
                     return CaltatraXYZ.InSolid(pt_tr, solid);
                 }
                 catch
                 {
                     return false;
                 }
             }).FirstOrDefault();

        }

        /// <summary>
        /// Finds the room for this space: the room the space itself reports, or else a search
        /// mirroring GetSpace over the rooms from the CollectDocs call with different flags. If the
        /// elevation stage does not give exactly one room, the name-based candidates are dropped
        /// and all rooms are re-collected by area.
        /// </summary>
        public static McElement GetRoom(this Space space)
        {
            if (space.Room != null)
            {
                // When the space already reports a room, it is returned without any search.
                return space.Room.ToMc();
            }

            Document doc = McDocument.ActiveDocument;
            // The space's associated room name and number are compared with each room's own name
            // and number.
            string room_name = space.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NAME).AsString();
            string room_number = space.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER).AsString();
            var rooms = Mc_Collector.CollectToElements(
                Mc_Collector.OfCategory(
                    Mc_Collector.CollectDocs(doc, false, true),
                    BuiltInCategory.OST_Rooms
                )).
                Where(x =>
                    x.Element.
                    get_Parameter(BuiltInParameter.ROOM_NAME).
                    AsString().
                    Equals(room_name)
                    &
                    x.Element.
                    get_Parameter(BuiltInParameter.ROOM_NUMBER).
                    AsString().
                    Equals(room_number));
            // A single name-and-number match is returned at once.
            if (rooms.Count() == 1)
            {
                return rooms.First();
            }
            // Narrows by level name first; more than one hit on the space's level shrinks the set.
            string level_room_name = space.GetLevelName();
            var level_rooms = rooms.Where(x => x.GetLevelName() == level_room_name).ToList();
            if (level_rooms.Count() == 1)
            {
                return level_rooms.First();
            }
            if (level_rooms.Count() > 1)
            {
                rooms = level_rooms;
            }
            // Only a single elevation match is returned here; any other count falls through to the
            // area search below.
            double level_room_z = space.GetLevel().ProjectElevation;
            var level_z_room = rooms.Where(x =>
             CaltatraMath.IsEquals(x.Element.GetLevel().ProjectElevation, level_room_z)).ToList();
            if (level_z_room.Count() == 1)
            {
                return level_z_room.First();
            }

            // New candidates are all rooms whose area equals the space's area within 1e-4, no
            // matter their name or number, so this stage can match rooms the earlier stages ruled
            // out.
            double space_area = space.Area;
            rooms = Mc_Collector.CollectToElements(
                Mc_Collector.OfCategory(
                    Mc_Collector.CollectDocs(doc, false, true),
                    BuiltInCategory.OST_Rooms
                )).
                    Where(x => CaltatraMath.IsEquals(((SpatialElement)x.Element).Area, space_area, 1e-4)).
                    ToList();

            // Tests the space's location point inside each candidate at up to three heights:
            // bounding-box mid height, then ToFt(100) below the box top, then ToFt(100) above the
            // box bottom. For a box from Z 0 to Z 10 the point is tried at Z 5, then 10 minus the
            // offset, then 0 plus the offset.
            XYZ pt_room = space.GetLocationPoint();
            return rooms.Where(x =>
             {
                 try
                 {
                     var bb = CaltatraBoundingBox.GetBoundingBoxXYZ(x);
                     double zmid = CaltatraBoundingBox.MidPoint(bb).Z;
                     var pt_tr = CaltatraTransform.TransformZ(pt_room, ZType.MoveTo, zmid);
                     var solid = CaltatraSolid.GetSolid(x);
                     bool Iinside = CaltatraXYZ.InSolid(pt_tr, solid);
                     if (!Iinside)
                     {
                         double zmax = bb.Max.Z - CaltatraConverter.ToFt(100);
                         pt_tr = CaltatraTransform.TransformZ(pt_room, ZType.MoveTo, zmax);
                         Iinside = CaltatraXYZ.InSolid(pt_tr, solid);
                         if (!Iinside)
                         {
                             double zmin = bb.Min.Z + CaltatraConverter.ToFt(100);
                             pt_tr = CaltatraTransform.TransformZ(pt_room, ZType.MoveTo, zmin);
                             Iinside = CaltatraXYZ.InSolid(pt_tr, solid);
                         }
                     }
                     return Iinside;
                 }
                 catch (Exception ex)
                 {
                     // A failed candidate is logged with the exception message and counted as not
                     // containing the point.
                     NLogU.SetLogger("ex=" + ex.Message + ":" + NLogU.Get());
                     return false;
                 }
             }).FirstOrDefault();

        }

        /// <summary>
        /// Returns the valid boundary subfaces of the requested type (for example top or side)
        /// computed at the finish boundary, with free boundary faces stored. If the calculator path
        /// throws, it falls back to the union of the closed shell solids built with the link
        /// instance, whose faces of that type are returned. The link instance is used only in that
        /// fallback.
        /// </summary>
        public static IEnumerable<Face> FacesGeometryCalculator(
            this SpatialElement spatial,
            RevitLinkInstance rlink,
            SubfaceType subfacetype)
        {
            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
            opt.StoreFreeBoundaryFaces = true;
            opt.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;

            List<Face> faces = new List<Face>();
            try
            {

                SpatialElementGeometryCalculator calc =
                              new SpatialElementGeometryCalculator(spatial.Document, opt);

                // Filled through the out parameter of GetFaces and then used to look up boundary
                // info for each face.
                SpatialElementGeometryResults results = null;

                foreach (Face face in spatial.GetFaces(calc, out results))
                {
                    // Faces without boundary info give no subfaces and are skipped.
                    if (results.GetBoundaryFaceInfo(face).Count > 0)
                    {
                        foreach (SpatialElementBoundarySubface subFace in results.GetBoundaryFaceInfo(face))
                        {
                            // Subfaces are kept only when valid and of the requested type; the
                            // rest are ignored.
                            if (subFace.Valid && subFace.SubfaceType == subfacetype)
                            {
                                faces.Add(subFace.GetSubface());
                            }                           
                        }
                    }
                }
            }
            catch
            {
                // For a spatial element that is neither a Room nor a Space, solid stays null and
                // is still passed to GetFaces.
                Solid solid = null;
                if (spatial is Autodesk.Revit.DB.Architecture.Room)
                {
                    solid = CaltatraSolid.Union(
                        CaltatraSolid.GetSolids((spatial as Autodesk.Revit.DB.Architecture.Room).ClosedShell, rlink));
                }
                else if (spatial is Autodesk.Revit.DB.Mechanical.Space)
                {
                    solid = CaltatraSolid.Union(
                        CaltatraSolid.GetSolids((spatial as Autodesk.Revit.DB.Mechanical.Space).ClosedShell, rlink));

                }
                faces = CaltatraSolid.GetFaces(solid, subfacetype).ToList();             
            }
            return faces;
        }

        /// <summary>
        /// Takes the first loop from CurveLoops; First throws InvalidOperationException when no
        /// loop could be built.
        /// </summary>
        public static CurveLoop BaseCurveLoop(this SpatialElement spatial, RevitLinkInstance rlink)
        {
            return spatial.CurveLoops(rlink).First();
        }

        /// <summary>
        /// Adds up the areas of the base curve loops of every top face of the element's solid
        /// shell, so a shell with several top faces gives their total.
        /// </summary>
        public static double BaseArea(this SpatialElement spatial)
        {
            return
            CaltatraSolid.
                GetFaces(spatial.GetSolidShell(null), SubfaceType.Top).
                Select(x => CaltatraFace.CurveloopBase(x)).
                Select(x => CaltatraCurveLoop.Area(x)).
                Sum();
        }

        /// <summary>
        /// Builds one CurveLoop per boundary segment list at the finish boundary, without free
        /// boundary faces. Each segment's curve is cloned and, when a link is given, moved by the
        /// link's total transform before being appended. A list whose curves cannot be appended as
        /// a loop throws inside the try and is dropped quietly, so fewer loops than boundaries may
        /// come back.
        /// </summary>
        public static IEnumerable<CurveLoop> CurveLoops(this SpatialElement spatial, RevitLinkInstance rlink)
        {
            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
            opt.StoreFreeBoundaryFaces = false;
            opt.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;

            SpatialElementGeometryCalculator calc =
                          new SpatialElementGeometryCalculator(spatial.Document, opt);


            List<CurveLoop> curveLoops = new List<CurveLoop>();
            IList<IList<BoundarySegment>> boundSegArr = spatial.GetBoundarySegments(opt);
            foreach (IList<BoundarySegment> boundSegList in boundSegArr)
            {
                // A fresh loop per boundary list keeps a failed list from affecting the loops
                // already collected.
                CurveLoop curveLoop = new CurveLoop();
                try
                {
                    foreach (BoundarySegment boundSeg in boundSegList)
                    {
                        Curve curve = boundSeg.GetCurve().Clone();
                        if (rlink != null)
                        {
                            curve = curve.CreateTransformed(rlink.GetTotalTransform());
                        }
                        curveLoop.Append(curve);
                    }
                    curveLoops.Add(curveLoop);
                }
                catch
                {

                }

            }
            return curveLoops;
        }

        /// <summary>
        /// отримати  boundariest
        /// </summary>
        /// <param name="spatial"></param>
        /// <returns></returns>
        public static IEnumerable<McElement> GetBoundarySegments(this SpatialElement spatial)
        {
            // Default options are used here, unlike the finish-boundary settings in the other
            // methods.
            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
            IList<IList<BoundarySegment>> boundarySegments =
                    spatial.GetBoundarySegments(opt);
            CurveArrArray arrayOfArrays = new CurveArrArray();


            List<McElement> mlist = new List<McElement>();
            foreach (IList<BoundarySegment> thisArray in boundarySegments)
            {
                foreach (BoundarySegment b in thisArray)
                {
                    // Segments without a bounding element carry InvalidElementId and add nothing.
                    if (b.ElementId != ElementId.InvalidElementId)
                    {
                        // A segment whose element is a link instance is resolved in the linked
                        // document through LinkElementId and wrapped with its link; other ids are
                        // wrapped as host elements.
                        var link = spatial.Document.GetElement(b.ElementId) as RevitLinkInstance;
                        if (link != null)
                        {
                            Element el = link.GetLinkDocument().GetElement(b.LinkElementId);
                            mlist.Add(McElement.Create(el, link));
                        }
                        else
                        {
                            mlist.Add(
                                McElement.Create(b.ElementId.ToElement())
                                );
                        }
                    }
                }
            }
            // Duplicates are not removed: an element bounding several segments appears once for
            // each segment.
            return mlist;
        }

        /// <summary>
        /// Определение, относится ли данная точка к закрытому пространству (Комната или зона)
        /// </summary>
        /// <param name="spatial"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static bool IsInside(this SpatialElement spatial, XYZ point)
        {
            // Dispatches to the Revit point test for rooms or spaces; any other SpatialElement
            // kind returns false.
            if (spatial is Room)
            {
                if ((spatial as Room).IsPointInRoom(point))
                {
                    return true;
                }
            }
            else if (spatial is Space)
            {

                if ((spatial as Space).IsPointInSpace(point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as one point is inside; an empty list gives false.
        /// </summary>
        public static bool IsInside(this SpatialElement spatial, List<XYZ> pnts)
        {
            foreach (var pnt in pnts)
            {
                if (IsInside(spatial, pnt)) return true;
            }
            return false;
        }



        /// <summary>
        /// Collects each distinct element behind the boundary subfaces of this room or space,
        /// whether in the host document or a linked one. If the geometry calculation throws, an
        /// empty list is returned.
        /// </summary>
        public static IEnumerable<McElement> GetBoundaryElements(this SpatialElement spatial)
        {
            Document doc = spatial.Document;
            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
            opt.StoreFreeBoundaryFaces = true;
            opt.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;

            SpatialElementGeometryCalculator calc =
                          new SpatialElementGeometryCalculator(doc, opt);
            IList<McElement> elements = new List<McElement>();
            List<string> ids = new List<string>();

            SpatialElementGeometryResults results = null;
            try
            {
                results = calc.CalculateSpatialElementGeometry(spatial);
            }
            catch
            {
                return elements;
            }
            if (results != null)
            {
                foreach (Face face in results.GetGeometry().Faces)
                {
                    foreach (SpatialElementBoundarySubface subFace in results.GetBoundaryFaceInfo(face))
                    {
                        Element el = null;
                        RevitLinkInstance link = null;
                        // The host document is tried first; only when that gives no element is the
                        // subface's link instance checked.
                        el = doc.GetElement(subFace.SpatialBoundaryElement.HostElementId);
                        if (el == null)
                        {
                            ElementId linkId = subFace.SpatialBoundaryElement.LinkInstanceId;
                            // An IntegerValue of -1 marks an invalid link id, meaning the subface
                            // has no linked bounding element.
                            if (linkId.IntegerValue != -1)
                            {
                                link = doc.GetElement(linkId) as RevitLinkInstance;
                                el = link.GetLinkDocument().GetElement(subFace.SpatialBoundaryElement.LinkedElementId);
                            }
                        }
                        if (el != null)
                        {
                            // Dedup key is the element id, plus ":" and the link id for linked
                            // elements, so element 123 seen through link 456 gives "123:456" and
                            // counts apart from host element 123 or the same element through
                            // another link. The first subface that yields a key decides the entry.
                            string id = el.Id.IntegerValue.ToString();
                            if (link != null)
                            {
                                id += ":" + link.Id.IntegerValue.ToString();
                            }
                            if (!ids.Contains(id))
                            {
                                ids.Add(id);
                                McElement element = new McElement(el, link);
                                elements.Add(element);
                            }
                        }
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Each of these category filters re-runs the full geometry calculation in
        /// GetBoundaryElements every time it is called.
        /// </summary>
        public static IEnumerable<McElement> GetBoundaryWalls(this SpatialElement spatial)
        {
            return spatial.GetBoundaryElements().Where(x => x.Element.BuiltCategory() == BuiltInCategory.OST_Walls);
        }

        public static IEnumerable<McElement> GetBoundaryFloors(this SpatialElement spatial)
        {
            return spatial.GetBoundaryElements().Where(x => x.Element.BuiltCategory() == BuiltInCategory.OST_Floors);
        }

        public static IEnumerable<McElement> GetBoundaryColumns(this SpatialElement spatial)
        {
            // Both architectural and structural columns count as boundary columns.
            return spatial.GetBoundaryElements().Where(x => x.Element.BuiltCategory() == BuiltInCategory.OST_Columns
                                                        || x.Element.BuiltCategory() == BuiltInCategory.OST_StructuralColumns);
        }

        public static IEnumerable<McElement> GetBoundaryCeilings(this SpatialElement spatial)
        {
            return spatial.GetBoundaryElements().Where(x => x.Element.BuiltCategory() == BuiltInCategory.OST_Ceilings);
        }

        public static IEnumerable<McElement> GetBoundaryRoofs(this SpatialElement spatial)
        {
            return spatial.GetBoundaryElements().Where(x => x.Element.BuiltCategory() == BuiltInCategory.OST_Roofs);
        }

        /// <summary>
        /// Finds openings and family instances nested in the boundary elements that CaltatraOpening
        /// reports as touching this spatial element. The result is lazy, so the boundary
        /// calculation and opening checks run only when it is enumerated.
        /// </summary>
        public static IEnumerable<McElement> GetBoundaryOpenings(this SpatialElement spatial)
        {
            // The element's link-aware id is taken once and compared with the Id of each spatial
            // element an opening reports.
            string spat_id = spatial.ToIdLink();
            var elements = spatial.GetBoundaryElements().SelectMany(x => x.NestedElements()).
                    Where(x =>
                    {
                        if (x.Element is Opening)
                        {
                            var op = x.Element as Opening;
                            var bic = x.Element.BuiltCategory();
                            try
                            {
                                // An opening counts if any spatial element it reports has the same
                                // id; an exception from the lookup drops it.
                                return CaltatraOpening.GetSpatialElements(op).
                                        FirstOrDefault(y => y.Id == spat_id) != null;
                            }
                            catch
                            {
                                return false;
                            }
                        }
                        else if (x.Element is FamilyInstance)
                        {
                            var op = x.Element as FamilyInstance;
                            try
                            {
                                return CaltatraOpening.GetSpatialElements(op).
                                        FirstOrDefault(y => y.Id == spat_id) != null;
                            }
                            catch
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // Nested elements that are neither openings nor family instances are
                            // never returned.
                            return false;
                        }
                    });
            return elements;
        }

    }
}
