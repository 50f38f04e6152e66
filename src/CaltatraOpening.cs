/*
 * Extension methods for window and door family instances and for plane Opening elements. The rooms
 * on either side of an opening are found by probing two points, one each way from the midpoint of
 * the opening's base curve, perpendicular to that curve. The probe distance is the width of the
 * host wall plus any joined walls that the opening also cuts, plus 50 passed through ToFt.
 * GetJoinedElements supplies those neighbouring walls. The same base-curve geometry builds normal
 * lines through the opening's centre, and plane openings get width, height and area from their
 * boundary rectangle or boundary curves.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Quavevia.Proc;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI.Selection;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Класс расширений для элементов Плоскостных проемов и Оконно-дверных проемов
    /// </summary>
    public static class CaltatraOpening
    {
        /// <summary>
        /// Получить помещения (квартиры или комн.) - Метод для Оконно-дверных проемов
        /// </summary>
        /// <param name="opening">Проем</param>
        /// <param name="rlink">Активная модель если NULL</param>
        public static IEnumerable<McElement> GetSpatialElements(this FamilyInstance opening, RevitLinkInstance rlink)
        {
            // With no link, the rooms come from the instance's own FromRoom and ToRoom; with a
            // link, they come from the geometric probe in GetSpatialElementsFI.
            var list = new List<McElement>();
            if (rlink == null)
            {
                SpatialElement roomOrSpace = null;
                // FromRoom and ToRoom each sit in their own try, so an exception from one is
                // swallowed and the other can still be added. No duplicate check is made, so one
                // room returned by both is listed twice.
                try
                {
                    roomOrSpace = opening.FromRoom;
                    if (roomOrSpace != null)
                    {
                        list.Add(roomOrSpace.ToMc());
                    }
                }
                catch
                {

                }
                try
                {
                    roomOrSpace = opening.ToRoom;
                    if (roomOrSpace != null)
                    {
                        list.Add(roomOrSpace.ToMc());
                    }
                }
                catch
                {

                }
            }
            else
            {
                // GetSpatialElementsFI already filters by IsPrimary, so the filter below only
                // repeats it on this branch.
                list = GetSpatialElementsFI(opening, rlink);
            }
            // Where is deferred: IsPrimary runs only when the caller enumerates the result.
            return list.Where(x => x.IsPrimary());
        }          

        /// <summary>
        /// Passes a null link, so only the FromRoom/ToRoom route is used.
        /// </summary>
        public static IEnumerable<McElement> GetSpatialElements(this FamilyInstance opening)
        {
            return opening.GetSpatialElements(null);
        }
        /// <summary>
        /// Always searches the active document through GetRoomAtPoint.
        /// </summary>
        public static IEnumerable<McElement> GetSpatialElements(this Autodesk.Revit.DB.Opening opening)
        {
            return GetSpatialElementsOP(opening, null);
        }
        static List<McElement> GetSpatialElementsFI(FamilyInstance elem_this, RevitLinkInstance rlink)
        {
            double zO = elem_this.BBMax().Z;
            List<int> roomsIDs = new List<int>();
            List<McElement> spaces = new List<McElement>();
            bool getFromInternal = true;
            if (spaces.Count == 2)
            {
                if (spaces[0].Element.BBMax().Z >= zO && spaces[1].Element.BBMax().Z >= zO)
                {
                    getFromInternal = false;
                }
            }
            if (elem_this.Host == null)
            {
                getFromInternal = true;
            }

            if (spaces.Count < 2 || getFromInternal)
            {
                Curve curvef = null;
                // If BaseCurve throws, curvef stays null, the block below is skipped and the
                // method returns an empty list.
                try
                {
                    curvef = elem_this.BaseCurve(rlink);
                }
                catch
                {
                }
                if (curvef != null)
                {
                    // Offset reaches past the faces of every wall the opening cuts. Example: a
                    // host 0.8 wide and one joined lining 0.1 wide gives 0.9 plus ToFt(50).
                    double offset = elem_this.GetThicknessWallsOfOpening() + 50d.ToFt();
                    double angle = curvef.Angle();
                    double h = CaltatraElement.Height(elem_this);
                    // orp is the midpoint of the base curve raised by half the opening height, so
                    // it sits at mid-height of the opening.
                    XYZ orp = curvef.MidPoint().TransformZ(ZType.Add, h / 2);
                    // Ang90 and Ang270 move orp by offset at right angles to the curve's angle,
                    // one point on each side of the wall.
                    XYZ point1 = orp.TransformXY(AnglePlus.Ang90, angle, offset);
                    XYZ point2 = orp.TransformXY(AnglePlus.Ang270, angle, offset);

                    // Both ends are lowered from mid-height to 50 above the base, which puts the
                    // probe line near the sill.
                    var line = Line.CreateBound(point1.TransformZ(ZType.Add, -h / 2 + 50d.ToFt()), point2.TransformZ(ZType.Add, -h / 2 + 50d.ToFt()));

                    var doc = McDocument.ActiveDocument;
                    if (rlink != null)
                        rlink.GetLinkDocument();
                    // The line is widened by 5 into a closed loop and extruded h/2. Its outline is
                    // used only as a bounding-box filter for the room query.
                    var loop = line.ToCurveloop(5d.ToFt());
                    Solid s = loop.ToSolid(h / 2);

                    // The two flags pick the active document when there is no link and linked
                    // documents otherwise. Rooms with area not above 1e-9 are dropped, so rooms
                    // without a measurable area never match.
                    var S = Mc_Collector.CollectDocs(McDocument.ActiveDocument, rlink == null, rlink != null)
                        .OfClass(typeof(SpatialElement)).OfCategory(BuiltInCategory.OST_Rooms).OfBoundingBox(s.ToOutline()).CollectToElements()
                        .Where(x => x.Element is SpatialElement).Where(x => ((SpatialElement)x.Element).Area > 0.000000001).ToList();

                    // The half-line from point1 to the centre picks the first room on that side.
                    // FirstOrDefault yields null when no room solid meets it, and IsValid then
                    // decides whether it is added.
                    var line2 = Line.CreateBound(point1.TransformZ(ZType.Add, -h / 2 + 50d.ToFt()), orp.TransformZ(ZType.Add, -h / 2 + 50d.ToFt()));
                    var firstRoom = S.Where(x => x.GetSolid().IsIntersecting(line2)).FirstOrDefault();
                    
                    // The same test is repeated for the point2 side. If one room meets both
                    // half-lines, it is added twice.
                    line2 = Line.CreateBound(point2.TransformZ(ZType.Add, -h / 2 + 50d.ToFt()), orp.TransformZ(ZType.Add, -h / 2 + 50d.ToFt()));
                    var secondRoom = S.Where(x => x.GetSolid().IsIntersecting(line2)).FirstOrDefault();

                    if (firstRoom.IsValid())
                    {
                        spaces.Add(firstRoom);
                    }
                    if (secondRoom.IsValid())
                    {
                        spaces.Add(secondRoom);
                    }
                }
            }
            return spaces.Where(x => x.IsPrimary()).ToList();
        }

        /// <summary>
        /// Получить соединенные элементы MEP 
        /// </summary>
        public static IEnumerable<Element> GetJoinedElements(this Element elem)
        {
            // Ids are gathered in three passes: MEP connector elements for pipes and family
            // instances, elements joined at either end of a location curve, and geometry-joined
            // elements. The last two passes skip ids that are already present.
            List<ElementId> ids = new List<ElementId>();

            if (elem is Pipe)
            {
                ids.AddRange(((Pipe)elem).GetConnectorElements().Select(x => x.Id));
            }
            else if (elem is FamilyInstance)
            {
                ids.AddRange((((FamilyInstance)elem).GetConnectorElements()).Select(x => x.Id));
            }
            if (elem.Location is LocationCurve)
            {
                var p = elem.Location as LocationCurve;
                // Indices 0 and 1 are the start and end of the location curve.
                var start = p.get_ElementsAtJoin(0);
                var end = p.get_ElementsAtJoin(1);
                foreach (var item in start)
                {
                    ElementId v = ((Element)item).Id;
                    if (!ids.Contains(v))
                    {
                        ids.Add(v);
                    }
                }
                foreach (var item in end)
                {
                    ElementId v = ((Element)item).Id;
                    if (!ids.Contains(v))
                    {
                        ids.Add(v);
                    }
                }
            }

            foreach (var item in JoinGeometryUtils.GetJoinedElements(elem.Document, elem))
            {
                if (!ids.Contains(item)) 
                {
                    ids.Add(item);
                }
            }
            // Removes the element's own id, which can come back from the join queries. List.Remove
            // drops only its first occurrence.
            ids.Remove(elem.Id);
            // Ids are resolved in the element's own document, so a linked element's neighbours
            // come from the link.
            return ids.ToElements(elem.Document);

        }

        /// <summary>
        /// Returns 0 when the host is not a Wall. Otherwise the total starts at the host width.
        /// Joined walls whose FindInserts (all four flags true) include this opening are added.
        /// Walls joined to those walls, other than the host and the first ring, are then checked
        /// the same way, so the count reaches two joins away from the host.
        /// </summary>
        static double GetThicknessWallsOfOpening(this Element windoor)
        {
            var host = windoor.Host() as Wall;
            double area = 0;
            if (host != null)
            {
                area = host.Width;

                var pp = host.GetJoinedElements();

                List<Wall> walls = new List<Wall>();
                List<Wall> walls_ = new List<Wall>();

                foreach (Element item in pp)
                {
                    if (item is Wall)
                    {
                        var t = ((Wall)item).FindInserts(true, true, true, true);
                        // Ids are compared by IntegerValue, matching inserts by id number.
                        if (t.Where(x => x.IntegerValue.Equals(windoor.Id.IntegerValue)).Count() > 0)
                        {
                            walls.Add(item as Wall);
                            walls_.Add(item as Wall);
                        }
                    }
                }

                foreach (var item in walls)
                {
                    var l_ = item.GetJoinedElements();
                    foreach (var item2 in l_)
                    {
                        // Excluding the host and the first-ring walls keeps their widths from
                        // being counted a second time in walls_.
                        if (item2 is Wall && !(walls.Select(x => x.Id.IntegerValue).Contains(item2.Id.IntegerValue)) && !(host.Id.IntegerValue == item2.Id.IntegerValue))
                        {
                            var t = ((Wall)item2).FindInserts(true, true, true, true);
                            if (t.Where(x => x.IntegerValue.Equals(windoor.Id.IntegerValue)).Count() > 0)
                            {
                                walls_.Add(item2 as Wall);
                            }
                        }
                    }
                }
                // Example: a host 0.5 wide with one joined wall 0.1 wide that holds the same
                // insert gives 0.6.
                return walls_.Select(x => x.Width).Sum() + area;
            }
            return 0;
        }
        #region Opening
        /// <summary>
        /// Uses the same probe points as the family-instance version but asks GetRoomAtPoint
        /// instead of intersecting solids. BaseCurve is not wrapped in try here, so its exceptions
        /// reach the caller. roomsIDs keeps a room from being added twice when both sides fall in
        /// it.
        /// </summary>
        static List<McElement> GetSpatialElementsOP(Autodesk.Revit.DB.Opening elem_this, RevitLinkInstance rlink)
        {
            double zO = elem_this.BBMax().Z;
            List<int> roomsIDs = new List<int>();
            List<McElement> spaces = new List<McElement>();
            bool getFromInternal = true;
            if (spaces.Count == 2)
            {
                if (spaces[0].Element.BBMax().Z >= zO && spaces[1].Element.BBMax().Z >= zO)
                {
                    getFromInternal = false;
                }
            }
            if (elem_this.Host == null)
            {
                getFromInternal = true;
            }
            if (spaces.Count < 2 || getFromInternal)
            {
                var curvef = elem_this.BaseCurve(rlink);
                double offset = elem_this.GetThicknessWallsOfOpening() + 50d.ToFt();
                double angle = curvef.Angle();
                // The call is unqualified with an Opening argument, so it binds to the
                // bounding-box Height defined in this class.
                double h = Height(elem_this);

                XYZ orp = curvef.MidPoint().TransformZ(ZType.Add, h / 2);
                XYZ point1 = orp.TransformXY(AnglePlus.Ang90, angle, offset);
                XYZ point2 = orp.TransformXY(AnglePlus.Ang270, angle, offset);

                Document doc = McDocument.ActiveDocument;
                // With a link, the room lookup runs in the linked document. The probe points come
                // from BaseCurve(rlink) and are used without further transformation.
                if (rlink != null)
                    doc = rlink.GetLinkDocument();

                // Each side is probed 50 above the bottom of the opening first. If no room is
                // there, it is probed 50 below the top, which catches rooms that do not reach down
                // to the sill.
                var r = doc.GetRoomAtPoint(point1.TransformZ(ZType.Add, -h / 2 + 50d.ToFt()));
                if (r == null)
                    r = doc.GetRoomAtPoint(point1.TransformZ(ZType.Add, h / 2 - 50d.ToFt()));
                if (r != null && !roomsIDs.Contains(r.Id.IntegerValue))
                {
                    // McElement.Create pairs each room with the link instance, which is null for
                    // the active model.
                    spaces.Add(McElement.Create(r, rlink));
                    roomsIDs.Add(r.Id.IntegerValue);
                }

                var r_ = doc.GetRoomAtPoint(point2.TransformZ(ZType.Add, -h / 2 + 50d.ToFt()));
                if (r_ == null)
                    r_ = doc.GetRoomAtPoint(point2.TransformZ(ZType.Add, h / 2 - 50d.ToFt()));
                if (r_ != null && !roomsIDs.Contains(r_.Id.IntegerValue))
                {
                    spaces.Add(McElement.Create(r_, rlink));
                    roomsIDs.Add(r_.Id.IntegerValue);
                }
            }
            return spaces.Where(x => x.IsPrimary()).ToList();
        }


        /// <summary>
        /// Получить помещения (квартиры или комн.) - Метод для плоскостных проемов
        /// </summary>
        /// <param name="elem">Проем</param>
        /// <param name="rlink">Активная модель если NULL</param>
        public static IEnumerable<McElement> GetSpatialElements(this Autodesk.Revit.DB.Opening elem, RevitLinkInstance rlink)
        {
            // Each result is rebuilt through McElement.Create from its Element and LinkElement
            // before it is returned.
            return GetSpatialElementsOP(elem, rlink).Select(x => McElement.Create(x.Element, x.LinkElement));
        }

        /// <summary>
        /// Нормаль к оси проема
        /// </summary>
        /// <param name="opening">Проем</param>
        /// <param name="rlink">Активная модель если NULL</param>
        /// <returns>Линия</returns>
        public static Line GetLineNormal(this Element opening, RevitLinkInstance rlink)
        {
            // Default half-length is 1000 passed through ToFt.
            return GetLineNormal(opening, rlink, 1000d.ToFt());
        }

        /// <summary>
        /// Нормаль к оси проема с указанием значения
        /// </summary>
        /// <param name="opening">Проем</param>
        /// <param name="rlink">Активная модель если NULL</param>
        /// <param name="ray_value">Длина нормали</param>
        public static Line GetLineNormal(this Element opening, RevitLinkInstance rlink, double ray_value)
        {
            var baseCurve = opening.BaseCurve(rlink);
            double h = CaltatraElement.Height(opening);
            double angle = baseCurve.Angle();
            // The centre is the base-curve midpoint raised to half the height. p1 and p2 lie
            // ray_value away on each side perpendicular to the curve, so the returned horizontal
            // line is 2 × ray_value long.
            XYZ p = baseCurve.MidPoint().TransformZ(ZType.Add, h / 2);

            XYZ p1 = p.TransformXY(AnglePlus.Ang90, angle, ray_value);
            XYZ p2 = p.TransformXY(AnglePlus.Ang270, angle, ray_value);

            return Line.CreateBound(p1, p2);
        }

        /// <summary>
        /// Нормаль к оси проема
        /// </summary>
        /// <param name="elem">Проем</param>
        /// <returns>Линия</returns>
        public static Line GetLineNormal(this McElement elem)
        {
            // The stored LinkElement is used as the link, so linked elements take their base curve
            // in the link's context.
            return GetLineNormal(elem.Element, elem.LinkElement, 1000d.ToFt());
        }

        /// <summary>
        /// Нормаль к оси проема с указанием значения
        /// </summary>
        /// <param name="elem">Проем</param>
        /// <param name="ray_value">Длина нормали</param>
        public static Line GetLineNormal(this McElement elem, double ray_value)
        {
            return GetLineNormal(elem.Element, elem.LinkElement, ray_value);
        }

        /// <summary>
        /// Ширина петли - метод для плоскостных проемов
        /// </summary>
        /// <param name="opening">Проем</param>
        public static double Width(this Autodesk.Revit.DB.Opening opening)
        {
            // Applies only to rectangular boundaries; any other shape returns 0. The angle stays 0
            // when the host is not a Wall.
            if (opening.IsRectBoundary)
            {
                var host = opening.Host as Wall;
                double angle = 0;
                if (host != null)
                {
                    angle = host.BaseCurve().Angle();
                }


                var p = opening.BoundaryRect;
                List<double> g = new List<double>();
                // A line runs through p[0] 100 each way along the wall direction, and a line runs
                // through p[1] at right angles to it. Where they cross in plan is the far corner
                // projected onto the wall line.
                XYZ x1 = p[0].TransformXY(AnglePlus.Ang0, angle, 100f);
                XYZ x2 = p[0].TransformXY(AnglePlus.Ang0, angle - Math.PI, 100f);
                XYZ y1 = p[1].TransformXY(AnglePlus.Ang0, angle - Math.PI / 2, 100f);
                XYZ y2 = p[1].TransformXY(AnglePlus.Ang0, angle + Math.PI / 2, 100f);

                var xyz = Inters_0(opening.Document, x1, x2, y1, y2, true);
                // The crossing point is raised to p[0]'s Z, so the distance is measured in plan
                // along the wall. This is the opening's width.
                var xyz_ = xyz.TransformZ(ZType.MoveTo, p[0].Z);
                return (xyz_).DistanceTo(p[0]);
            }
            return 0;
        }
        
        /// <summary>
        /// Both segments are flattened to Z = 0 before intersecting. With isRay set, each endpoint
        /// moves 100 along the angle CaltatraMath.GetAngle gives for its pair, which lengthens the
        /// segments so a crossing just beyond their ends is still found.
        /// </summary>
        internal static XYZ Inters_0(Document doc, XYZ x1, XYZ x2, XYZ y1, XYZ y2, bool isRay)
        {

            x1 = x1.TransformZ(ZType.MoveTo, 0);
            x2 = x2.TransformZ(ZType.MoveTo, 0);
            y1 = y1.TransformZ(ZType.MoveTo, 0);
            y2 = y2.TransformZ(ZType.MoveTo, 0);

            IntersectionResultArray resultArray = new IntersectionResultArray();

            if (isRay)
            {
                x1 = x1.TransformXY(AnglePlus.Ang0, CaltatraMath.GetAngle(x2, x1), 100f);
                x2 = x2.TransformXY(AnglePlus.Ang0, CaltatraMath.GetAngle(x1, x2), 100f);

                y1 = y1.TransformXY(AnglePlus.Ang0, CaltatraMath.GetAngle(y2, y1), 100f);
                y2 = y2.TransformXY(AnglePlus.Ang0, CaltatraMath.GetAngle(y1, y2), 100f);
            }

            Autodesk.Revit.DB.Line line1 = Autodesk.Revit.DB.Line.CreateBound(x1, x2);

            SetComparisonResult results = line1.Intersect(Autodesk.Revit.DB.Line.CreateBound(y1, y2), out resultArray);
            XYZ xyz = new XYZ();
            // Returns null when the lines are disjoint, or when the result array has no first item
            // and get_Item throws.
            if (results != SetComparisonResult.Disjoint)
            {
                try
                {
                    xyz = resultArray.get_Item(0).XYZPoint;
                }
                catch
                {

                    return null;
                }
            }
            else
            {
                return null;
            }
            return xyz;
        }

        /// <summary>
        /// Высота проема. Метод для плоскостных проемов
        /// </summary>
        /// <param name="opening">Проем</param>
        /// <returns>Высота</returns>
        public static double Height(this Autodesk.Revit.DB.Opening opening)
        {
            // Height is the Z difference between the first two points that Tessellate returns for
            // the bounding box.
            var l = opening.GetBoundingBoxXYZ().Tessellate();
            return l[1].Z - l[0].Z;
        }

        /// <summary>
        /// Площадь проема. Метод для плоскостных проемов
        /// </summary>
        /// <param name="opening">Проем</param>
        /// <returns>Площадь</returns>
        public static double Area(this Autodesk.Revit.DB.Opening opening)
        {
            var host = opening.Host;
            if (opening.IsRectBoundary)
            {
                var p = opening.BoundaryRect;
                // For a wall host, the width is the plan distance between the two corners and the
                // height is their Z difference. Example: corners (0,0,0) and (3,4,7) give 5 × 7 =
                // 35.
                if (host is Wall)
                {
                    double w = p[0].TransformZ(ZType.MoveTo, 0).DistanceTo(p[1].TransformZ(ZType.MoveTo, 0));
                    double h = p[1].Z - p[0].Z;
                    return w * h;
                }
                else if (host is Floor)
                {
                    // For a floor host, the rectangle lies flat, so its sides are the absolute X
                    // and Y differences.
                    double w = Math.Abs(p[1].X - p[0].X);
                    double h = Math.Abs(p[1].Y - p[0].Y);
                    return w * h;
                }
            }
            else
            {
                List<Curve> icurves = new List<Curve>();

                foreach (Curve item in opening.BoundaryCurves)
                {
                    icurves.Add(item);
                }
                CurveLoop curveLoop = null;

                // Boundary curves that cannot form a loop leave curveLoop null, and the method
                // falls through to Height × Width.
                try
                {
                    curveLoop = icurves.ToCurveloop();
                }
                catch
                {

                }

                if (curveLoop != null)
                {
                    return curveLoop.Area();
                }
            }
            // This fallback is reached by rectangular openings whose host is neither Wall nor
            // Floor and by curve boundaries that failed to form a loop. For the latter, Width
            // returns 0, so the result is 0.
            return opening.Height() * opening.Width();
        }
        #endregion

    }
}
