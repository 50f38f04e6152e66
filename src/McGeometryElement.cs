/*
 * Builds Revit geometry options, reads element geometry, then walks the resulting geometry tree.
 * The GetGeometryElement overloads differ only in which of view, detail level and non-visible
 * objects they set. Those taking McElement also move geometry from a linked document into host
 * coordinates using the link instance's total transform. The remaining methods flatten a
 * GeometryElement by recursing into GeometryInstance nodes. They collect faces of valid solids,
 * leaf instances, or solids, curves and meshes, and GetFaces(Element) chains a Fine-detail read
 * into the face walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Quavevia.Revit.DB
{
    public static class McGeometryElement
    {
        /// <summary>
        /// 안전한 기하 옵션 가져오기
        /// </summary>
        public static GeometryElement GetGeometryElement(this Element elem, ViewDetailLevel detail_level)
        {
            // ComputeReferences asks Revit to attach a Reference to each returned face and edge,
            // which the edge helpers later read through edge.Reference.
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.ComputeReferences = true;
            options.DetailLevel = detail_level;
            // get_Geometry can return null when the element has no geometry under these options;
            // that null goes straight back to the caller.
            return elem.get_Geometry(options);
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기
        /// </summary>
        public static GeometryElement GetGeometryElement(this Element elem, View view, ViewDetailLevel detail_level)
        {
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.ComputeReferences = true;
            // A view and a detail level are exclusive in Revit's Options, so the detail level is
            // set only when no view is given; otherwise the view's own detail level applies.
            if (view != null)
            {
                options.View = view;
            }
            else
            {
                options.DetailLevel = detail_level;
            }
            return elem.get_Geometry(options);
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기
        /// </summary>
        public static GeometryElement GetGeometryElement(this McElement mcelem, ViewDetailLevel detail_level)
        {
            // The options come from the application of the element's own document, which may be a
            // linked document.
            Element elem = mcelem.Element;
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.ComputeReferences = true;
            options.DetailLevel = detail_level;
            var geo = elem.get_Geometry(options);
            // For a linked element, GetTransformed returns a copy moved by the link instance's
            // total transform, so coordinates come out in the host model. For example, a link
            // placed 100 ft east shifts a point at X=5 to X=105.
            if (mcelem.LinkElement != null)
            {
                geo = geo.GetTransformed(mcelem.LinkElement.GetTotalTransform());
            }
            return geo;
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기
        /// </summary>
        public static GeometryElement GetGeometryElement(this McElement mcelem, View view, ViewDetailLevel detail_level)
        {
            // Works like the detail-level overload above, except that a non-null view replaces the
            // detail level.
            Element elem = mcelem.Element;
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.ComputeReferences = true;
            if (view != null)
            {
                options.View = view;
            }
            else
            {
                options.DetailLevel = detail_level;
            }
            var geo = elem.get_Geometry(options);
            if (mcelem.LinkElement != null)
            {
                geo = geo.GetTransformed(mcelem.LinkElement.GetTotalTransform());
            }
            return geo;
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기
        /// </summary>
        public static GeometryElement GetGeometryElement(this McElement mcelem, ViewDetailLevel detail_level, bool IncludeNonVisibleObjects)
        {
            Element elem = mcelem.Element;
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.ComputeReferences = true;
            // When IncludeNonVisibleObjects is true, geometry not normally visible is returned
            // too, so callers may see extra solids.
            options.IncludeNonVisibleObjects = IncludeNonVisibleObjects;
            options.DetailLevel = detail_level;
            var geo = elem.get_Geometry(options);
            if (mcelem.LinkElement != null)
            {
                geo = geo.GetTransformed(mcelem.LinkElement.GetTotalTransform());
            }
            return geo;
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기
        /// </summary>
        public static GeometryElement GetGeometryElement(this McElement mcelem, View view, ViewDetailLevel detail_level, bool IncludeNonVisibleObjects)
        {
            Element elem = mcelem.Element;
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.ComputeReferences = true;
            // Combines view, hidden-object and link handling; a given view still overrides the
            // detail level.
            options.IncludeNonVisibleObjects = IncludeNonVisibleObjects;
            if (view != null)
            {
                options.View = view;
            }
            else
            {
                options.DetailLevel = detail_level;
            }
            var geo = elem.get_Geometry(options);
            if (mcelem.LinkElement != null)
            {
                geo = geo.GetTransformed(mcelem.LinkElement.GetTotalTransform());
            }
            return geo;
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기 상세정도-Fine 기본값
        /// </summary>
        public static GeometryElement GetGeometryElement(this Element elem)
        {
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.ComputeReferences = true;
            // Fine is fixed here, so family geometry comes back in its most detailed
            // representation.
            options.DetailLevel = ViewDetailLevel.Fine;
            return elem.get_Geometry(options);
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기
        /// </summary>
        public static GeometryElement GetGeometryElement(this Element elem, View view)
        {
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.ComputeReferences = true;
            if (view != null)
            {
                options.View = view;
            }
            else
            {
                // A null view falls back to Fine detail.
                options.DetailLevel = ViewDetailLevel.Fine;
            }
            return elem.get_Geometry(options);
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기 보이지않는 객체 포함 가능
        /// </summary>
        public static GeometryElement GetGeometryElement(this Element elem, bool IncludeNonVisibleObjects)
        {
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.IncludeNonVisibleObjects = IncludeNonVisibleObjects;
            options.ComputeReferences = true;
            options.DetailLevel = ViewDetailLevel.Fine;
            return elem.get_Geometry(options);
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기 보이지않는 객체 포함 가능
        /// </summary>
        public static GeometryElement GetGeometryElement(this Element elem, View view, bool IncludeNonVisibleObjects)
        {
            // Combines a view with the hidden-object flag; Fine detail applies only when no view
            // is given.
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.IncludeNonVisibleObjects = IncludeNonVisibleObjects;
            options.ComputeReferences = true;
            if (view != null)
            {
                options.View = view;
            }
            else
            {
                options.DetailLevel = ViewDetailLevel.Fine;
            }
            return elem.get_Geometry(options);
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기  Link파일까지 참조 가능
        /// </summary>
        public static GeometryElement GetGeometryElement(this McElement mcelem)
        {
            Element elem = mcelem.Element;
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            // ComputeReferences is enabled only for elements in the current document; linked
            // geometry is read without references.
            if (mcelem.LinkElement == null)
            {
                options.ComputeReferences = true;
            }
            options.DetailLevel = ViewDetailLevel.Fine;
            var geo = elem.get_Geometry(options);
            if (mcelem.LinkElement != null)
            {
                geo = geo.GetTransformed(mcelem.LinkElement.GetTotalTransform());
            }
            return geo;
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기  Link파일까지 참조 가능
        /// </summary>
        public static GeometryElement GetGeometryElement(this McElement mcelem, View view)
        {
            Element elem = mcelem.Element;
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            // As above, references are computed only when the element is not linked.
            if (mcelem.LinkElement == null)
            {
                options.ComputeReferences = true;
            }
            if (view != null)
            {
                options.View = view;
            }
            else
            {
                options.DetailLevel = ViewDetailLevel.Fine;
            }
            var geo = elem.get_Geometry(options);
            if (mcelem.LinkElement != null)
            {
                geo = geo.GetTransformed(mcelem.LinkElement.GetTotalTransform());
            }
            return geo;
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기 보이지않는 객체 포함 가능
        /// </summary>
        public static GeometryElement GetGeometryElement(this McElement mcelem, bool IncludeNonVisibleObjects)
        {
            Element elem = mcelem.Element;
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.IncludeNonVisibleObjects = IncludeNonVisibleObjects;
            // References are again computed only for non-linked elements, while hidden objects
            // follow the flag in both cases.
            if (mcelem.LinkElement == null)
            {
                options.ComputeReferences = true;
            }
            options.DetailLevel = ViewDetailLevel.Fine;
            var geo = elem.get_Geometry(options);
            if (mcelem.LinkElement != null)
            {
                geo = geo.GetTransformed(mcelem.LinkElement.GetTotalTransform());
            }
            return geo;
        }

        /// <summary>
        /// 안전한 기하 옵션 가져오기 보이지않는 객체 포함 가능
        /// </summary>
        public static GeometryElement GetGeometryElement(this McElement mcelem, View view, bool IncludeNonVisibleObjects)
        {
            Element elem = mcelem.Element;
            Options options = elem.Document.Application.Create.NewGeometryOptions();
            options.IncludeNonVisibleObjects = IncludeNonVisibleObjects;
            // Unlike the other McElement overloads that take no detail level, this one computes
            // references for linked elements too.
            options.ComputeReferences = true;
            if (view != null)
            {
                options.View = view;
            }
            else
            {
                options.DetailLevel = ViewDetailLevel.Fine;
            }
            var geo = elem.get_Geometry(options);
            if (mcelem.LinkElement != null)
            {
                geo = geo.GetTransformed(mcelem.LinkElement.GetTotalTransform());
            }
            return geo;
        }

        /// <summary>
        /// GeometryElement 에서 Face를 재귀적으로 가져오기
        /// </summary>
        public static List<Face> GetFaces(this GeometryElement geom)
        {
            List<Face> objs = new List<Face>();

            // Only instances and solids are handled; every other object type at this level is
            // ignored, so the result holds faces of valid solids only.
            foreach (var obj in geom)
            {
                var obj0 = obj;

                if (obj0 is GeometryInstance)
                {
                    // GetInstanceGeometry returns the instance's geometry placed by the instance's
                    // transform, and the recursive call handles instances nested inside it.
                    obj0 = (obj0 as GeometryInstance).GetInstanceGeometry();
                    objs.AddRange(GetFaces(obj0 as GeometryElement));
                }
                else if (obj0 is Solid)
                {
                    Solid so3 = obj0 as Solid;
                    // CaltatraSolid.IsValid filters each solid before its faces are taken, since
                    // Revit geometry can include empty solids with no faces.
                    if (CaltatraSolid.IsValid(so3))
                    {
                        var faces = so3.Faces;
                        foreach (Face so in faces)
                        {
                            objs.Add(so);
                        }
                    }
                }
            }
            return objs;
        }

        public static List<Face> ToList(this FaceArray array)
        {
            var list = new List<Face>();

            // Copies each face in enumeration order; an empty FaceArray gives an empty list.
            foreach (Face face in array)
            {
                list.Add(face);
            }

            return list;
        }

        /// <summary>
        /// GeometryElement 에서 GeometryInstance만 가져오기
        /// </summary>
        public static List<GeometryInstance> GetGeometryInstances(this GeometryElement geomElem)
        {
            var list = new List<GeometryInstance>();

            // Only GeometryInstance objects at this level are examined; solids, curves and meshes
            // directly under geomElem are skipped.
            foreach (GeometryObject geomObj in geomElem)
            {
                if (geomObj is GeometryInstance)
                {
                    GeometryInstance geomInst = (GeometryInstance)geomObj;
                    // The instance's symbol geometry is moved by its Transform and flattened by
                    // GetGeometryObjects0. When that flattened list holds no GeometryInstance, the
                    // instance itself is kept; otherwise the transformed symbol geometry is
                    // searched recursively.
                    if (GetGeometryObjects0(geomInst.SymbolGeometry.GetTransformed(geomInst.Transform)).ToList().Where(x => x is GeometryInstance).ToList().Count() == 0)
                    {
                        list.Add((GeometryInstance)geomObj);
                    }
                    else
                    {
                        GeometryInstance geomInst2 = (GeometryInstance)geomObj;
                        GeometryElement geomElem2 = geomInst2.SymbolGeometry.GetTransformed(geomInst2.Transform);

                        list.AddRange(GetGeometryInstances(geomElem2).ToList());
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// GeometryInstance에서 GeometryObject 가져오기
        /// </summary>
        public static List<GeometryObject> GetGeometryObjects(this GeometryInstance geomInstance)
        {
            // Returns the instance's contents as a flat list of solids, curves and meshes in the
            // instance's placed coordinates, with nested instances expanded.
            return GetGeometryObjects0(geomInstance.SymbolGeometry.GetTransformed(geomInstance.Transform)).ToList();
        }

        /// <summary>
        /// Recursively flattens a GeometryElement: a nested instance is expanded in place after its
        /// symbol geometry is moved by its Transform, and only Solid, Curve and Mesh objects are
        /// kept. Solids are not validity-checked here, so empty solids can appear in the result.
        /// </summary>
        static IList<GeometryObject> GetGeometryObjects0(GeometryElement geomElem)
        {
            IList<GeometryObject> list = new List<GeometryObject>();

            foreach (GeometryObject geomObj in geomElem)
            {
                if (geomObj is Solid)
                {
                    Solid geomSolid = (Solid)geomObj;
                    list.Add(geomSolid);
                }
                else if (geomObj is GeometryInstance)
                {
                    GeometryInstance geomInst = (GeometryInstance)geomObj;
                    // A nested instance's children are appended where the instance stood, keeping
                    // the tree's traversal order.
                    foreach (GeometryObject geomObj2 in GetGeometryObjects0(geomInst.SymbolGeometry.GetTransformed(geomInst.Transform)))
                    {
                        list.Add(geomObj2);
                    }
                }
                else if (geomObj is Curve)
                {
                    Curve geomCurve = (Curve)geomObj;
                    list.Add(geomCurve);
                }
                else if (geomObj is Mesh)
                {
                    Mesh geomCurve = (Mesh)geomObj;
                    list.Add(geomCurve);
                }
            }

            return list;
        }

        /// <summary>
        /// Top-level solids pass through CaltatraSolid.IsValid, but solids reached through
        /// instances come from GetGeometryObjects0 unfiltered.
        /// </summary>
        public static IList<GeometryObject> GetGeometryObjects(this GeometryElement geomElem)
        {
            IList<GeometryObject> list = new List<GeometryObject>();

            foreach (GeometryObject geomObj in geomElem)
            {
                if (geomObj is Solid)
                {
                    Solid geomSolid = (Solid)geomObj;
                    if (CaltatraSolid.IsValid(geomSolid))
                    {
                        list.Add(geomSolid);
                    }
                }
                else if (geomObj is GeometryInstance)
                {
                    GeometryInstance geomInst = (GeometryInstance)geomObj;
                    var geom = geomInst.SymbolGeometry.GetTransformed(geomInst.Transform);

                    // When the flattened contents are empty, the GeometryInstance object itself is
                    // added; otherwise its flattened solids, curves and meshes are added instead.
                    if (GetGeometryObjects0(geom).Select(x => x is GeometryInstance).Count() == 0)
                    {
                        list.Add(geomObj);
                    }
                    else
                    {
                        foreach (var geomObj2 in GetGeometryObjects0(geom))
                        {
                            list.Add(geomObj2);
                        }
                    }
                }
                else if (geomObj is Curve)
                {
                    // Curves and meshes are kept as they are; any other object type, such as a
                    // Point or PolyLine, is dropped.
                    Curve geomCurve = (Curve)geomObj;
                    list.Add(geomCurve);
                }
                else if (geomObj is Mesh)
                {
                    Mesh geomCurve = (Mesh)geomObj;
                    list.Add(geomCurve);
                }
            }

            return list;
        }

        /// <summary>
        /// Reads geometry at Fine detail with references, then collects faces of valid solids,
        /// including those inside instances, in traversal order.
        /// </summary>
        public static IList<Face> GetFaces(this Element elem)
        {
            List<Face> faces = new List<Face>();

            foreach (Face item in GetFaces(elem.GetGeometryElement()))
            {
                faces.Add(item);
            }

            return faces;
        }
    }
}
