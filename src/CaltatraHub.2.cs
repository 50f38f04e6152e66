/*
 * Links Revit elements to hub sources and rebuilds their geometry from those sources. A text
 * shared parameter on each element holds a list of host entries. GetHubId resolves those entries
 * into elements or stable references, and UpdateHub combines them with reference points to reshape
 * curves, move points or rebuild DirectShape solids. GetProperties builds a fixed set of shared
 * properties (thickness, normal, offsets, material, and measured volume, area and perimeter).
 * These properties are created in the document on demand and read or written by name through the
 * helper methods. SetHubId makes sure the shared parameters exist before it writes, and UpdateHub
 * logs any exception together with NLogU.Get() output instead of rethrowing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Quavevia.Revit.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Holds only static helpers and extension methods with no state beyond the parameter name
    /// constant, and the property list is rebuilt through GetProperties on each use.
    /// </summary>
    public static class CaltatraHub
    {
        /// <summary>
        /// Name of the text shared parameter that holds the host list; HubGuid derives the
        /// parameter GUID from this name with ParameterType.Text, so changing it changes which
        /// parameter every lookup finds.
        /// </summary>
        public const string Parameter_HostUniqueId = "McCm_HostUniqueId";
        /// <summary>
        /// Hub형상 elements를 가져온다.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Element> GetHubElements()
        {
            // The filter asks the collector for elements whose host-id parameter is compared with
            // "!=" against an empty string, meaning the parameter holds some text.
            var prop = new McParameterValueProvider();
            prop.MathSymbol = "!=";
            prop.ParameterName = Parameter_HostUniqueId;
            prop.Value = "";
            var collector = new McFilteredElementCollector(true, false, new List<McParameterValueProvider>() { prop });
            var list = collector.GetElements(); 
            // IsHub then checks again that the hub parameter exists and has a value. Grouping by
            // ToIdLink keeps only the first element for each link id, so an element the collector
            // returns more than once appears once in the list.
            return list.Select(x => x.Element).Where(x => x.IsHub()).GroupBy(x => CaltatraConverter.ToIdLink(x)).Select(x => x.First()).ToList();
        }
        
        /// <summary>
        /// Builds OffsetStart and OffsetEnd length parameters for each of three categories, which
        /// gives six entries where each name appears three times; name lookups elsewhere use First,
        /// so they always pick the framing entry.
        /// </summary>
        private static List<McParameter> CreatePropertiesByCurve()
        {
            List<McParameter> params_props = new List<McParameter>();
            List<BuiltInCategory> clist = new List<BuiltInCategory>();
            clist.Add(BuiltInCategory.OST_StructuralFraming);
            clist.Add(BuiltInCategory.OST_Walls);
            clist.Add(BuiltInCategory.OST_Columns);

            foreach (var cat in clist)
            {
                McParameter param = new McParameter("OffsetStart", cat, ParameterType.Length, true, BuiltInParameterGroup.INVALID, true, "");
                param.HideWhenNoValue = true;
                params_props.Add(param);

                param = new McParameter("OffsetEnd", cat, ParameterType.Length, true, BuiltInParameterGroup.INVALID, true, "");
                param.HideWhenNoValue = true;
                params_props.Add(param);
            }
            return params_props;
        }
        /// <summary>
        /// Four category-less controls read by GetGeometryValue for UpdateHub's solid building:
        /// Thickness and Normal feed the solid, NormalOffset shifts the loop along the normal, and
        /// OffsetLoop is passed to CaltatraCurveLoop.Offset.
        /// </summary>
        private static List<McParameter> CreatePropertiesByCurveLoop()
        {
            List<McParameter> params_props = new List<McParameter>();
            BuiltInCategory builtInCategory = BuiltInCategory.INVALID;

            McParameter param = new McParameter("Thickness", builtInCategory, ParameterType.Length, true, BuiltInParameterGroup.INVALID, true, "");
            params_props.Add(param);
            param = new McParameter("Normal", builtInCategory, ParameterType.Text, true, BuiltInParameterGroup.INVALID, true, "");
            params_props.Add(param);
            param = new McParameter("NormalOffset", builtInCategory, ParameterType.Length, true, BuiltInParameterGroup.INVALID, true, "");
            params_props.Add(param);
            param = new McParameter("OffsetLoop", builtInCategory, ParameterType.Length, true, BuiltInParameterGroup.INVALID, true, "");
            params_props.Add(param);
            return params_props;
        }
        /// <summary>
        /// Returns new McParameter objects on every call, in this fixed order: Area, Volume,
        /// Perimeter, Model, Material, the four curve-loop entries, then the six curve offsets, 15
        /// in all. Callers look entries up by Name, so these names are what GetGeometryValue and
        /// the Set helpers depend on.
        /// </summary>
        public static List<McParameter> GetProperties()
        {
            BuiltInCategory builtInCategory = BuiltInCategory.INVALID;
            // Volume, Area and Perimeter are the measured values that SetHubGeoProperties writes
            // from a solid and a face or loop.
            McParameter param_volume = new McParameter("Volume", builtInCategory, ParameterType.Volume, true, BuiltInParameterGroup.PG_GEOMETRY, false, "");
            McParameter param_area = new McParameter("Area", builtInCategory, ParameterType.Area, true, BuiltInParameterGroup.PG_GEOMETRY, false, "");
            McParameter param_perimeter = new McParameter("Perimeter", builtInCategory, ParameterType.Length, true, BuiltInParameterGroup.PG_GEOMETRY, false, "");
            McParameter param_model = new McParameter("Model", builtInCategory, ParameterType.Text, true, BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES, true, "");
            McParameter param_material = new McParameter("Material", builtInCategory, ParameterType.Material, true, BuiltInParameterGroup.PG_MATERIALS, true, "");

            List<McParameter> list = new List<McParameter>() { param_area, param_volume, param_perimeter, param_model, param_material };
            foreach (var p in CreatePropertiesByCurveLoop())
            {
                list.Add(p);
            }
            foreach (var p in CreatePropertiesByCurve())
            {
                list.Add(p);
            }
            return list;
        }
        
        /// <summary>
        /// Creates each property as a shared parameter only when the active document has no shared
        /// parameter with the GUID derived from its name and type, so repeated calls create nothing
        /// once all of them exist.
        /// </summary>
        public static void CreateProperties(bool IsUseTransaction)
        {
            foreach (var e in GetProperties())
            {
                // The category is not one of the GUID inputs, so the three OffsetStart entries
                // (and likewise the three OffsetEnd entries) are checked with identical name and
                // type.
                var guid = McString.GetGuid(e.Name, e.TypeParam);
                if (CaltatraParameter.GetParametersShared(McDocument.ActiveDocument).FirstOrDefault(x => x.GuidValue == guid) == null)
                {
                    // These flags are set on the object just before creation, which overrides
                    // whatever the constructor gave it.
                    e.HideWhenNoValue = true;
                    e.VariesAcrossGroups = false;
                    // Each property is created on its own and bound to the categories that
                    // AllowsBoundParametersCategories returns; IsUseTransaction is passed straight
                    // through.
                    McParameter.Create(new List<McParameter>() { e }, CaltatraBuiltInCategory.AllowsBoundParametersCategories(), IsUseTransaction);
                }
            }
        }
        /// <summary>
        /// hub정보를 쓴다. 
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="mcelem_host"></param>
        public static void SetHubId(this Element elem, McElement mcelem_host)
        {
            // Stores the host McElement's Id string as the hub entry.
            elem.SetHubId(mcelem_host.Id);
        }
        /// <summary>
        /// Setting the parameter replaces its whole text, so the element ends up linked to just the
        /// given entry. CreateHostUniqueId runs first so that the host-id parameter and all hub
        /// properties exist before get_Parameter looks them up.
        /// </summary>
        public static void SetHubId(this Element elem, string referenceid)
        {
            // Passing false forwards IsUseTransaction = false to McParameter.Create. The Set that
            // follows modifies the document, which Revit only allows inside an open transaction.
            var guid = CreateHostUniqueId(false);
            elem.get_Parameter(guid).Set(referenceid);
        }
        public static void SetHubId(this Element elem, Element elem_host)
        {
            // Uses the same ToIdLink key that GetHubElements groups by.
            elem.SetHubId(CaltatraConverter.ToIdLink(elem_host));
        }
        /// <summary>
        /// Recomputes an element's geometry from its hub data. Reference points take priority: when
        /// GetRefPointHub returns any, their count picks the action (three or more gives an arc or
        /// a loop solid, two gives a line, one gives a move) and the hub entries are not used. Only
        /// when there are no points does the type of the first hub entry choose between rebuilding
        /// a DirectShape from host solids and following referenced faces or edges. Exceptions are
        /// caught and logged, and changes made before the failure are not undone here.
        /// </summary>
        public static void UpdateHub(this Element elem)
        {
            if (elem.IsValid())
            {
                try
                {
                    // Framing family instances have joins disallowed at both ends (0 and 1) before
                    // their location curve is replaced below.
                    if (elem.BuiltCategory() == BuiltInCategory.OST_StructuralFraming && elem is FamilyInstance)
                    {
                        var drawingPlane = (elem as FamilyInstance);

                        StructuralFramingUtils.IsJoinAllowedAtEnd(drawingPlane, 0);
                        StructuralFramingUtils.IsJoinAllowedAtEnd(drawingPlane, 1);
                        StructuralFramingUtils.DisallowJoinAtEnd((FamilyInstance)elem, 0);
                        StructuralFramingUtils.DisallowJoinAtEnd((FamilyInstance)elem, 1);
                    }
                    var doc = McDocument.ActiveDocument;
                    // Null unless the element is a DirectShape; the solid-building branches write
                    // through this variable.
                    var directshape = elem as DirectShape;
                    // The NLogU.Set calls mark progress, and both catch blocks append NLogU.Get()
                    // to the exception message so a logged failure can be matched to a step.
                    NLogU.Set("UpHub01");
                    var pts = CaltatraRefHub.GetRefPointHub(elem);
                    NLogU.Set("UpHub02");
                    var hub = elem.GetHubId();
                    // Either source is enough to proceed. When pts is empty, hub must be non-empty
                    // here, which keeps the hub.First() calls below from running on an empty
                    // sequence.
                    if (hub.Count() > 0 || pts.Count > 0)
                    {
                        NLogU.Set("UpHub03");
                        if (pts.Count > 0) 
                        {
                            NLogU.Set("UpHub04"); BuiltInCategory builtInCategory = CaltatraElement.BuiltCategory(elem);
                            try
                            {
                                // Every point passes through GetPointToOffsetZ, so all branches
                                // below work on the adjusted points, not the raw reference points.
                                List<XYZ> pts3d = pts.Select(x => CaltatraRefHub.GetPointToOffsetZ(x)).ToList();
                                NLogU.Set("UpHub05");
                                //curveloop
                                GetGeometryValue(elem, out double thickness, out XYZ normal, out ElementId material, out double offset_curveloop, out double directionOffset, out bool isNegate, out bool isNegateThickness);
                                NLogU.Set("UpHub06");
                                // With three or more points, curve elements use just the first
                                // three and ignore the rest, while a DirectShape uses every point
                                // as a loop.
                                if (pts.Count >= 3)
                                {
                                    // Curve-based elements other than framing and walls are left
                                    // unchanged in this branch.
                                    if (elem.Location is LocationCurve)
                                    {
                                        NLogU.Set("UpHub07");
                                        if (builtInCategory == BuiltInCategory.OST_StructuralFraming)
                                        {
                                            NLogU.Set("UpHub08");
                                            // Arc.Create takes the two ends and then a point on
                                            // the arc, so pts3d[0] and pts3d[2] become the ends
                                            // and pts3d[1] is the point the arc passes through.
                                            var line = Arc.Create(pts3d[0], pts3d[2], pts3d[1]);
                                            ((LocationCurve)elem.Location).Curve = line;
                                            NLogU.Set("UpHub09");
                                        }
                                        else if (builtInCategory == BuiltInCategory.OST_Walls)
                                        {
                                            NLogU.Set("UpHub10");
                                            var z = pts3d[0].Z;
                                            // Walls get the same arc with the other two points
                                            // moved to the first point's Z, so the location arc
                                            // lies flat at that height; for example, points at Z
                                            // 0, 3 and 5 all end up at Z 0.
                                            Arc arc = Arc.Create(pts3d[0], CaltatraTransform.TransformZ(pts3d[2], ZType.MoveTo, z), CaltatraTransform.TransformZ(pts3d[1], ZType.MoveTo, z));
                                            ((LocationCurve)elem.Location).Curve = arc;
                                            NLogU.Set("UpHub11");
                                        }
                                    }
                                    else if (elem is DirectShape)
                                    {
                                        NLogU.Set("UpHub12");
                                        Solid solid = null;
                                        // An invalid loop skips the whole rebuild, leaving the
                                        // shape's geometry and properties as they were.
                                        var cloop = CaltatraXYZ.ToCurveloop(pts3d);
                                        if (CaltatraCurveLoop.IsValid(cloop))
                                        {
                                            NLogU.Set("UpHub13");
                                            // A zero normal (Normal text "0", empty or
                                            // unrecognized) falls back to the loop's own normal.
                                            // The sign flip is applied afterwards, so "-0" gives
                                            // the reversed loop normal.
                                            if (normal.IsAlmostEqualTo(XYZ.Zero))
                                                normal = CaltatraCurveLoop.Normal(cloop);

                                            if (isNegate)
                                                normal = normal.Negate();



                                            // Moves the whole loop along the chosen normal by
                                            // NormalOffset; for example, normal (0,0,1) with
                                            // NormalOffset 2 raises every point by 2 internal
                                            // units.
                                            var translate = Transform.CreateTranslation(normal * directionOffset);
                                            var cloop_offset = CaltatraCurveLoop.CreateTransformed(cloop, translate);

                                            NLogU.Set("UpHub14");

                                            // The offset step is skipped when OffsetLoop is zero,
                                            // and also when the moved loop is invalid.
                                            if (CaltatraCurveLoop.IsValid(cloop_offset) && offset_curveloop != 0)
                                                cloop_offset = CaltatraCurveLoop.Offset(cloop_offset, offset_curveloop);
                                            NLogU.Set("UpHub15");

                                            // Offsetting can produce an invalid loop, so validity
                                            // is checked again; if this check fails, the
                                            // DirectShape keeps its old geometry.
                                            if (CaltatraCurveLoop.IsValid(cloop_offset))
                                            {
                                                NLogU.Set("UpHub16");
                                                // The solid is built from the final loop with
                                                // thickness and normal. Thickness cannot be 0 here
                                                // because GetGeometryValue replaces 0 with ToFt(1).
                                                solid = CaltatraCurveLoop.ToSolid(cloop_offset, thickness, normal);
                                                NLogU.Set("UpHub17");
                                                CaltatraDirectShape.EditShapeGeometry(directshape, solid);
                                                NLogU.Set("UpHub18");
                                                // The measured values come from this solid and the
                                                // offset loop, so Area and Perimeter describe the
                                                // loop that was actually used.
                                                directshape.SetHubGeoProperties(solid, cloop_offset, material);
                                                CaltatraDirectShape.SetMaterialPaint(directshape, material);
                                                NLogU.Set("UpHub19");
                                            }

                                        }


                                    }
                                }
                                else if (pts.Count == 2)
                                {
                                    NLogU.Set("UpHub20");
                                    if (elem.Location is LocationCurve)
                                    {
                                        NLogU.Set("UpHub21");
                                        if (builtInCategory == BuiltInCategory.OST_StructuralFraming || builtInCategory == BuiltInCategory.OST_StructuralColumns)
                                        {
                                            NLogU.Set("UpHub22");

                                            // Structural columns are ordered bottom to top: if the
                                            // first point is higher the list is reversed, so
                                            // points at Z 10 and Z 0 give a line from Z 0 to Z 10.
                                            if (builtInCategory == BuiltInCategory.OST_StructuralColumns)
                                            {
                                                if (pts3d[0].Z > pts3d[1].Z)
                                                    pts3d.Reverse();

                                            }
                                            NLogU.Set("UpHub23");
                                            // Line.CreateBound throws when the points coincide or
                                            // are too close together; the inner catch then logs
                                            // the error and the location is not changed.
                                            var line = Line.CreateBound(pts3d[0], pts3d[1]);
                                            var loca = elem.Location as LocationCurve;
                                            loca.Curve = line;

                                            // Start and end offsets are read from the element
                                            // after the new curve is set and are then applied to
                                            // the location curve.
                                            var start = CaltatraRefHub.GetStartOffset(elem);
                                            CaltatraRefHub.SetStartOffset(loca, start);

                                            var end = CaltatraRefHub.GetEndOffset(elem);
                                            CaltatraRefHub.SetEndOffset(loca, end);
                                            NLogU.Set("UpHub24");
                                        }
                                        else if (builtInCategory == BuiltInCategory.OST_Walls)
                                        {
                                            NLogU.Set("UpHub25");
                                            var z = pts3d[0].Z;
                                            // As with arcs, the wall line is flattened to the
                                            // first point's Z.
                                            var line = Line.CreateBound(pts3d[0], CaltatraTransform.TransformZ(pts3d[1], ZType.MoveTo, z));
                                            ((LocationCurve)elem.Location).Curve = line;
                                            NLogU.Set("UpHub26");
                                        }
                                    }
                                }
                                else if (pts.Count == 1)
                                {
                                    NLogU.Set("UpHub27");
                                    if (elem.Location is LocationPoint)
                                    {
                                        NLogU.Set("UpHub28");
                                        LocationPoint point = elem.Location as LocationPoint;
                                        var point_orig = point.Point;
                                        if (builtInCategory == BuiltInCategory.OST_StructuralColumns)
                                        {
                                            point.Point = pts3d[0];
                                            // Columns also get ColumnUpdate with the new Z after
                                            // they are placed.
                                            CaltatraHubSystemEdit.ColumnUpdate(elem, pts3d[0].Z);
                                        }
                                        else
                                        {
                                            point.Point = pts3d[0];
                                        }

                                        NLogU.Set("UpHub29");
                                    }
                                    else if (elem.Location is LocationCurve)
                                    {
                                        NLogU.Set("UpHub30");
                                        // The first tessellated point is the curve start, so the
                                        // element moves by the vector from it to the target; a
                                        // curve starting at (0,0,0) with target (5,0,1) moves by
                                        // (5,0,1).
                                        var orig = (elem.Location as LocationCurve).Curve.Tessellate().First();
                                        ElementTransformUtils.MoveElement(doc, elem.Id, pts3d[0] - orig);
                                        if (builtInCategory == BuiltInCategory.OST_StructuralFraming)
                                        {
                                            //curve,dimenension도 갱신해준다.
                                            CaltatraHubSystemEdit.Beam(elem, pts3d[0].Z);
                                        }
                                        NLogU.Set("UpHub31");
                                    }


                                }
                            }
                            catch (Exception ex)
                            {
                                NLogU.SetLogger($"{ex.Message}:{NLogU.Get()}");
                            }
                        }
                        else if (hub.First() is McElement && directshape != null)
                        {
                            NLogU.Set("UpHub32");

                            var host = (McElement)hub.First();
                            // One solid is taken per host element, and the shape geometry is set
                            // from all of them when there are any.
                            var flat = hub.Select(x => CaltatraSolid.GetSolid((McElement)x)).ToList();
                            if (flat.Count > 0) 
                            {
                                CaltatraDirectShape.EditShapeGeometry(directshape, flat);
                            }
                            NLogU.Set("UpHub33");

                            // The shape's solids are unioned, and the largest-area face of the
                            // result is the face used for Area and Perimeter.
                            var solid = CaltatraSolid.Union(CaltatraSolid.GetSolids(directshape));
                            var face = CaltatraSolid.GetFaces(solid).OrderByDescending(x => x.Area).First();

                            // Parameter values are copied from the first host element onto the
                            // shape.
                            CaltatraParameter.CloneParameterValue(directshape, ((McElement)hub.First()).Element);

                            // The shape's stored material is kept when it has one; otherwise the
                            // category default is used. If there is no default either, the
                            // material stays invalid and SetHubGeoProperties leaves the Material
                            // parameter alone.
                            var material = directshape.GetHubMaterial();
                            if (material == ElementId.InvalidElementId)
                            {
                                var m = McMaterial.GetMaterialDefault(CaltatraElement.BuiltCategory(elem));
                                if (m != null)
                                {
                                    material = m.Id;
                                }
                            }

                            directshape.SetHubGeoProperties(solid, face, material);
                            CaltatraDirectShape.SetMaterialPaint(directshape, material);
                            NLogU.Set("UpHub34");
                        }
                        else if (hub.First() is Reference)
                        {
                            // Each non-null reference is handled in turn: face references rebuild
                            // the shape and edge references set a curve element's location.
                            NLogU.Set("UpHub35");
                            foreach (var r in hub.Select(x => (Reference)x).Where(x => x != null).ToList())
                            {
                                if (r.ToFace() != null)
                                {
                                    NLogU.Set("UpHub36");
                                    var face = r.ToFace();

                                    // Only thickness, normal and material_id are used here;
                                    // isNegate and both offsets have no effect in this branch.
                                    GetGeometryValue(directshape, out double thickness, out XYZ normal, out ElementId material_id, out double offset_curveloop, out double directionOffset, out bool isNegate, out bool isNegateThickness);
                                    NLogU.Set("UpHub37");

                                    // A zero normal falls back to the referenced face's own
                                    // normal.
                                    if (normal.IsAlmostEqualTo(XYZ.Zero)) 
                                    {
                                        normal = face.Normal();
                                    }
                                    var solid = face.ToSolid(thickness, normal);
                                    NLogU.Set("UpHub38");
                                    CaltatraDirectShape.EditShapeGeometry(directshape, solid);
                                    //영구적 지속. 다음에 업데이트하기 때문
                                    CaltatraParameter.CloneParameterValue(directshape, r.ToMc().Element);
                                    NLogU.Set("UpHub39");
                                    CaltatraDirectShape.SetMaterialPaint(directshape, material_id);
                                    NLogU.Set("UpHub40");
                                    directshape.SetHubGeoProperties(solid, face, material_id);
                                }
                                else if (r.ToEdge() != null)
                                {
                                    // The edge curve is transformed by GetTransform of the
                                    // referenced element before it becomes the location, and only
                                    // curve-based elements are changed.
                                    var curve = r.ToEdge().AsCurve();
                                    if (elem.Location is LocationCurve)
                                    {
                                        curve = curve.CreateTransformed(CaltatraElement.GetTransform(r.ToMc()));

                                        CaltatraElement.SetLocationCurve(elem, curve);
                                    }
                                } 
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    NLogU.SetLogger($"{ex.Message}:{NLogU.Get()}");
                }

            }
        }
        /// <summary>
        /// True only when the element has the hub parameter and it holds a value; an element
        /// without the parameter returns false.
        /// </summary>
        public static bool IsHub(this Element ds)
        {
            var param = ds.get_Parameter(HubGuid());
            return param != null && param.HasValue;
        }
        /// <summary>
        /// Reads the shape-building settings from the element's hub parameters by name. The Normal
        /// text may start with '-', which sets isNegate and is stripped off; the rest must be
        /// exactly "0", "Z", "X" or "Y", compared with case, and anything else gives a zero normal.
        /// For example, "-Y" yields BasisY with isNegate true, which UpdateHub turns into -Y.
        /// isNegateThickness is always false.
        /// </summary>
        internal static void GetGeometryValue(Element el, out double thickness, out XYZ normal, out ElementId material, out double offset_curveloop, out double directionOffset, out bool isNegate, out bool isNegateThickness)
        {
            var list = CaltatraHub.GetProperties();
            thickness = el.get_Parameter(list.First(x => x.Name == "Thickness")._Guid).AsDouble();
            offset_curveloop = el.get_Parameter(list.First(x => x.Name == "OffsetLoop")._Guid).AsDouble();
            directionOffset = el.get_Parameter(list.First(x => x.Name == "NormalOffset")._Guid).AsDouble();
            // Zero thickness, whether unset or set to 0, becomes ToFt(1) so that a solid can still
            // be built.
            if( thickness == 0)
            {
                thickness = CaltatraConverter.ToFt(1);
            }

            var strNormal = CaltatraParameter.GetAsValueString(el.get_Parameter(list.First(x => x.Name == "Normal")._Guid));
            isNegate = false;
            isNegateThickness = false;
            // Checking the length first keeps an empty Normal text from being indexed.
            if (strNormal.Length > 0)
            {
                if (strNormal[0].Equals('-'))
                {
                    isNegate = true;
                    strNormal = strNormal.Remove(0, 1);
                }
            }

            // Any failure reading Material, such as get_Parameter returning null, yields
            // InvalidElementId instead of an exception.
            try
            {
                material = el.get_Parameter(list.First(x => x.Name == "Material")._Guid).AsElementId();
            }
            catch
            {
                material = ElementId.InvalidElementId;
            }

            if (strNormal == "0")
            {
                normal = XYZ.Zero;
                return;
            }
            else if (strNormal == "Z")
            {
                normal = XYZ.BasisZ;
                return;
            }
            else if (strNormal == "X") 
            {
                normal = XYZ.BasisX;
                return;
            }
            else if (strNormal == "Y")
            {
                normal = XYZ.BasisY;
                return;
            }

            // Any other text, including empty, gives a zero normal, which callers replace with a
            // normal taken from the geometry.
            normal = XYZ.Zero;
        }
        /// <summary>
        /// Any failure reading the Material parameter returns InvalidElementId.
        /// </summary>
        public static ElementId GetHubMaterial(this DirectShape ds)
        {
            var list = CaltatraHub.GetProperties();
            try
            {
                return ds.get_Parameter(list.First(x => x.Name == "Material")._Guid).AsElementId(); 
            }
            catch { }
            return ElementId.InvalidElementId;

        }
        /// <summary>
        /// If the supplied solid is not valid, the element's own solid is measured instead. Area is
        /// the face area and Perimeter is the summed length of the curves GetCurves returns for
        /// that face. Material is written only when it is a valid id, and errors from that write
        /// are ignored.
        /// </summary>
        public static void SetHubGeoProperties(this Element ds, Solid sol, Face face, ElementId material_id)
        {
            NLogU.Set("SG001");
            if (!sol.IsValid())
            {
                sol = ds.GetSolid();
            }

            NLogU.Set("SG002");
            var list = CaltatraHub.GetProperties();
            ds.get_Parameter(list.First(x => x.Name == "Volume")._Guid).Set(sol.Volume);
            NLogU.Set("SG004");
            ds.get_Parameter(list.First(x => x.Name == "Area")._Guid).Set(face.Area);
            NLogU.Set("SG005");
            ds.get_Parameter(list.First(x => x.Name == "Perimeter")._Guid).Set(face.GetCurves().Sum(x => x.Length));
            NLogU.Set("SG006");

            if (material_id != ElementId.InvalidElementId)
            {
                try
                {
                    ds.get_Parameter(list.First(x => x.Name == "Material")._Guid).Set(material_id);
                }
                catch { }
            }
        }
        /// <summary>
        /// Unlike SetHubGeoProperties, this writes the id even when it is InvalidElementId, and it
        /// ignores errors.
        /// </summary>
        public static void SetHubMaterial(this DirectShape ds, ElementId material_id)
        {
            var list = CaltatraHub.GetProperties();
            try
            {
                ds.get_Parameter(list.First(x => x.Name == "Material")._Guid).Set(material_id);
            }
            catch { }

        }
        /// <summary>
        /// The loop version measures Area and Perimeter from the loop, with Perimeter as the sum of
        /// its curve lengths. An invalid loop leaves both unchanged, while Volume is still written.
        /// </summary>
        public static void SetHubGeoProperties(this Element ds, Solid sol, CurveLoop cloop, ElementId material_id)
        {
            var list = CaltatraHub.GetProperties();
            NLogU.Set("SG001");
            if (!sol.IsValid())
            {
                sol = ds.GetSolid();
            }

            NLogU.Set("SG002");
            ds.get_Parameter(list.First(x => x.Name == "Volume")._Guid).Set(sol.Volume);
            NLogU.Set("SG004");
            if (cloop.IsValid()) 
            {
                ds.get_Parameter(list.First(x => x.Name == "Area")._Guid).Set(cloop.Area());
                NLogU.Set("SG005");
                ds.get_Parameter(list.First(x => x.Name == "Perimeter")._Guid).Set(cloop.Sum(x => x.Length));
            }
            NLogU.Set("SG006");

            if (material_id != ElementId.InvalidElementId)
            {
                try
                {
                    ds.get_Parameter(list.First(x => x.Name == "Material")._Guid).Set(material_id);
                }
                catch { }
            }
        }

        /// <summary>
        /// Paints each face with the category's default material when one exists; a failure on one
        /// face is ignored and the remaining faces are still painted. For the Face type, Normal and
        /// NormalOffset are set to empty text, Thickness to ToFt(50) and OffsetLoop to 0. With an
        /// empty Normal, GetGeometryValue returns a zero normal, so UpdateHub takes the normal from
        /// the loop or face. For the Curve type both end offsets are zeroed, and other types get
        /// only the painting.
        /// </summary>
        public static void SetHubDefaultProperties(this Element ds, McHubType type)
        {
            NLogU.Set("SHUB01");
            var d = McDocument.ActiveDocument;
            var builtInCategory = CaltatraElement.BuiltCategory(ds);
            NLogU.Set("SHUB02");
            if (McMaterial.GetMaterialDefault(builtInCategory) != null)
            {
                foreach (Face face in McGeometryElement.GetFaces(ds))
                {
                    try
                    {
                        McMaterial.SetMaterialPaint(ds, face, McMaterial.GetMaterialDefault(builtInCategory));
                    }
                    catch { }
                }
            }
            NLogU.Set("SHUB03");
            var list = CaltatraHub.GetProperties();
            NLogU.Set("SHUB04");
            if (type == McHubType.Face)
            {
                NLogU.Set("SHUB05");
                ds.get_Parameter(list.First(x => x.Name == "Normal")._Guid).Set("");
                ds.get_Parameter(list.First(x => x.Name == "NormalOffset")._Guid).Set("");
                NLogU.Set("SHUB06");
                ds.get_Parameter(list.First(x => x.Name == "Thickness")._Guid).Set(CaltatraConverter.ToFt(50));
                ds.get_Parameter(list.First(x => x.Name == "OffsetLoop")._Guid).Set(0.0);
                NLogU.Set("SHUB07");
            }
            else if (type == McHubType.Curve)
            {
                NLogU.Set("SHUB08");
                ds.get_Parameter(list.First(x => x.Name == "OffsetStart")._Guid).Set(0.0);
                ds.get_Parameter(list.First(x => x.Name == "OffsetEnd")._Guid).Set(0.0);
                NLogU.Set("SHUB09");
            }
            NLogU.Set("SHUB10");
        }
        /// <summary>
        /// Does the same painting, then sets only Thickness to ToFt(50) and leaves the other
        /// settings untouched.
        /// </summary>
        public static void SetHubDefaultThickness(this Element ds)
        {
            var d = McDocument.ActiveDocument;
            var builtInCategory = CaltatraElement.BuiltCategory(ds);
            if (McMaterial.GetMaterialDefault(builtInCategory) != null)
            {
                foreach (Face face in McGeometryElement.GetFaces(ds))
                {
                    try
                    {
                        McMaterial.SetMaterialPaint(ds, face, McMaterial.GetMaterialDefault(builtInCategory));
                    }
                    catch { }
                }
            }
            var list = CaltatraHub.GetProperties();
            ds.get_Parameter(list.First(x => x.Name == "Thickness")._Guid).Set(CaltatraConverter.ToFt(50));
        }

        /// <summary>
        /// Turns the hub text into host objects: each entry from ToListText becomes a parsed
        /// Reference, a resolved McElement, or nothing. With no parameter or empty text, the result
        /// is an empty list.
        /// </summary>
        public static IEnumerable<object> GetHubId(this Element elem)
        {
            var doc = McDocument.ActiveDocument;
            var hub = elem.get_Parameter(HubGuid());
            if (hub != null)
            {
                var hidelement = CaltatraParameter.GetAsValueString(hub);
                if (hidelement != "")
                {
                    return hidelement.ToListText().Select(x => {
                        // The id is the first part of the entry split on ":". It is resolved in
                        // order through ToMc on the id, then the document element with that unique
                        // id, then a linked element.
                        var unqiueid = McString.Split(x, ":")[0];
                        McElement mc = null;
                        object obj = null;
                        if (CaltatraElement.ToMc(unqiueid).IsValid())
                        {
                            mc = CaltatraElement.ToMc(unqiueid);
                        }
                        else
                        {
                            var elem_host = doc.GetElement(unqiueid);
                            if (elem_host != null)
                            {
                                mc = CaltatraElement.ToMc(elem_host);
                            }
                            else
                            {
                                mc = CaltatraDocument.GetLinkElement(doc, unqiueid);
                            }
                        }
                        // Entries containing ":SURFACE" or ":LINEAR" are stable references. They
                        // are parsed against the link's document when the element is linked, and
                        // against the element's own document otherwise.
                        if (x.Contains(":SURFACE"))
                        {
                            if (mc.LinkElement != null)
                            {
                                obj = Reference.ParseFromStableRepresentation(mc.LinkElement.Document, x);
                            }
                            else
                            {
                                obj = Reference.ParseFromStableRepresentation(mc.Element.Document, x);
                            }
                        }
                        else if (x.Contains(":LINEAR"))
                        {
                            if (mc.LinkElement != null)
                            {
                                obj = Reference.ParseFromStableRepresentation(mc.LinkElement.Document, x);
                            }
                            else
                            {
                                obj = Reference.ParseFromStableRepresentation(mc.Element.Document, x);
                            }
                        }
                        // A parsed reference wins over the element. Entries that resolve to
                        // neither become null and are dropped by the Where, so the result can mix
                        // McElement and Reference objects.
                        if (obj != null)
                        {
                            return obj;
                        }
                        if (mc.IsValid())
                        {
                            return mc;
                        }
                        return null;
                    }).ToList().Where(x => x != null);
                }
            }
            return new List<McElement>();
        }

        /// <summary>
        /// Computed on each call from the constant parameter name with the Text type.
        /// </summary>
        public static Guid HubGuid()
        {
            return McString.GetGuid(CaltatraHub.Parameter_HostUniqueId, ParameterType.Text);
        }
        /// <summary>
        /// Creates the host-id parameter when no shared parameter has its GUID yet, bound to the
        /// allowed categories and hidden when empty. It then always runs CreateProperties so the
        /// full property set exists too, and returns the GUID that SetHubId writes through.
        /// </summary>
        internal static Guid CreateHostUniqueId(bool IsUseTransaction)
        {
            //shared parameter create
            List<McParameter> mcParameter_props = new List<McParameter>();
            var guid = CaltatraHub.HubGuid();
            const ParameterType PARAMTYPE = ParameterType.Text;
            if (!CaltatraParameter.IsSharedParameter(guid)) 
            {
                McParameter mcparam = new McParameter(CaltatraHub.Parameter_HostUniqueId, BuiltInCategory.INVALID, PARAMTYPE, 
                    true, BuiltInParameterGroup.INVALID, false, "");
                mcparam.HideWhenNoValue = true;
                mcParameter_props.Add(mcparam);
                McParameter.Create(mcParameter_props, CaltatraBuiltInCategory.AllowsBoundParametersCategories(), IsUseTransaction);
            }
            CaltatraHub.CreateProperties(IsUseTransaction);
            return guid;
        }
    }
}
