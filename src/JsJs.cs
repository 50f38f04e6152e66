/*
 * Converts Revit geometry into plain classes for JSON. Points become X/Y/Z triples. Curves become
 * point lists with a numeric id and a length. Curve loops group converted curves with area and
 * perimeter. Faces group outer loops, then inner loops, plus a material reference, and solids
 * group their faces with volume and surface area. Construction cascades downward: each solid
 * builds faces, which build loops, which build curves. JsUtils holds static lists shared by every
 * conversion, and JsFace appends each newly seen material to lst_JsMaterial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.ExtensibleStorage;
using HtmlAgilityPack;
using System.Windows.Forms;
using Autodesk.Revit.UI.Events;
using Newtonsoft.Json;

namespace Quavevia.Revit.DB
{
    public static class JsUtils
    {
        #region Fields

        /// <summary>
        /// Static lists persist for the lifetime of the loaded assembly and are shared by every
        /// conversion; nothing in this code clears them.
        /// </summary>
        internal static List<JsElementType> lst_JsElementType = new List<JsElementType>();
        internal static List<JsLevel> lst_JsLevel = new List<JsLevel>();
        internal static List<JsMaterial> lst_JsMaterial = new List<JsMaterial>();

        #endregion

        #region Methods

        public static JsCurve ToJs(this Curve curve)
        {
            return new JsCurve(curve);
        }

        public static JsXYZ ToJs(this XYZ pt)
        {
            return new JsXYZ(pt);
        }

        #endregion
    }

    #region CORE

    /// <summary>
    /// 자바스크립트 좌표 형식
    /// </summary>
    public class JsXYZ
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public JsXYZ(XYZ pt)
        {
            this.X = pt.X;
            this.Y = pt.Y;
            this.Z = pt.Z;
        }
    }

    /// <summary>
    /// 자바스크립트 커브 형식
    /// </summary>
    public class JsCurve
    {
        public String Type { get; set; }
        public int UniqueId { get; set; }
        public List<JsXYZ> Tessellate { get; set; }
        public double Length { get; set; }

        public JsCurve(Curve curve)
        {
            Type = curve.GetType().Name;
            // int.Parse throws FormatException if the string from UniqueId() is not a plain
            // integer, so a numeric id format is a precondition of every constructor here.
            UniqueId = int.Parse(curve.UniqueId());
            // An arc is sent as three points (start, mid and end), which fixes its circle exactly.
            // Other curve types use Revit's tessellation, whose point count depends on the curve.
            if (curve is Arc)
            {
                this.Tessellate = new List<JsXYZ> { curve.StartPoint().ToJs(), curve.MidPoint().ToJs(), curve.EndPoint().ToJs() };
            }
            else
            {
                this.Tessellate = curve.Tessellate().Select(x => x.ToJs()).ToList();
            }
            Length = curve.Length;
        }
    }

    /// <summary>
    /// 자바스크립트 커브루프 형식
    /// </summary>
    public class JsCurveLoop
    {
        public int UniqueId { get; set; }
        public double Area { get; set; }
        public double Perimeter { get; set; }
        /// <summary>
        /// Serializes the enum by name, such as "External", rather than as its integer value.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public LoopType Type { get; set; }
        public List<JsCurve> Curves { get; set; }

        /// <summary>
        /// Without an explicit type, the loop is marked External.
        /// </summary>
        public JsCurveLoop(CurveLoop curveloop)
        {
            UniqueId = int.Parse(curveloop.UniqueId());
            Area = curveloop.Area();
            Perimeter = curveloop.GetExactLength();
            Curves = curveloop.Select(x => new JsCurve(x)).ToList();
            Type = LoopType.External;
        }

        public JsCurveLoop(CurveLoop curveloop, LoopType type)
        {
            UniqueId = int.Parse(curveloop.UniqueId());
            Area = curveloop.Area();
            Perimeter = curveloop.GetExactLength();
            Curves = curveloop.Select(x => new JsCurve(x)).ToList();
            Type = type;
        }
    }

    /// <summary>
    /// 자바스크립트 면 형식
    /// </summary>
    public class JsFace
    {
        public int UniqueId { get; set; }
        public double Area { get; set; }
        public String Type { get; set; }
        public JsElementId Material { get; set; }
        public List<JsCurveLoop> CurveLoops { get; set; }

        /// <summary>
        /// Excluded from JSON output.
        /// </summary>
        [JsonIgnore]
        public McElement McElement { get; set; }

        public JsFace(Face face, McElement mcelem)
        {
            UniqueId = int.Parse(face.UniqueId());
            Area = face.Area;
            Type = face.GetType().Name;
            // A face without an assigned material leaves Material null.
            if (face.MaterialElementId != ElementId.InvalidElementId)
            {
                var mat = (Material)mcelem.Document.GetElement(face.MaterialElementId);
                this.Material = new JsElementId(mat);
                // Materials are de-duplicated by name. Two different materials with the same name
                // add only the first to the shared list, while each face still references its own
                // material.
                if (JsUtils.lst_JsMaterial.FirstOrDefault(x => x.Name.Equals(mat.Name)) == null)
                {
                    JsUtils.lst_JsMaterial.Add(new JsMaterial(mat));
                }
            }
            CurveLoops = new List<JsCurveLoop>();
            // Outer loops are added before inner ones, so External loops come first in CurveLoops.
            CurveLoops.AddRange(face.CurveLoopsBy(CaltatraFace.CurveLoopType.Outer).Select(x => new JsCurveLoop(x, LoopType.External)));
            CurveLoops.AddRange(face.CurveLoopsBy(CaltatraFace.CurveLoopType.Inner).Select(x => new JsCurveLoop(x, LoopType.Internal)));
        }
    }

    /// <summary>
    /// 자바스크립트 형식의 솔리드 객체
    /// </summary>
    public class JsSolid
    {
        public int Id { get; set; }
        public int UniqueId { get; set; }
        public double Volume { get; set; }
        public double SurfaceArea { get; set; }
        public List<JsFace> Faces { get; set; }

        public JsSolid(Solid solid, McElement mcelem)
        {
            this.Id = solid.Id;
            this.UniqueId = int.Parse(solid.UniqueId());
            // Converting the faces registers their materials in JsUtils.lst_JsMaterial as a side
            // effect of building the solid.
            this.Faces = solid.GetFaces().Select(x => new JsFace(x, mcelem)).ToList();
            this.Volume = solid.Volume;
            this.SurfaceArea = solid.SurfaceArea;
        }
    }

    #endregion
}
