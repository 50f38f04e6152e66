/*
 * Extension methods that wrap Revit elements in McElement (an element plus an optional
 * RevitLinkInstance) and derive facts about them: parsing id strings, areas, heights and widths,
 * base curves and curve loops, levels, hosts and nested elements, type parameters, location edits
 * and custom-export queries. Many methods come in pairs where the McElement form unwraps Element
 * and passes LinkElement on. Geometry is then computed in the element's own document coordinates
 * and moved into host coordinates once, at the end, by the link's total transform. Values are in
 * Revit internal units (feet), and many lengths written in the code pass through ToFt first. Many
 * lookups fall back through an ordered chain of parameters and geometry and end in null, zero, ""
 * or an empty wrapper rather than an exception. Methods that move elements or create detail curves
 * need an open transaction unless they open their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public static partial class CaltatraElement
    {
        /// <summary>
        /// Unwraps each McElement to its Element and drops the link. The result has one entry per
        /// input, in input order, including any null Element.
        /// </summary>
        public static List<Autodesk.Revit.DB.Element> ToElements(this List<McElement> lst_mc_elem)
        {
            return lst_mc_elem.Select(x => x.Element).ToList();
        }
        /// <summary>
        /// Wraps each element through ToMc without a link, so an element that lives in a linked
        /// document comes back without its RevitLinkInstance.
        /// </summary>
        public static List<McElement> ToMcElements(this List<Autodesk.Revit.DB.Element> lst_elem)
        {
            return lst_elem.ToMc().ToList();
        }
        /// <summary>
        /// An element whose WorksetId is InvalidWorksetId counts as open. For any other element,
        /// the IsOpen flag of its workset in the element's own document's workset table decides.
        /// </summary>
        public static bool IsWorkSetOpen(this Autodesk.Revit.DB.Element el)
        {
            if (el.WorksetId == Autodesk.Revit.DB.WorksetId.InvalidWorksetId)
            {
                return true;
            }
            return el.Document.GetWorksetTable().GetWorkset(el.WorksetId).IsOpen;
        }

        /// <summary>
        /// Same rule for a wrapped element: the workset id comes from the wrapped Element, while
        /// the workset table comes from the McElement's Document.
        /// </summary>
        public static bool IsWorkSetOpen(this McElement el)
        {
            if (el.Element.WorksetId == Autodesk.Revit.DB.WorksetId.InvalidWorksetId)
            {
                return true;
            }
            return el.Document.GetWorksetTable().GetWorkset(el.Element.WorksetId).IsOpen;
        }


        /// <summary>
        /// Builds a new McDocument on every call; nothing is cached here.
        /// </summary>
        public static McDocument ToMc(this Autodesk.Revit.DB.Document doc)
        {
            return new McDocument(doc);
        }
        /// <summary>
        /// Pairs the element with the link it was read through; pass null for an element of the
        /// host document.
        /// </summary>
        public static McElement ToMc(this Autodesk.Revit.DB.Element elem, Autodesk.Revit.DB.RevitLinkInstance rlink)
        {
            return McElement.Create(elem, rlink);
        }
        public static McElement ToMc(this Autodesk.Revit.DB.Element elem)
        {
            return McElement.Create(elem, null);
        }
        /// <summary>
        /// Resolves the id in McDocument.ActiveDocument only, so an id taken from a linked document
        /// needs the overload that takes the link.
        /// </summary>
        public static McElement ToMc(this Autodesk.Revit.DB.ElementId elemid)
        {
            return McElement.Create(elemid.ToElement(), null);
        }
        /// <summary>
        /// With a link, the id is looked up in the link's document from GetLinkDocument and the
        /// link stays on the wrapper. Without one, the lookup falls back to the active document.
        /// </summary>
        public static McElement ToMc(this Autodesk.Revit.DB.ElementId elemid, Autodesk.Revit.DB.RevitLinkInstance rlink)
        {
            return McElement.Create(rlink == null ? elemid.ToElement() : elemid.ToElement(rlink.GetLinkDocument()), rlink);
        }
        /// <summary>
        /// InvalidElementId short-circuits to null without asking the document; any other id gives
        /// whatever doc.GetElement returns for it.
        /// </summary>
        public static Autodesk.Revit.DB.Element ToElement(this Autodesk.Revit.DB.ElementId id, Autodesk.Revit.DB.Document doc)
        {
            if (id != ElementId.InvalidElementId)
            {
                return doc.GetElement(id);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Same as the overload above, but always against McDocument.ActiveDocument, so the result
        /// depends on which document is active when it runs.
        /// </summary>
        public static Autodesk.Revit.DB.Element ToElement(this Autodesk.Revit.DB.ElementId id)
        {
            if (id != ElementId.InvalidElementId)
            {
                return McDocument.ActiveDocument.GetElement(id);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Both branches delegate to the string form of ToMc, so plain and "(link)id" strings are
        /// parsed the same way. Only the Element is kept from the wrapper, so the link is not part
        /// of the result.
        /// </summary>
        public static Autodesk.Revit.DB.Element ToElement(this string elink)
        {
            if (elink.Contains(")") & elink.Contains("("))
            {
                return elink.ToMc().Element;
            }
            else
            {
                return elink.ToMc().Element;
            }
        }
        /// <summary>
        /// Lazy projection: each element is wrapped, without a link, only when the sequence is
        /// enumerated.
        /// </summary>
        public static IEnumerable<McElement> ToMc(this IEnumerable<Autodesk.Revit.DB.Element> lst)
        {
            return lst.Select(x => x.ToMc());
        }
        /// <summary>
        /// Lazy projection that attaches the same link to every element.
        /// </summary>
        public static IEnumerable<McElement> ToMc(this IEnumerable<Autodesk.Revit.DB.Element> lst, Autodesk.Revit.DB.RevitLinkInstance rlink)
        {
            return lst.Select(x => x.ToMc(rlink));
        }
        /// <summary>
        /// Parses an id string into a wrapper. It accepts a plain integer id in the active
        /// document, or "(linkId)elementId", where linkId names a RevitLinkInstance in the active
        /// document and elementId is looked up in that link's document. Every rejected or
        /// unresolved case, and any exception, ends in McElement.Create(null, null), so callers
        /// test IsValid rather than null.
        /// </summary>
        public static McElement ToMc(this string mcelem)
        {
            int intout = 0;
            try
            {
                // null, an empty string, "0" and "-1" are all taken as no element.
                if (mcelem == null)
                    return McElement.Create(null, null);
                if (mcelem.Equals("") | mcelem.Equals("0") | mcelem.Equals("-1"))
                    return McElement.Create(null, null);
                // Without a parenthesis, the whole string must parse as an integer; text such as
                // "12a" stops here.
                if (!mcelem.Contains('(') & !int.TryParse(mcelem, out intout))
                    return McElement.Create(null, null);
                // Если rlink то проверим Id=Linkid
                if (mcelem.Contains('(') & mcelem.Contains(')'))
                {
                    // For "(5)42", splitting on both parentheses gives ["", "5", "42"], so index 1
                    // must be an integer link id.
                    if (!int.TryParse(mcelem.Split(new string[] { "(", ")" }, StringSplitOptions.None)[1], out intout))
                        return McElement.Create(null, null);

                    // Splitting on ")" alone gives ["(5", "42"], so the text after the closing
                    // parenthesis must be an integer element id. Both checks run before any
                    // document access.
                    if (!int.TryParse(mcelem.Split(new string[] { ")" }, StringSplitOptions.None)[1], out intout))
                        return McElement.Create(null, null);
                }


                // Keeps the text before the first underscore; a string without an underscore
                // passes through unchanged.
                string[] arr = mcelem.Split('_');
                if (arr.Count() < 1)
                    return McElement.Create(null, null);
                mcelem = arr[0];

                if (mcelem.Equals("") | mcelem.Equals("-1"))
                    return McElement.Create(null, null);
                string idreal = mcelem;

                // Both branches below start from the active document; in the linked form, this is
                // where the RevitLinkInstance itself is looked up.
                Autodesk.Revit.DB.Document doc = McDocument.ActiveDocument;
                #region Rlink
                // A "(" without a matching ")" also reaches this point. The split then has fewer
                // than three entries, the index throws, and the catch returns the empty wrapper.
                if (mcelem.Contains('('))
                {
                    string[] lnk = mcelem.Split(new string[] { "(", ")" }, StringSplitOptions.None);
                    string id = lnk[1];
                    idreal = lnk[2];
                    int RlinkId = -1;
                    int realId = -1;

                    if (int.TryParse(id, out RlinkId))
                    {
                        // The link id must name a RevitLinkInstance. Any other element gives null
                        // from the cast, and the method ends with the empty wrapper.
                        Autodesk.Revit.DB.RevitLinkInstance rlnk = doc.GetElement(new ElementId(int.Parse(id))) as Autodesk.Revit.DB.RevitLinkInstance;
                        if (rlnk != null)
                        {
                            // An unloaded link has no document here, which also ends in the empty
                            // wrapper.
                            Autodesk.Revit.DB.Document rdoc = rlnk.GetLinkDocument();
                            if (rdoc != null)
                            {
                                if (int.TryParse(idreal, out realId))
                                {

                                    // Only an element that exists in the link document is
                                    // returned, paired with its link instance.
                                    if (rdoc.GetElement(new ElementId(int.Parse(idreal))) != null)
                                    {
                                        return McElement.Create(rdoc.GetElement(new ElementId(int.Parse(idreal))), rlnk);

                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
                else
                {
                    // Plain ids resolve in the active document without a link. The Element may
                    // still be null for an unused id, which IsValid reports later.
                    int i = -1;
                    if (int.TryParse(idreal, out i))
                    {
                        return McElement.Create(doc.GetElement(new ElementId(i)), null);
                    }
                }
            }
            catch
            {
                return McElement.Create(null, null);
            }
            // Reached when the linked form names no loaded link or no existing element.
            return McElement.Create(null, null);
        }

        /// <summary>
        /// Splits the text with McString.Split and parses each piece with the string ToMc. Pieces
        /// that don't resolve to a live element are dropped silently, so the list can be shorter
        /// than the number of pieces. Empty input gives an empty list.
        /// </summary>
        public static List<McElement> ToMcList(this string lst_mcelem, string separator)
        {
            var lstout = new List<McElement>();
            if ((lst_mcelem != "") & (lst_mcelem != string.Empty))
            {
                string[] arr = McString.Split(lst_mcelem, separator).ToArray();
                foreach (string str in arr)
                {
                    McElement el = str.ToMc();
                    if (el.IsValid())
                    {
                        lstout.Add(el);
                    }
                }
            }
            return lstout;
        }
        /// <summary>
        /// Uses "•" as the default separator between id strings.
        /// </summary>
        public static List<McElement> ToMcList(this string lst_mcelem)
        {
            return lst_mcelem.ToMcList("•");
        }
        /// <summary>
        /// A wrapper is valid only when it is non-null, its Element is non-null and that element's
        /// IsValidObject is true. An exception thrown while checking also counts as invalid.
        /// </summary>
        public static bool IsValid(this McElement mcelem)
        {
            try
            {
                if (mcelem == null)
                    return false;
                if (mcelem.Element == null)
                    return false;
                if (mcelem.Element.IsValidObject == false)
                    return false;
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// Same check for a bare element: null, an invalid object, or an exception while checking
        /// all give false.
        /// </summary>
        public static bool IsValid(this Autodesk.Revit.DB.Element elem)
        {
            try
            {
                if (elem == null)
                    return false;
                if (elem.IsValidObject == false)
                    return false;
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// Built-in category ids equal the BuiltInCategory enum values, so the integer cast maps a
        /// category directly. A category id that is not built in casts to a value with no named
        /// member. Null elements and elements without a category give INVALID.
        /// </summary>
        public static Autodesk.Revit.DB.BuiltInCategory BuiltCategory(this Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
                return BuiltInCategory.INVALID;
            if (elem.Category != null)
            {
                return (BuiltInCategory)elem.Category.Id.IntegerValue;
            }
            return BuiltInCategory.INVALID;
        }
        /// <summary>
        /// The element counts as editable when EDITED_BY is empty, or when it equals, ignoring
        /// case, either user name McDocument reports or the operating-system account name. The
        /// non-short-circuit `|` evaluates all three names every time. The element must be
        /// non-null.
        /// </summary>
        public static bool IsEditable(this Autodesk.Revit.DB.Element elem)
        {
            string editor = CaltatraParameter.GetAsValueString(elem.get_Parameter(BuiltInParameter.EDITED_BY), "");
            return ((editor == "") |
                (editor.ToUpper() == McDocument.CurrentUserName().ToUpper()) |
                (editor.ToUpper() == McDocument.GetUserName().ToUpper()) |
                (editor.ToUpper() == System.Environment.UserName.ToUpper()));
        }
        /// <summary>
        /// Needs a wrapper whose Element is non-null.
        /// </summary>
        public static bool IsEditable(this McElement mcelem)
        {
            return mcelem.Element.IsEditable();
        }
        /// <summary>
        /// Area of the wrapped element, read in its own document; no link transform is involved.
        /// </summary>
        public static double GetArea(this McElement mcelem)
        {
            return mcelem.Element.Area();
        }
        /// <summary>
        /// Picks an area source by class, in this order. Curtain panels use HOST_AREA_COMPUTED.
        /// Other family instances use the FamilyInstance overload, and openings use their boundary.
        /// Walls use HOST_AREA_COMPUTED. Floors and ceilings use that parameter or, without a
        /// value, their summed bottom faces. Stair landings use their largest side face, and parts
        /// use DPART_AREA_COMPUTED or their largest top face. Anything else gives 0. Panel is
        /// tested first, so panels never reach the FamilyInstance overload.
        /// </summary>
        public static double Area(this Autodesk.Revit.DB.Element opening)
        {
            // A panel without the parameter falls through to the class tests below, matches none
            // of them, and returns 0.
            if (opening is Autodesk.Revit.DB.Panel)
            {
                var param = opening.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
                if (param != null)
                {
                    return param.AsDouble();
                }
            }
            else
            {
                if (opening is Autodesk.Revit.DB.FamilyInstance)
                {
                    var famInst = (Autodesk.Revit.DB.FamilyInstance)opening;
                    // Binds to the FamilyInstance overload, because famInst is statically typed as
                    // FamilyInstance.
                    return famInst.Area();

                }
                else if (opening is Autodesk.Revit.DB.Opening)
                {
                    return ((Autodesk.Revit.DB.Opening)opening).Area(null);
                }
            }

            if (opening is Autodesk.Revit.DB.Wall)
            {
                var param = opening.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
                if (param != null)
                {
                    return param.AsDouble();
                }

            }
            if (opening is Autodesk.Revit.DB.Floor)
            {
                Autodesk.Revit.DB.Floor floor = opening as Autodesk.Revit.DB.Floor;
                var param = floor.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
                // HasValue separates a parameter that exists but is unset from one with a value.
                // Only a set value is used; otherwise the area comes from the bottom-face
                // geometry.
                if ((param != null) && (param.HasValue))
                {
                    return param.AsDouble();
                }
                else
                {
                    return BaseAreaApprox(floor);
                }

            }
            if (opening is Autodesk.Revit.DB.Ceiling)
            {
                Autodesk.Revit.DB.Ceiling ceil = opening as Autodesk.Revit.DB.Ceiling;
                var param = ceil.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
                if ((param != null) && (param.HasValue))
                {
                    return param.AsDouble();
                }
                else
                {
                    return ceil.BaseAreaApprox();
                }
            }
            if (opening is Autodesk.Revit.DB.Architecture.StairsLanding)
            {
                Autodesk.Revit.DB.Architecture.StairsLanding landing = opening as Autodesk.Revit.DB.Architecture.StairsLanding;
                // Takes the largest of the faces that SubfaceType classes as Side; First throws
                // when the landing has none.
                return McGeometryElement.GetFaces(landing).Where(x => x.SubfaceType() == SubfaceType.Side).OrderByDescending(x => x.Area).First().Area;
            }
            if (opening is Autodesk.Revit.DB.Part)
            {
                var param = opening.get_Parameter(BuiltInParameter.DPART_AREA_COMPUTED);
                if (param != null)
                {
                    return param.AsDouble();
                }
                else
                {
                    // Without the parameter, the largest face that GetFaces(SubfaceType.Top)
                    // returns on the part's solid supplies the area.
                    return (opening as Autodesk.Revit.DB.Part).GetSolid().GetFaces(SubfaceType.Top).OrderByDescending(x => x.Area).First().Area;
                }

            }
            return 0.0;
        }
        /// <summary>
        /// Prefers a "BcS_GP_Area" parameter of area type, first on the instance and then on its
        /// type. A parameter of that name with any other type is ignored. Without either, the area
        /// is Width times Height; for example, 3 by 7 gives 21.
        /// </summary>
        public static double Area(this Autodesk.Revit.DB.FamilyInstance opening)
        {
            double areaout = 0.0;
            var param = opening.LookupParameter("BcS_GP_Area");
            if (param != null)
            {
                if (param.Definition.ParameterType == ParameterType.Area)
                {
                    return param.AsDouble();
                }
            }
            if (areaout == 0.0)
            {
                param = opening.GetTypeElement().LookupParameter("BcS_GP_Area");
                if (param != null)
                {
                    if (param.Definition.ParameterType == ParameterType.Area)
                    {
                        return param.AsDouble();
                    }
                }
                if (areaout != 0.0)
                {
                    return areaout;
                }
                // The cast makes Height bind to the general Element overload instead of the
                // FamilyInstance one declared later. That overload brings the instance, type and
                // generic parameter chain and the bounding-box fallback.
                return opening.Width() * ((Autodesk.Revit.DB.Element)opening).Height();
            }
            return areaout;
        }
        /// <summary>
        /// Area of a host opening from its own boundary.
        /// </summary>
        private static double Area(this Autodesk.Revit.DB.Opening opening, Autodesk.Revit.DB.RevitLinkInstance rlink)
        {

            var el = opening.Host;
            // A rectangular boundary is given as two opposite corners. The horizontal distance
            // between them is the length and their Z difference is the height. For example,
            // corners (0,0,0) and (3,4,2) give length 5, height 2 and area 10.
            if (opening.IsRectBoundary == true)
            {
                IList<XYZ> xyzs = opening.BoundaryRect;
                // Only wall and floor hosts are handled in the rectangular case; any other host
                // falls through to Height times Width at the end.
                if (el is Autodesk.Revit.DB.Wall)
                {
                    double length = xyzs[0].TransformZ(ZType.MoveTo, 0).DistanceTo(xyzs[1].TransformZ(ZType.MoveTo, 0));
                    double height = xyzs[1].Z - xyzs[0].Z;
                    return length * height;
                }
                if (el is Autodesk.Revit.DB.Floor)
                {
                    double length = xyzs[0].TransformZ(ZType.MoveTo, 0).DistanceTo(xyzs[1].TransformZ(ZType.MoveTo, 0));
                    double height = xyzs[1].Z - xyzs[0].Z;
                    return length * height;
                }
            }
            else
            {
                // The boundary curves are copied one by one into a List so ToCurveloop can take
                // them.
                List<Autodesk.Revit.DB.Curve> crvs = new List<Autodesk.Revit.DB.Curve>();
                foreach (Autodesk.Revit.DB.Curve crv in opening.BoundaryCurves)
                {
                    crvs.Add(crv);
                }
                Autodesk.Revit.DB.CurveLoop curveloop = null;
                // A boundary that cannot form a loop throws inside ToCurveloop. The exception is
                // swallowed, curveloop stays null, and the Height times Width fallback runs.
                try
                {
                    curveloop = crvs.ToCurveloop();
                }
                catch { }
                if (curveloop != null)
                {
                    return curveloop.Area();

                }
            }
            // Fallback for unsupported hosts and failed loops, using the Element overloads of
            // Height and Width.
            return opening.Height() * opening.Width();
        }
        /// <summary>
        /// Sums the loop areas of every face the floor's solid reports as Bottom, each taken
        /// through CurveloopBase; with no bottom faces the sum is 0.
        /// </summary>
        private static double BaseAreaApprox(this Autodesk.Revit.DB.Floor floor)
        {
            return floor.GetSolid().GetFaces(SubfaceType.Bottom).Select(x => x.CurveloopBase()).Select(x => x.Area()).Sum();
        }
        /// <summary>
        /// The same bottom-face sum for a ceiling, used when its computed area parameter has no
        /// value.
        /// </summary>
        private static double BaseAreaApprox(this Autodesk.Revit.DB.Ceiling ceiling)
        {
            return ceiling.GetSolid().GetFaces(SubfaceType.Bottom).Select(x => x.CurveloopBase()).Select(x => x.Area()).Sum();
        }


        /// <summary>
        /// Renders the type's preview at hw by hw pixels and converts it to a WPF BitmapSource.
        /// Returns null when there is no preview image or when any step throws.
        /// </summary>
        public static BitmapSource GetImageSource(this Autodesk.Revit.DB.ElementType eltype, int hw)
        {
            try
            {
                System.Drawing.Size sz = new System.Drawing.Size(hw, hw);
                System.Drawing.Bitmap img = eltype.GetPreviewImage(sz);

                if (img != null) return img.ConvertBitmapToBitmapSource();
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Needs a wrapper whose Element is non-null.
        /// </summary>
        public static bool IsPrimary(this McElement mcelem)
        {
            return mcelem.Element.IsPrimary();
        }
        /// <summary>
        /// Elements outside any design option count as primary. Elements inside one count as
        /// primary only when that option is the primary option of its set.
        /// </summary>
        public static bool IsPrimary(this Autodesk.Revit.DB.Element elem)
        {
            if (elem.DesignOption != null)
            {
                if (elem.DesignOption.IsPrimary)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Iterator: ids are resolved against doc only as the caller enumerates, giving one result
        /// per id in input order. Enumerating twice looks every id up twice.
        /// </summary>
        public static IEnumerable<Autodesk.Revit.DB.Element> ToElements(this IEnumerable<ElementId> lst, Document doc)
        {
            var lstout = new List<Autodesk.Revit.DB.Element>();
            foreach (var id in lst)
            {
                yield return doc.GetElement(id);
            }
        }
        /// <summary>
        /// Returns the first positive value found, in this order: instance FAMILY_HEIGHT_PARAM,
        /// type FAMILY_HEIGHT_PARAM, instance GENERIC_HEIGHT, then type GENERIC_HEIGHT; zero and
        /// negative values are skipped. After that comes top offset minus base offset. If that is
        /// below CaltatraConverter.ToFt(1.0), the bounding box height is used instead.
        /// </summary>
        public static double Height(this Autodesk.Revit.DB.Element elem)
        {
            Autodesk.Revit.DB.Parameter param = elem.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM);
            if ((param != null) && (param.HasValue))
            {
                if (param.AsDouble() > 0)
                {
                    return param.AsDouble();
                }
            }
            // Without a type, param still holds the instance value already rejected above, so the
            // next test repeats that check and moves on.
            if (elem.GetTypeId() != ElementId.InvalidElementId)
            {
                param = elem.GetTypeElement().get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM);
            }
            if ((param != null) && (param.HasValue))
            {
                if (param.AsDouble() > 0)
                {
                    return param.AsDouble();
                }
            }

            param = elem.get_Parameter(BuiltInParameter.GENERIC_HEIGHT);
            if ((param != null) && (param.HasValue))
            {
                if (param.AsDouble() > 0)
                {
                    return param.AsDouble();
                }
            }
            if (elem.GetTypeId() != ElementId.InvalidElementId)
            {
                param = elem.GetTypeElement().get_Parameter(BuiltInParameter.GENERIC_HEIGHT);
                if ((param != null) && (param.HasValue))
                {
                    if (param.AsDouble() > 0)
                    {
                        return param.AsDouble();
                    }
                }

            }
            double h = 0;

            // An element without either offset parameter throws on the null parameter. The catch
            // leaves h at 0, which sends the method on to the bounding box.
            try
            {
                h = elem.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).AsDouble() - elem.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).AsDouble();
            }
            catch { }
            // For example, a top offset of 10 and a base offset of 3 give h = 7, which is kept if
            // it is at least ToFt(1.0). A difference of 0 falls back to the box height.
            if (h < CaltatraConverter.ToFt(1.0))
            {
                BoundingBoxXYZ bxz = elem.get_BoundingBox(null);
                // Without a bounding box, the small or negative difference is returned as it is.
                if (bxz != null)
                {
                    return bxz.Max.Z - bxz.Min.Z;
                }
            }
            return h;

        }
        /// <summary>
        /// Returns the first positive value from instance and type FAMILY_WIDTH_PARAM, then
        /// instance and type GENERIC_WIDTH. Next it tries HOST_AREA_COMPUTED divided by twice the
        /// Height, then the plan diagonal of the bounding box, and finally 0.
        /// </summary>
        public static double Width(this Autodesk.Revit.DB.Element elem)
        {
            Autodesk.Revit.DB.Parameter param = elem.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM);
            if ((param != null) && (param.HasValue))
            {
                if (param.AsDouble() > 0)
                {
                    return param.AsDouble();
                }
            }
            if (elem.GetTypeId() != ElementId.InvalidElementId)
            {
                param = elem.GetTypeElement().get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM);
            }
            if ((param != null) && (param.HasValue))
            {
                if (param.AsDouble() > 0)
                {
                    return param.AsDouble();

                }
            }
            param = elem.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
            if ((param != null) && (param.HasValue))
            {
                if (param.AsDouble() > 0)
                {
                    return param.AsDouble();
                }
            }
            if (elem.GetTypeId() != ElementId.InvalidElementId)
            {
                param = elem.GetTypeElement().get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                if ((param != null) && (param.HasValue))
                {
                    if (param.AsDouble() > 0)
                    {
                        return param.AsDouble();
                    }

                }
            }
            double area = 0;
            param = elem.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
            if ((param != null) && (param.HasValue))
            {
                area = param.AsDouble();
            }

            if (area != 0)
            {
                double height = elem.Height();
                // For example, area 40 and height 10 give 40 / 20 = 2. A Height of 0 makes the
                // double division give infinity instead of throwing.
                return area / (2.0 * height);
            }
            else
            {
                BoundingBoxXYZ bbox = elem.get_BoundingBox(null);
                if (bbox != null)
                {
                    // Both box corners are flattened to Z = 0 before measuring, so this is the
                    // plan diagonal of the box. For example, corners at (0,0) and (3,4) give 5,
                    // not the extent along one axis.
                    return bbox.Max.TransformZ(ZType.MoveTo, 0).DistanceTo(bbox.Min.TransformZ(ZType.MoveTo, 0));
                }
            }
            return 0;
        }
        /// <summary>
        /// Estimates a width from the element's largest Top face. Its tessellated points are
        /// flattened to Z = 0, reduced by GetPointsExtents and put back at the lowest original Z;
        /// the distance between the first two resulting points is returned. First throws when no
        /// face is classed as Top.
        /// </summary>
        public static double ApproximateWidth(this Autodesk.Revit.DB.Element elem)
        {
            List<XYZ> lst_xyz_sq = McGeometryElement.GetFaces(elem).Where(x => (x.SubfaceType() == SubfaceType.Top)).OrderByDescending(x => x.Area).First().Tessellate();
            double minz = lst_xyz_sq.Min(x => x.Z);
            lst_xyz_sq = lst_xyz_sq.Select(x => x.TransformZ(ZType.MoveTo, 0)).ToList().GetPointsExtents().Select(x => x.TransformZ(ZType.MoveTo, minz)).ToList();
            return lst_xyz_sq[0].DistanceTo(lst_xyz_sq[1]);
        }
        /// <summary>
        /// True only for elements in the built-in Doors or Windows category; null elements and
        /// elements without a category give false. The element's class is not checked.
        /// </summary>
        internal static bool OfClass_WindowDoor(this Autodesk.Revit.DB.Element e)
        {
            if (e == null)
            {
                return false;
            }
            if (e.Category == null)
            {
                return false;
            }
            int cat = e.Category.Id.IntegerValue;
            if (cat.Equals((int)BuiltInCategory.OST_Doors))
            {
                return true;
            }
            else if (cat.Equals((int)BuiltInCategory.OST_Windows))
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Uses the same first-positive rule as the Element overload, but only for
        /// FAMILY_HEIGHT_PARAM (instance, then type). Then it takes the offset difference. When
        /// that is below CaltatraConverter.ToFt(1.0), it uses the type's positive GENERIC_HEIGHT,
        /// otherwise the bounding box height.
        /// </summary>
        public static double Height(this Autodesk.Revit.DB.FamilyInstance opening)
        {
            var param = opening.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM);
            if ((param != null) && (param.HasValue))
            {
                if (param.AsDouble() > 0)
                {
                    return param.AsDouble();
                }
            }
            param = opening.GetTypeElement().get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM);
            if ((param != null) && (param.HasValue))
            {
                if (param.AsDouble() > 0)
                {
                    return param.AsDouble();
                }
            }
            double h = 0;
            // Unlike the Element overload, this step is not inside a try block, so an instance
            // missing either offset parameter throws out of this method.
            h = opening.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).AsDouble() - opening.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).AsDouble();
            if (h < CaltatraConverter.ToFt(1.0))
            {
                if (opening.GetTypeElement().get_Parameter(BuiltInParameter.GENERIC_HEIGHT) != null)
                {
                    var height_t = opening.GetTypeElement().get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble();
                    if (height_t > 0)
                    {
                        return height_t;
                    }
                }

                {
                    var bxz = opening.get_BoundingBox(null);
                    if (bxz != null)
                    {
                        return bxz.Max.Z - bxz.Min.Z;
                    }
                }
            }

            return h;
        }
        /// <summary>
        /// Needs a wrapper whose Element is non-null; no link transform applies to a height.
        /// </summary>
        public static double Height(this McElement mcelem)
        {
            return mcelem.Element.Height();
        }
        /// <summary>
        /// Needs a wrapper whose Element is non-null; the Element overload's parameter and geometry
        /// chain applies.
        /// </summary>
        public static double Width(this McElement mcelem)
        {
            return mcelem.Element.Width();
        }
        // IsCuttingHost
        public static bool IsCuttingHost(this Autodesk.Revit.DB.Element familyInstance)
        {
            // True only for a family instance hosted by a wall for which the IFC exporter's
            // GetInstanceCutoutFromWall returns a cut loop. Any other host, no host, or an
            // exception from that call gives false. BaseCurve, MidPoint and BaseCurveOpening use
            // this test to treat such instances as openings.
            if (familyInstance is FamilyInstance)
            {
                var fam = familyInstance as Autodesk.Revit.DB.FamilyInstance;
                Autodesk.Revit.DB.XYZ basisXYZ;
                var wall = fam.Host as Autodesk.Revit.DB.Wall;
                if (wall != null)
                {
                    try
                    {
                        Autodesk.Revit.DB.CurveLoop cutCurveLoop_0 =
                        Autodesk.Revit.DB.IFC.ExporterIFCUtils.GetInstanceCutoutFromWall(familyInstance.Document, wall, fam, out basisXYZ);
                        if (cutCurveLoop_0 != null)
                        {
                            return true;
                        }
                    }
                    catch { }
                    return false;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Возвращает массив Curve, включая не видимые
        /// </summary>
        internal static List<Autodesk.Revit.DB.Curve> GetCurvesIncludeNonVisible(Autodesk.Revit.DB.Element e, Autodesk.Revit.DB.RevitLinkInstance rlink, Autodesk.Revit.DB.View view)
        {
            // Passing a view gives the geometry as that view shows it; without a view, the default
            // options apply.
            Autodesk.Revit.DB.Options geom_Options = new Autodesk.Revit.DB.Options();
            if (view != null)
            {
                geom_Options.View = view;
            }
            geom_Options.IncludeNonVisibleObjects = true;
            geom_Options.ComputeReferences = true;//requires this to be true to get the curve loop
            Autodesk.Revit.DB.GeometryElement geom_Elem = e.get_Geometry(geom_Options);
            // A linked element's geometry is in the link document's coordinates; the link's total
            // transform moves it into host coordinates before curves are taken out.
            if (rlink != null)
            {
                Autodesk.Revit.DB.Transform total_transform = rlink.GetTotalTransform();
                geom_Elem = geom_Elem.GetTransformed(total_transform);
            }
            return geom_Elem.GetCurves().ToList();

        }
        /// <summary>
        /// Возвращает массив Curve, не видимых на виде
        /// </summary>
        internal static List<Autodesk.Revit.DB.Curve> GetCurvesNonVisible(this Autodesk.Revit.DB.Element e, Autodesk.Revit.DB.RevitLinkInstance rlink, Autodesk.Revit.DB.View view, out List<Autodesk.Revit.DB.Curve> curvesVisible)
        {
            // Builds the full curve set, including hidden objects, and the ordinary visible set.
            // It then removes from the full set every curve that Curve.Intersect reports as Equal
            // to a visible one. What remains appears only because IncludeNonVisibleObjects was on.
            // Both calls use the same link and view, so their coordinates match.
            var curvesIncludeNonVisible = GetCurvesIncludeNonVisible(e, rlink, view);
            curvesVisible = GetCurvesIncludeEdges(e, rlink, view).ToList();
            foreach (var crv in curvesVisible)
            {
                // Each visible curve scans the whole remaining list, so the cost grows with the
                // product of the two counts.
                curvesIncludeNonVisible.RemoveAll(x => x.Intersect(crv) == SetComparisonResult.Equal);
            }
            return curvesIncludeNonVisible;

        }
        /// <summary>
        /// Возвращает массив Curve с учетом ребер
        /// </summary>
        internal static List<Autodesk.Revit.DB.Curve> GetCurvesIncludeEdges(Autodesk.Revit.DB.Element e, Autodesk.Revit.DB.RevitLinkInstance rlink, Autodesk.Revit.DB.View view)
        {
            // Same options as GetCurvesIncludeNonVisible without IncludeNonVisibleObjects, so only
            // visible geometry is read.
            Autodesk.Revit.DB.Options geom_Options = new Autodesk.Revit.DB.Options();
            if (view != null)
            {
                geom_Options.View = view;
            }
            geom_Options.ComputeReferences = true;
            Autodesk.Revit.DB.GeometryElement geom_Elem = e.get_Geometry(geom_Options);
            if (rlink != null)
            {
                Autodesk.Revit.DB.Transform total_transform = rlink.GetTotalTransform();
                geom_Elem = geom_Elem.GetTransformed(total_transform);
            }
            return GetCurvesIncludeEdges(geom_Elem);
        }
        /// <summary>
        /// Collects curves from each top-level geometry object. Free curves are added as they are,
        /// and solids add the curves GetCurves returns for each of their faces. Instances add the
        /// curves GetCurves finds in their symbol geometry after the instance transform is applied.
        /// Other object kinds add nothing.
        /// </summary>
        static List<Autodesk.Revit.DB.Curve> GetCurvesIncludeEdges(Autodesk.Revit.DB.GeometryElement geomElem)
        {
            List<Autodesk.Revit.DB.Curve> outList = new List<Autodesk.Revit.DB.Curve>();
            foreach (var geomObj in geomElem)
            {
                if (geomObj is Autodesk.Revit.DB.Curve)
                {
                    var item = (Autodesk.Revit.DB.Curve)geomObj;
                    outList.Add(item);

                }
                else if (geomObj is Autodesk.Revit.DB.Solid)
                {
                    foreach (var face in (geomObj as Autodesk.Revit.DB.Solid).GetFaces())
                    {
                        outList.AddRange(face.GetCurves());
                    }
                }
                else if (geomObj is Autodesk.Revit.DB.GeometryInstance)
                {
                    Autodesk.Revit.DB.GeometryInstance geomIns = (Autodesk.Revit.DB.GeometryInstance)geomObj;
                    foreach (var item in geomIns.SymbolGeometry.GetTransformed(geomIns.Transform).GetCurves())
                    {
                        outList.Add(item);
                    }
                }

            }
            return outList;
        }

        /// <summary>
        /// Builds the bottom line of an opening across its host. Walls that are not curtain walls
        /// get a line built from the instance's location point, rotation and width. Other hosts get
        /// a line rebuilt from the instance's curves, intersected with the host's base curve.
        /// Cutting instances outside the first test get the wall cutout flattened onto a line
        /// through their location point. With rlink, every returned curve is already in host
        /// coordinates; null means no line could be built.
        /// </summary>
        private static Autodesk.Revit.DB.Curve BaseCurveOpening(Autodesk.Revit.DB.Element e, Autodesk.Revit.DB.RevitLinkInstance rlink)
        {
            // The cast below assumes any element passing these tests is a FamilyInstance.
            if (e.OfClass_WindowDoor() | e.OfClass_FamilyInstanceHostWall())
            {
                var familyInst = (Autodesk.Revit.DB.FamilyInstance)e;
                //параметры определения коммуникаций
                double sysOff = 0.0;
                // testSysOff is an extra vertical offset read from a type parameter found by GUID.
                // It applies only when a second GUID-identified type parameter holds 1; without
                // the first parameter it stays 0.
                System.Guid guids = new System.Guid("614e6a2f-e38b-452b-92e8-dad5b39ae749");
                Autodesk.Revit.DB.Parameter pars = familyInst.Symbol.get_Parameter(guids);
                double testSysOff = 0.0;
                if (pars != null)
                {
                    guids = new System.Guid("349b1b5f-f07d-46ae-a4ec-a6daec168ca2");
                    var isTrue = familyInst.Symbol.get_Parameter(guids).AsInteger();
                    if (isTrue.Equals(1))
                    {
                        testSysOff = pars.AsDouble();
                    }
                }
                // Only ordinary walls use the location-point construction; curtain walls and other
                // hosts go on to the curve-intersection path below.
                if (((Autodesk.Revit.DB.FamilyInstance)e).Host is Autodesk.Revit.DB.Wall)
                {
                    Autodesk.Revit.DB.Wall host = ((Autodesk.Revit.DB.FamilyInstance)e).Host as Autodesk.Revit.DB.Wall;
                    if (!host.IsCurtain())
                    {
                        var width = e.Width();
                        var offsetZ = 0.0;
                        // When the wall and the instance are on different levels, the heights
                        // below are corrected by the difference of their elevations. For example,
                        // a wall level at 3.0 and an instance level at 0.0 give offsetZ = 3.0,
                        // which is subtracted from the wall-based height.
                        if (host.LevelId.IntegerValue != familyInst.LevelId.IntegerValue)
                        {
                            offsetZ = host.GetLevel().Elevation - familyInst.GetLevel().Elevation;
                        }
                        var loc_pt = ((Autodesk.Revit.DB.FamilyInstance)e).Location as Autodesk.Revit.DB.LocationPoint;
                        Autodesk.Revit.DB.XYZ point = loc_pt.Point;
                        double rotation = loc_pt.Rotation;
                        // The line's Z is rebuilt from the wall's base curve plus the instance
                        // offsets. With a "McFR_Hole_Height" parameter, the base offset is used.
                        // Otherwise, when the top offset is nonzero, the base offset is used if
                        // both offsets are equal, else the top offset minus the instance height.
                        // With neither case, the location point keeps its own Z.
                        if (((Autodesk.Revit.DB.FamilyInstance)e).LookupParameter("McFR_Hole_Height") != null)
                        {
                            var wallTraceOffset = 0.0;
                            wallTraceOffset = host.BaseCurve().StartPoint().Z + ((Autodesk.Revit.DB.FamilyInstance)e).get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).AsDouble() - offsetZ;
                            point = point.TransformZ(ZType.MoveTo, wallTraceOffset + testSysOff);
                        }
                        else if (((Autodesk.Revit.DB.FamilyInstance)e).get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).AsDouble() != 0.0)
                        {
                            var wallTraceOffset = 0.0;
                            if (((Autodesk.Revit.DB.FamilyInstance)e).get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).AsDouble() == ((Autodesk.Revit.DB.FamilyInstance)e).get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).AsDouble())
                            {
                                wallTraceOffset = host.BaseCurve().StartPoint().Z + ((Autodesk.Revit.DB.FamilyInstance)e).get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).AsDouble() - offsetZ;
                                point = point.TransformZ(ZType.MoveTo, wallTraceOffset + testSysOff);
                            }
                            else
                            {
                                var wallTraceOffset_0 = 0.0;
                                if (host.IsEmbedded())
                                {
                                    wallTraceOffset_0 = (host.Location as Autodesk.Revit.DB.LocationCurve).Curve.Clone().StartPoint().Z;
                                }
                                else
                                {
                                    wallTraceOffset_0 = host.BaseCurve().StartPoint().Z;
                                }
                                wallTraceOffset = wallTraceOffset_0 + ((Autodesk.Revit.DB.FamilyInstance)e).get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).AsDouble() - offsetZ;
                                // For example, a trace Z of 0, a top offset of 7, offsetZ 0 and
                                // height 2.1 put the bottom at 4.9, plus testSysOff.
                                point = point.TransformZ(ZType.MoveTo, wallTraceOffset + testSysOff - familyInst.Height());
                            }
                        }
                        // The ends are offset by half the width with TransformXY at angles
                        // rotation + π and rotation, which puts them on opposite sides of the
                        // point. A width of 3 gives ends 1.5 from the point on each side.
                        var curve = Autodesk.Revit.DB.Line.CreateBound(point.TransformXY(AnglePlus.Ang0, rotation + Math.PI, width / 2.0), point.TransformXY(AnglePlus.Ang0, rotation, width / 2.0));
                        if (rlink != null)
                        {
                            return curve.CreateTransformed(rlink.GetTotalTransform());
                        }
                        return curve;
                    }
                }
                // Curve path: it uses the hidden curves when there are at least two, otherwise the
                // visible set returned through the out parameter. Both are read without view or
                // link, in the instance's own document coordinates.
                List<Curve> curvesNonVisibleOut;
                List<Curve> curvesNonVisible = GetCurvesNonVisible(e, null, null, out curvesNonVisibleOut);
                List<Curve> curvesOnHost = new List<Curve>();
                if (curvesNonVisible.Count > 1)
                {
                    curvesOnHost = curvesNonVisible;
                }
                else
                {
                    curvesOnHost = curvesNonVisibleOut;
                }
                Autodesk.Revit.DB.Curve baseCurve = null;
                if (curvesOnHost.Count > 1)
                {
                    // With a wall host, the wall's base curve is the reference. Otherwise the line
                    // is built directly from the bounding-box centre, lowered by half the height,
                    // and returned without any intersection step.
                    Autodesk.Revit.DB.Wall li = e.Host() as Autodesk.Revit.DB.Wall;
                    if (li != null)
                    {
                        baseCurve = li.BaseCurve();
                    }
                    else
                    {
                        double height = e.Height();
                        XYZ point = CaltatraBoundingBox.MidPoint(CaltatraBoundingBox.GetBoundingBoxXYZ(e, null)).TransformZ(ZType.Add, (-height) / 2.0);
                        double rotation = e.GetLocationRotation();
                        double width = e.Width();
                        baseCurve = Autodesk.Revit.DB.Line.CreateBound(point.TransformXY(AnglePlus.Ang0, rotation + Math.PI, width / 2.0), point.TransformXY(AnglePlus.Ang0, rotation, width / 2.0));
                        if (rlink != null)
                        {
                            return baseCurve.CreateTransformed(rlink.GetTotalTransform());
                        }
                        return baseCurve;
                    }
                    // A straight reference is lengthened by ToFt(10000.0) at each end, so
                    // intersections beyond the wall's own ends are still found. Zmin briefly holds
                    // the line's angle and is then reset to the reference's height.
                    double Zmin = -10000.0;
                    if (baseCurve is Line)
                    {
                        XYZ startPoint = baseCurve.StartPoint();
                        XYZ endPoint = baseCurve.EndPoint();
                        Zmin = startPoint.GetAngle(endPoint);
                        baseCurve = Autodesk.Revit.DB.Line.CreateBound(startPoint.TransformXY(AnglePlus.Ang0, Zmin + Math.PI, (10000.0).ToFt()), endPoint.TransformXY(AnglePlus.Ang0, Zmin, (10000.0).ToFt()));
                    }
                    // The first tessellation point gives the height at which every horizontal
                    // curve is placed before the intersection test.
                    Zmin = baseCurve.Tessellate()[0].Z;
                    List<XYZ> xyzs = new List<XYZ>();
                    foreach (var curve in curvesOnHost)
                    {
                        // Only horizontal curves take part. Hidden curves keep their own length,
                        // while visible curves are extended by ToFt(1000.0) each way so they reach
                        // the reference. A hit counts only when IntersectWith returns exactly one
                        // point.
                        if (curve.IsHorizontal())
                        {
                            var pointStart = curve.StartPoint().TransformZ(ZType.MoveTo, Zmin);
                            var pointEnd = curve.EndPoint().TransformZ(ZType.MoveTo, Zmin);
                            Autodesk.Revit.DB.Line line;
                            if (curvesNonVisible.Count > 1)
                            {
                                line = Autodesk.Revit.DB.Line.CreateBound(pointStart, pointEnd);
                            }
                            else
                            {
                                var angle = pointStart.GetAngle(pointEnd);
                                line = Autodesk.Revit.DB.Line.CreateBound(pointStart.TransformXY(AnglePlus.Ang0, angle + Math.PI, (1000.0).ToFt()), pointEnd.TransformXY(AnglePlus.Ang0, angle, (1000.0).ToFt()));
                            }
                            List<XYZ> lst_points = baseCurve.IntersectWith(line);

                            if (lst_points.Count == 1)
                            {
                                xyzs.Add(lst_points[0]);
                            }
                        }
                    }
                    // Points closer than ToFt(1.0) are merged, so two edges meeting the reference
                    // at the same spot count once.
                    xyzs = xyzs.Distinct((1.0).ToFt());
                    // With fewer than two distinct points, no width can be measured, and the
                    // method ends at the final return null.
                    if (xyzs.Count > 1)
                    {
                        XYZ pointStart1 = baseCurve.StartPoint();
                        XYZ pointEnd1 = baseCurve.EndPoint();
                        XYZ pointAppEnd0 = xyzs[0];
                        XYZ xyzAppEnd1 = xyzs[0];
                        double DistStart = 0.0;
                        double ZminOut;
                        // The point farthest from the reference start becomes one end, and the
                        // point farthest from its end becomes the other, giving the two outermost
                        // hits. For example, hits at 2, 5 and 9 along a reference from 0 to 20
                        // give a line from 2 to 9.
                        foreach (var xyz in xyzs)
                        {
                            if (pointStart1.DistanceTo(xyz) > DistStart)
                            {
                                DistStart = pointStart1.DistanceTo(xyz);
                                xyzAppEnd1 = xyz;
                            }
                        }
                        DistStart = 0.0;
                        foreach (var xyz in xyzs)
                        {
                            if (pointEnd1.DistanceTo(xyz) > DistStart)
                            {
                                DistStart = pointEnd1.DistanceTo(xyz);
                                pointAppEnd0 = xyz;
                            }
                        }
                        ZminOut = 0.0;
                        // The line sits at the lowest Z over all hidden curves, even when the
                        // visible set supplied the hits.
                        ZminOut = curvesNonVisible.SelectMany<Curve, XYZ>((Curve x) => x.Tessellate()).ToList().ToBoundingBox().Min.Z;
                        baseCurve = Autodesk.Revit.DB.Line.CreateBound(pointAppEnd0.TransformZ(ZType.MoveTo, ZminOut), xyzAppEnd1.TransformZ(ZType.MoveTo, ZminOut));
                        if (rlink != null)
                        {
                            return baseCurve.CreateTransformed(rlink.GetTotalTransform());
                        }
                        return baseCurve;
                    }
                }
            }
            else if (e.IsCuttingHost())
            {
                // IsCuttingHost guarantees a wall-hosted FamilyInstance, so the cast holds. The
                // cut loop is moved into host coordinates first. It is then flattened onto a line
                // through the location point along the rotation, extended ToFt(100000.0) each way,
                // and BaseCurve of that loop is returned.
                Autodesk.Revit.DB.FamilyInstance fam = (Autodesk.Revit.DB.FamilyInstance)e;
                XYZ basisXYZ;
                var cutCurveLoop = OpeningCutCurveloop((Autodesk.Revit.DB.FamilyInstance)e, out basisXYZ);
                if (rlink != null)
                {
                    cutCurveLoop = cutCurveLoop.CreateTransformed(rlink.GetTotalTransform());
                }
                var loc_pt = fam.Location as Autodesk.Revit.DB.LocationPoint;
                // Transform(rlink) brings the location point into the same coordinates as the
                // transformed loop.
                XYZ pt = loc_pt.Point.Transform(rlink);
                double rot = loc_pt.Rotation;
                Line line = Autodesk.Revit.DB.Line.CreateBound(pt.TransformXY(AnglePlus.Ang0, rot + Math.PI, (100000.0).ToFt()), pt.TransformXY(AnglePlus.Ang0, rot, (100000.0).ToFt()));
                {
                    cutCurveLoop = cutCurveLoop.Project(line);
                }

                return cutCurveLoop.BaseCurve();
            }
            return null;
        }
        /// <summary>
        /// Wraps GetInstanceCutoutFromWall for wall-hosted instances; other hosts, and any
        /// exception, give null. basisXYZ keeps −Y unless the call sets it.
        /// </summary>
        private static Autodesk.Revit.DB.CurveLoop OpeningCutCurveloop(Autodesk.Revit.DB.FamilyInstance familyInstance, out XYZ basisXYZ)
        {
            basisXYZ = -XYZ.BasisY;
            Document doc = familyInstance.Document;
            Wall wall = familyInstance.Host as Wall;
            if (wall != null)
            {
                Autodesk.Revit.DB.CurveLoop cutCurveLoop_0 = null;
                try
                {
                    cutCurveLoop_0 =
                    Autodesk.Revit.DB.IFC.ExporterIFCUtils.GetInstanceCutoutFromWall(doc, wall, familyInstance, out basisXYZ);
                }
                catch { }
                return cutCurveLoop_0;
            }

            return null;
        }

        public static Autodesk.Revit.DB.Curve BaseCurve(this Autodesk.Revit.DB.Element elem)
        {
            // Base curve in the element's own document coordinates, without a link.
            return elem.BaseCurve(null);
        }
        /// <summary>
        /// The element's base line in model coordinates: the opening line of a window, door or cut, else its
        /// location curve, grid line, model line, the bottom edge of a wall opening's boundary or a rebar's first
        /// centerline curve, moved by the link's transform.
        /// </summary>
        public static Autodesk.Revit.DB.Curve BaseCurve(this Autodesk.Revit.DB.Element elem, Autodesk.Revit.DB.RevitLinkInstance rlink)
        {
            // Openings are tried first; when BaseCurveOpening returns null, the generic cases
            // below still apply.
            if (elem.OfClass_WindowDoor() | elem.OfClass_FamilyInstanceHostWall() | elem.IsCuttingHost())
            {
                var opening = BaseCurveOpening(elem, rlink);
                // BaseCurveOpening already applied the link transform, so returning here avoids
                // moving the curve twice.
                if (opening != null) return opening;
            }
            Autodesk.Revit.DB.Curve curve = null;
            if (elem.Location is Autodesk.Revit.DB.LocationCurve lc) curve = lc.Curve;
            else if (elem is Autodesk.Revit.DB.Grid grid) curve = grid.Curve;
            else if (elem is Autodesk.Revit.DB.CurveElement ce) curve = ce.GeometryCurve;
            else if (elem is Autodesk.Revit.DB.Opening) curve = elem.BaseCurveLoop(null)?.BaseCurve();
            else if (elem is Autodesk.Revit.DB.Structure.Rebar rebar) curve = rebar.CenterlineCurves(null).FirstOrDefault();
            // Curves from the generic cases are read in the element's own document and moved into
            // host coordinates once, here.
            if (curve == null || rlink == null) return curve;
            return curve.CreateTransformed(rlink.GetTotalTransform());
        }
        public static IEnumerable<Autodesk.Revit.DB.Element> GetFamilySymbols(this Autodesk.Revit.DB.Family family)
        {
            // Lazy: each symbol id is resolved in the family's own document as the caller
            // enumerates.
            return family.GetFamilySymbolIds().Select(x => family.Document.GetElement(x));
        }
        /// <summary>
        /// The element that carries the group's origin point (its location).
        /// </summary>
        public static Autodesk.Revit.DB.Element GroupBase(this Autodesk.Revit.DB.Group group)
        {
            return group;
        }
        public static Autodesk.Revit.DB.Curve BaseCurve(this McElement mcelem)
        {
            // Passes the wrapper's link, so the curve comes back in host coordinates.
            return mcelem.Element.BaseCurve(mcelem.LinkElement);
        }

        public static Autodesk.Revit.DB.CurveLoop BaseCurveLoop(this McElement mcelem)
        {
            // Passes the wrapper's link, so the loop comes back in host coordinates.
            return mcelem.Element.BaseCurveLoop(mcelem.LinkElement);
        }
        public static Autodesk.Revit.DB.CurveLoop BaseCurveLoop(this Autodesk.Revit.DB.Element elem)
        {
            return elem.BaseCurveLoop(null);
        }
        /// <summary>
        /// Returns a curve loop for the element's footprint or path, chosen by class. Rooms and
        /// spaces, floors and rebar return straight from their branch, giving rlink to their own
        /// helpers. Those returns skip the final validity check and link transform. Every other
        /// branch ends at that check, where an invalid loop gives null.
        /// </summary>
        public static Autodesk.Revit.DB.CurveLoop BaseCurveLoop(this Autodesk.Revit.DB.Element elem, Autodesk.Revit.DB.RevitLinkInstance rlink)
        {
            elem.ToIdLink(rlink);
            Autodesk.Revit.DB.CurveLoop cloop = new Autodesk.Revit.DB.CurveLoop();
            if (elem.Location is Autodesk.Revit.DB.LocationCurve)
            {
                // Curve-driven elements start from a clone of their location curve; for all but
                // embedded walls, that curve alone forms the loop.
                var curve = ((Autodesk.Revit.DB.LocationCurve)elem.Location).Curve.Clone();
                if (elem is Autodesk.Revit.DB.Wall)
                {
                    Autodesk.Revit.DB.Wall wall = elem as Autodesk.Revit.DB.Wall;
                    // For an embedded wall, the location curve is replaced by a segment at the
                    // bottom of its bounding box, spanning its top faces measured along the curve.
                    if (wall.IsEmbedded())
                    {
                        var bottom_pnt = CaltatraBoundingBox.GetBoundingBoxXYZ(wall, null).Min;
                        double Z = bottom_pnt.Z;
                        double angle = curve.Angle();
                        double volume = wall.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED).AsDouble();
                        double area = wall.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED).AsDouble();
                        // Both limits are in internal units (cubic and square feet). A nearly
                        // empty wall skips the face work and gets a segment of 2 × ToFt(0.5),
                        // centred on the box's minimum corner.
                        if (volume > 0.05 & area > 0.05)
                        {
                            var facetop = wall.GetSolid().GetFaces(SubfaceType.Top).ToList();
                            if (facetop.Count > 0)
                            {
                                var xyz1 = facetop.SelectMany(x => x.Tessellate()).Select(x => x.TransformZ(ZType.MoveTo, Z)).ToList();

                                // Each flattened top-face point is carried onto the location curve
                                // by CaltatraOpening.Inters_0, using a segment at Ang90 and Ang270
                                // to the curve with offset 1000, then dropped to the box bottom.
                                // Pnts2MaxDistance then reduces the list; a single remaining point
                                // gets the short centred segment.
                                xyz1 = xyz1.Select(x => CaltatraOpening.Inters_0(McDocument.ActiveDocument, x.TransformXY(AnglePlus.Ang90, angle, 1000), x.TransformXY(AnglePlus.Ang270, angle, 1000), curve.StartPoint(), curve.EndPoint(), true).TransformZ(ZType.MoveTo, Z)).ToList();
                                xyz1 = xyz1.Pnts2MaxDistance(angle);
                                if (xyz1.Count == 1)
                                    cloop.Append(Autodesk.Revit.DB.Line.CreateBound(xyz1[0].TransformXY(AnglePlus.Ang180, angle, (0.5).ToFt()), xyz1[0].TransformXY(AnglePlus.Ang0, angle, (0.5).ToFt())));
                                else
                                    cloop.Append(Autodesk.Revit.DB.Line.CreateBound(xyz1[0], xyz1[1]));
                            }
                            else
                            {
                                cloop.Append(Autodesk.Revit.DB.Line.CreateBound(bottom_pnt.TransformXY(AnglePlus.Ang180, angle, (0.5).ToFt()), bottom_pnt.TransformXY(AnglePlus.Ang0, angle, (0.5).ToFt())));
                            }
                        }
                        else
                        {
                            cloop.Append(Autodesk.Revit.DB.Line.CreateBound(bottom_pnt.TransformXY(AnglePlus.Ang180, angle, (0.5).ToFt()), bottom_pnt.TransformXY(AnglePlus.Ang0, angle, (0.5).ToFt())));
                        }
                    }
                }
                // Any curve-driven element that got no segment above uses its whole location
                // curve.
                if (cloop.NumberOfCurves() == 0)
                    cloop.Append(curve);
            }
            else if (elem is SpatialElement)
            {

                // Returns the largest-area loop of the room or space; First throws when CurveLoops
                // returns none.
                return (elem as SpatialElement).CurveLoops(rlink).OrderByDescending(x => x.Area()).First();

            }
            else if (elem is Autodesk.Revit.DB.Floor)
            {
                // The floor's largest Side face supplies the loop through CurveloopBase. Without
                // side faces, the branch falls through and the empty loop reaches the final check.
                Autodesk.Revit.DB.Face midface = (elem as Autodesk.Revit.DB.Floor).GetSolid(rlink).GetFaces(SubfaceType.Side).OrderByDescending(x => x.Area).FirstOrDefault();
                if (midface != null)
                {

                    return midface.CurveloopBase();
                }
            }
            else if (elem.OfClass_StairsRuns())
            {
                // Stairs runs and landings use their stairs path; railings, rebar and fabric
                // sheets join their curves with ToCurveloop.
                cloop = (elem as Autodesk.Revit.DB.Architecture.StairsRun).GetStairsPath();
            }
            else if (elem.OfClass_StairsLandings())
            {
                cloop = (elem as Autodesk.Revit.DB.Architecture.StairsLanding).GetStairsPath();
            }
            else if (elem is Autodesk.Revit.DB.Architecture.ContinuousRail)
            {
                cloop = (elem as Autodesk.Revit.DB.Architecture.ContinuousRail).GetPath().ToList().ToCurveloop();
            }
            else if (elem is Autodesk.Revit.DB.Architecture.Railing)
            {
                cloop = (elem as Autodesk.Revit.DB.Architecture.Railing).GetPath().ToList().ToCurveloop();
            }
            else if (elem is Autodesk.Revit.DB.Structure.AnalyticalModelSurface)
            {
                // Only the first external loop of an analytical surface is used.
                cloop = (elem as Autodesk.Revit.DB.Structure.AnalyticalModelSurface).GetLoops(Autodesk.Revit.DB.Structure.AnalyticalLoopType.External)[0];
            }
            else if (elem is Autodesk.Revit.DB.Structure.Rebar)
            {
                return (elem as Autodesk.Revit.DB.Structure.Rebar).CenterlineCurves(rlink).ToList().ToCurveloop();

            }
            else if (elem is Autodesk.Revit.DB.Structure.RebarInSystem)
            {
                return (elem as Autodesk.Revit.DB.Structure.RebarInSystem).CenterlineCurves(rlink).ToList().ToCurveloop();

            }
            else if (elem is Autodesk.Revit.DB.Structure.FabricSheet)
            {
                cloop = (elem as Autodesk.Revit.DB.Structure.FabricSheet).GetWireCenterlines().ToList().ToCurveloop();
            }
            else if (elem is Autodesk.Revit.DB.Level)
            {
                // Levels use the bottom face of their bounding box.
                cloop = (elem as Autodesk.Revit.DB.Level).get_BoundingBox(null).CurveLoop(FaceType.Bottom);
            }
            else if (elem.OfClass_WindowDoor())
            {
                // Windows and doors prefer the wall cutout. Without one, Curveloop searches for
                // the exterior loop; if that throws, a rectangle is built upward from the base
                // line. A failure there leaves the loop empty.
                var familyInst = (Autodesk.Revit.DB.FamilyInstance)elem;
                XYZ basisXYZ;
                var cutCurveLoop = OpeningCutCurveloop((Autodesk.Revit.DB.FamilyInstance)elem, out basisXYZ);

                CurveLoop curveloopproj = null;
                if (cutCurveLoop == null)
                {
                    try
                    {
                        Face outFace = null;
                        cloop = Curveloop(familyInst, ShellLayerType.Exterior, out curveloopproj, out outFace);
                    }
                    catch
                    {
                        try
                        {
                            double height_t = 0.0;
                            // The height comes from the type's FAMILY_HEIGHT_PARAM, or from the
                            // instance's when the type gives 0.
                            height_t = familyInst.GetTypeElement().get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).AsDouble();
                            if (height_t.IsEquals(0.0))
                                height_t = familyInst.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).AsDouble();

                            var lnn = familyInst.BaseCurve().ToLine();

                            var pnt1 = lnn.StartPoint();
                            var pnt2 = lnn.EndPoint();

                            var pnt3 = pnt1.TransformZ(ZType.Add, height_t);

                            var pnt4 = pnt2.TransformZ(ZType.Add, height_t);


                            // The corners go start-bottom, start-top, end-top, end-bottom, so
                            // neighbours share an edge. For example, a base line from (0,0,0) to
                            // (1,0,0) with height 2 gives (0,0,0), (0,0,2), (1,0,2), (1,0,0).
                            cloop = (new List<XYZ>() { pnt1, pnt3, pnt4, pnt2 }).ToCurveloop();

                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    cloop = cutCurveLoop;
                }
            }
            else if (elem is Autodesk.Revit.DB.Opening)
            {
                var opening = elem as Autodesk.Revit.DB.Opening;
                // Openings use their sketched boundary when one exists; a failed loop build leaves
                // the loop empty.
                if (opening.BoundaryCurves != null)
                {

                    var lst_crv = new List<Autodesk.Revit.DB.Curve>();
                    foreach (Autodesk.Revit.DB.Curve crv in opening.BoundaryCurves)
                    {
                        lst_crv.Add(crv);
                    }
                    try
                    {
                        cloop = lst_crv.ToCurveloop();
                    }
                    catch
                    {
                    }

                }
                else if (opening.BoundaryRect != null)
                {
                    // Two opposite corners are expanded into four by swapping Z values. For
                    // example, (0,0,0) and (2,0,3) give (0,0,0), (0,0,3), (2,0,3), (2,0,0).
                    var xyzs = opening.BoundaryRect.ToList();
                    var xyz01 = xyzs[0];
                    var xyz02 = xyzs[0].TransformZ(ZType.MoveTo, xyzs[1].Z);

                    var xyz03 = xyzs[1];
                    var xyz04 = xyzs[1].TransformZ(ZType.MoveTo, xyzs[0].Z);
                    cloop = (new List<XYZ>() { xyz01, xyz02, xyz03, xyz04 }).ToCurveloop();
                }
            }

            // The link transform is applied only to loops that pass IsValid. Anything else,
            // including an empty loop from an unmatched class, gives null.
            if (cloop.IsValid())
            {
                if (rlink != null)
                {
                    cloop = cloop.CreateTransformed(rlink.GetTotalTransform());
                    return cloop;
                }
                else
                {
                    return cloop;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks for the loop of the opening in a wall-hosted element. Inner loops of the candidate
        /// faces are extruded by ToFt(5.0), after projection onto the wall line when they have no
        /// plane. A loop is accepted when that solid crosses the element's normal line and the
        /// element's own solid does not. A second pass gathers outer-loop curves lying on the wall
        /// line within a Z band, closes them, and accepts the first whose extrusion crosses the
        /// normal line. Null means the host is not a wall or nothing matched.
        /// </summary>
        private static Autodesk.Revit.DB.CurveLoop Curveloop(Autodesk.Revit.DB.Element fi, Autodesk.Revit.DB.ShellLayerType IntExt, out Autodesk.Revit.DB.CurveLoop curveloopProject, out Autodesk.Revit.DB.Face faceOut)
        {
            // Both out parameters start as null, so callers see null when no projection or face
            // was picked.
            curveloopProject = null;
            faceOut = null;
            if (fi.Host() is Autodesk.Revit.DB.Wall)
            {
                var loc_pnt = fi.MidPoint(null);
                var curve = fi.BaseCurve();
                var sld = fi.GetSolid();
                var ang = curve.Angle();

                var start = loc_pnt.TransformXY(ang, (10000.0).ToFt());
                var end = loc_pnt.TransformXY(ang, (10000.0).ToFt());
                var line = Autodesk.Revit.DB.Line.CreateBound(start, end);
                Autodesk.Revit.DB.Solid slidSide = null;
                var lineNormal = CaltatraOpening.GetLineNormal(fi, null, (5000.0).ToFt());
                var faces = new List<Autodesk.Revit.DB.Face>();
                faceOut = faces[0];
                foreach (var faceNear in faces)
                {
                    foreach (CurveLoop crvloop in faceNear.CurveLoopsBy(CaltatraFace.CurveLoopType.Inner))
                    {
                        if (crvloop.HasPlane() == true)
                        {
                            try
                            {
                                slidSide = crvloop.ToSolid((5.0).ToFt());
                            }
                            catch { }

                        }
                        else
                        {
                            curveloopProject = crvloop.Project(line);
                            try
                            {
                                slidSide = curveloopProject.ToSolid((5.0).ToFt());
                            }
                            catch { }
                        }
                        if (slidSide != null)
                        {
                            if (slidSide.IsIntersecting(lineNormal) & sld.IsIntersecting(lineNormal) == false)
                            {
                                return crvloop;
                            }
                        }

                    }
                }
                // The reference line runs ToFt(50.0) past each end of the element's base curve.
                // The Z band spans from ToFt(100.0) below to ToFt(10.0) above the element's
                // bounding box.
                var line_b = Autodesk.Revit.DB.Line.CreateBound(curve.StartPoint().TransformXY(AnglePlus.Ang180, ang, (50.0).ToFt()), curve.EndPoint().TransformXY(ang, (50.0).ToFt()));
                var bbox = CaltatraBoundingBox.GetBoundingBoxXYZ(fi, null);
                foreach (var faceNear in faces)
                {
                    foreach (CurveLoop crvloop in faceNear.CurveLoopsBy(CaltatraFace.CurveLoopType.Outer))
                    {
                        var crvAppropriate = CurvesInSegments(crvloop.Curves().ToList(), line_b, bbox.Min.Z - (100.0).ToFt(), bbox.Max.Z + (10.0).ToFt());
                        if (crvAppropriate.Count > 1)
                        {
                            // Fewer than two matching curves cannot form a loop, so such face
                            // loops are skipped.
                            var crvloopclosed = crvAppropriate.ToCurveloop();

                            var crvClosed = crvloopclosed.Closed();
                            if (crvClosed != null)
                            {
                                if (crvClosed.HasPlane() == true)
                                {
                                    try
                                    {
                                        slidSide = crvClosed.ToSolid((5.0).ToFt());
                                    }
                                    catch { }
                                }
                                else
                                {
                                    try
                                    {
                                        slidSide = crvClosed.Project(line).ToSolid((5.0).ToFt());
                                    }
                                    catch { }
                                }
                                if (slidSide != null)
                                {
                                    if (slidSide.IsIntersecting(lineNormal))
                                    {
                                        return crvloopclosed;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            return null;

        }
        /// <summary>
        /// Keeps a curve only when every tessellated point projects onto the line (IsProjectOnTo)
        /// and lies strictly between Zmin and Zmax. For example, with Zmin 0 and Zmax 10, a curve
        /// touching Z = 10 is dropped, as is one with any point off the line.
        /// </summary>
        static List<Autodesk.Revit.DB.Curve> CurvesInSegments(List<Autodesk.Revit.DB.Curve> curves, Autodesk.Revit.DB.Line line, double Zmin, double Zmax)
        {
            List<Autodesk.Revit.DB.Curve> crvOut = new List<Autodesk.Revit.DB.Curve>();
            var collinear = true;
            foreach (var crv in curves)
            {
                // The flag is reset for each curve, so a rejected point drops only its own curve.
                collinear = true;
                foreach (var pnt in crv.Tessellate())
                {
                    if (pnt.IsProjectOnTo(line) == false)
                    {
                        collinear = false;
                    }
                    else
                    {
                        if ((pnt.Z > Zmin & pnt.Z < Zmax) == false)
                            collinear = false;
                    }

                }
                if (collinear)
                    crvOut.Add(crv);
            }
            return crvOut;
        }


        /// <summary>
        /// Resolves the exterior side-face references of a host to Face objects; references that
        /// resolve to anything other than a Face are skipped.
        /// </summary>
        private static List<Autodesk.Revit.DB.Face> GetSideFacesExterior(Autodesk.Revit.DB.HostObject host)
        {
            var reffs = Autodesk.Revit.DB.HostObjectUtils.GetSideFaces(host, ShellLayerType.Exterior);
            var faces = new List<Autodesk.Revit.DB.Face>();
            foreach (var faceRef in reffs)
            {
                var face = host.GetGeometryObjectFromReference(faceRef) as Autodesk.Revit.DB.Face;
                if (face != null)
                {
                    faces.Add(face);
                }

            }
            return faces;
        }
        /// <summary>
        /// Same resolution for the interior side faces.
        /// </summary>
        private static List<Autodesk.Revit.DB.Face> GetSideFacesInterior(Autodesk.Revit.DB.HostObject host)
        {
            var reffs = Autodesk.Revit.DB.HostObjectUtils.GetSideFaces(host, ShellLayerType.Interior);
            var faces = new List<Autodesk.Revit.DB.Face>();
            foreach (var faceRef in reffs)
            {
                var face = host.GetGeometryObjectFromReference(faceRef) as Autodesk.Revit.DB.Face;
                if (face != null)
                {
                    faces.Add(face);
                }

            }
            return faces;
        }
        /// <summary>
        /// Transform from the element's coordinates to host-document coordinates. For family
        /// instances, the link transform multiplies on the left, so the instance transform applies
        /// first and the link's second. Other elements get only the link transform, or
        /// McDocument.TransformDocument() when not linked.
        /// </summary>
        public static Autodesk.Revit.DB.Transform GetTransform(this McElement mcelem)
        {
            if (mcelem.Element is Autodesk.Revit.DB.FamilyInstance)
            {
                var tr = ((Autodesk.Revit.DB.FamilyInstance)mcelem.Element).GetTotalTransform();
                if (mcelem.LinkElement != null)
                {
                    tr = mcelem.LinkElement.GetTotalTransform().Multiply(tr);
                }
                return tr;
            }
            else if (mcelem.LinkElement != null)
            {
                return mcelem.LinkElement.GetTotalTransform();
            }
            else
            {
                return McDocument.TransformDocument();
            }


        }
        /// <summary>
        /// Looks the type up in the link's document when the element is linked, since an id means
        /// something only inside its own document. Null when the element has no type or the id
        /// doesn't name an ElementType.
        /// </summary>
        public static Autodesk.Revit.DB.ElementType GetElementType(this McElement mcelem)
        {
            var doc = mcelem.Element.Document;
            var lnk = mcelem.LinkElement;
            if (lnk != null)
            {
                doc = lnk.GetLinkDocument();
            }
            if (mcelem.Element.GetTypeId() != ElementId.InvalidElementId)
                return doc.GetElement(mcelem.Element.GetTypeId()) as ElementType;
            else
                return null;

        }
        public static Autodesk.Revit.DB.ElementType GetTypeElement(this McElement mcelem)
        {
            // Same lookup as GetElementType: the link document when linked, null without a type.
            var doc = mcelem.Element.Document;
            var lnk = mcelem.LinkElement;
            if (lnk != null)
            {
                doc = lnk.GetLinkDocument();
            }
            if (mcelem.Element.GetTypeId() != ElementId.InvalidElementId)
                return doc.GetElement(mcelem.Element.GetTypeId()) as ElementType;
            else
                return null;


        }
        // SimilarElementsInGroups
        public static IEnumerable<McElement> SimilarElementsInGroups(this McElement mcelem)
        {
            // Finds this element's counterparts in other instances of the same group. Candidates
            // are members of every other group with the same name that share the element's
            // category. A member matches when its distance from its group's origin equals this
            // element's distance from its own group's origin, and the first match per group is
            // taken. Elements outside groups give an empty list; results carry the wrapper's link.
            var el = mcelem.Element;
            if (el.GroupId == ElementId.InvalidElementId)
                return new List<McElement>();
            var doc = el.Document;
            var group = doc.GetElement(el.GroupId) as Autodesk.Revit.DB.Group;
            int groupid = group.Id.IntegerValue;
            // The group's origin is read from GroupBase's LocationPoint, so a group without a
            // point location throws here.
            var pnt = (group.GroupBase().Location as Autodesk.Revit.DB.LocationPoint).Point;
            string name = group.Name;
            var bic = el.BuiltCategory();
            var pnt2 = Autodesk.Revit.DB.XYZ.Zero;

            var lst_elem = new List<Autodesk.Revit.DB.Element>();

            var cgroups = new Autodesk.Revit.DB.FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Group)).Cast<Autodesk.Revit.DB.Group>().Where(g => g.Name == name);
            List<List<ElementId>> lst_ids = new List<List<ElementId>>();
            List<Autodesk.Revit.DB.Group> lst_groups = new List<Autodesk.Revit.DB.Group>();
            // The reference point is the location point, the location curve's midpoint or the
            // bounding-box centre, and candidates are measured the same way. For example, an
            // origin at (0,0,0) and an element at (3,4,0) give 5; in a copy placed at (10,0,0), a
            // member at (10,5,0) also lies at 5 and matches. Only distances are compared, so a
            // different member at the same distance can match.
            if (el is Autodesk.Revit.DB.SpatialElement)
            {
                pnt2 = (el.Location as Autodesk.Revit.DB.LocationPoint).Point;
            }
            else if (el.Location is Autodesk.Revit.DB.LocationPoint)
            {
                pnt2 = (el.Location as Autodesk.Revit.DB.LocationPoint).Point;
            }
            else if (el.Location is Autodesk.Revit.DB.LocationCurve)
            {
                pnt2 = (el.Location as Autodesk.Revit.DB.LocationCurve).Curve.MidPoint();
            }
            else
            {
                pnt2 = CaltatraBoundingBox.MidPoint(CaltatraBoundingBox.GetBoundingBoxXYZ(el, null));
            }
            var dist = pnt.DistanceTo(pnt2);

            foreach (var grp in cgroups)
            {
                if (grp.Id.IntegerValue != groupid & grp.IsValid())
                {
                    var lstCompareElement = new List<ElementId>();
                    var idselems = new List<ElementId>();

                    int indexG = -1;
                    // lst_groups and lst_ids keep each visited group's filtered member ids,
                    // indexed together by position.
                    if (lst_groups.Count > 0 & (indexG = (lst_groups.Select(x => x.Id.IntegerValue).ToList().IndexOf(grp.Id.IntegerValue))) != -1)
                    {
                        idselems = lst_ids[indexG];

                    }
                    else
                    {
                        // Members are filtered by the element's built-in category before any
                        // distance is measured.
                        idselems = grp.GetMemberIds().Where(x => x.ToElement(doc).BuiltCategory() == bic).ToList();
                        lst_groups.Add(grp);
                        lst_ids.Add(idselems);
                    }


                    lstCompareElement = idselems;
                    var pntToCompare = (grp.GroupBase().Location as Autodesk.Revit.DB.LocationPoint).Point;
                    if (el is Autodesk.Revit.DB.SpatialElement)
                    {
                        foreach (var id in lstCompareElement)
                        {
                            // IsEquals compares the two distances within that helper's tolerance.
                            if ((pntToCompare.DistanceTo(((id.ToElement(doc) as Autodesk.Revit.DB.SpatialElement).Location as Autodesk.Revit.DB.LocationPoint).Point)).IsEquals(dist))
                            {
                                lst_elem.Add(id.ToElement(doc));
                                break;
                            }
                        }
                    }
                    else if (el.Location is LocationPoint)
                    {
                        foreach (var id in lstCompareElement)
                        {
                            if ((pntToCompare.DistanceTo((id.ToElement(doc).Location as Autodesk.Revit.DB.LocationPoint).Point)).IsEquals(dist))
                            {
                                lst_elem.Add(id.ToElement(doc));
                                break;
                            }
                        }
                    }
                    else if (el.Location is Autodesk.Revit.DB.LocationCurve)
                    {
                        foreach (var id in lstCompareElement)
                        {
                            if ((pntToCompare.DistanceTo((id.ToElement(doc).Location as Autodesk.Revit.DB.LocationCurve).Curve.MidPoint())).IsEquals(dist))
                            {
                                lst_elem.Add(id.ToElement(doc));
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (var id in lstCompareElement)
                        {
                            if ((pntToCompare.DistanceTo(CaltatraBoundingBox.MidPoint(CaltatraBoundingBox.GetBoundingBoxXYZ(id.ToElement(doc), null)))).IsEquals(dist))
                            {
                                lst_elem.Add(id.ToElement(doc));
                                break;
                            }
                        }
                    }
                }
            }
            return lst_elem.ToMc(mcelem.LinkElement);
        }

        // Host
        public static McElement Host(this McElement mcelem)
        {
            // The host is wrapped with the same link, since it lives in the same document as the
            // element.
            return new McElement(mcelem.Element.Host(), mcelem.LinkElement);
        }
        // GetLevel
        public static McElement GetLevel(this McElement mcelem)
        {
            // The level is wrapped with the element's link, as it comes from the element's own
            // document.
            return mcelem.Element.GetLevel().ToMc(mcelem.LinkElement);
        }
        /// <summary>
        /// Tries the following in order. A level returns itself, a plan view its GenLevel, and an
        /// element owned by a plan view that view's level. Otherwise it uses LevelId, and when that
        /// is invalid, a chain of level parameters and class rules. These cover rooms, stairs parts
        /// through their host, assemblies by elevation, tags through their owner view and nested
        /// instances through their super component. Group and host-reference parameters come last.
        /// Any exception gives null.
        /// </summary>
        public static Autodesk.Revit.DB.Level GetLevel(this Autodesk.Revit.DB.Element el)
        {
            try
            {
                if (el is Autodesk.Revit.DB.Level)
                {
                    return el as Autodesk.Revit.DB.Level;
                }
                else if (el is Autodesk.Revit.DB.ViewPlan)
                {
                    return (el as ViewPlan).GenLevel;
                }
                else if ((el.OwnerViewId != null) && (el.OwnerViewId != ElementId.InvalidElementId) && (el.OwnerViewId.ToElement(el.Document) as Autodesk.Revit.DB.ViewPlan) != null)
                {
                    return (el.OwnerViewId.ToElement(el.Document) as ViewPlan).GenLevel;
                }
                ElementId idout = el.LevelId;

                // Each parameter below is tried in turn, and the first holding a valid id wins;
                // the cast gives null when that id names something other than a level.
                if (idout == ElementId.InvalidElementId)
                {
                    Parameter param = null;
                    param = el.get_Parameter(BuiltInParameter.FABRICATION_LEVEL_PARAM);
                    if (param != null)
                    {
                        idout = param.AsElementId();
                        if (idout != ElementId.InvalidElementId)
                        {
                            return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                        }
                    }
                    param = el.get_Parameter(BuiltInParameter.REFERENCE_LEVEL_PARAM);

                    if (param != null)
                    {
                        idout = param.AsElementId();
                        if (idout != ElementId.InvalidElementId)
                        {
                            return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                        }
                    }
                    param = el.get_Parameter(BuiltInParameter.STAIRS_BASE_LEVEL_PARAM);

                    if (param != null)
                    {
                        idout = param.AsElementId();
                        if (idout != ElementId.InvalidElementId)
                        {
                            return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                        }
                    }
                    param = el.get_Parameter(BuiltInParameter.ELEM_REFERENCE_LEVEL_PARAM);

                    if (param != null)
                    {
                        idout = param.AsElementId();
                        if (idout != ElementId.InvalidElementId)
                        {
                            return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                        }
                    }
                    param = el.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM);

                    if (param != null)
                    {
                        idout = param.AsElementId();
                        if (idout != ElementId.InvalidElementId)
                        {
                            return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                        }
                    }
                    param = el.get_Parameter(BuiltInParameter.ROOM_LEVEL_ID);

                    if (param != null)
                    {
                        idout = param.AsElementId();
                        if (idout != ElementId.InvalidElementId)
                        {
                            return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                        }
                    }
                    param = el.get_Parameter(BuiltInParameter.SCHEDULE_LEVEL_PARAM);

                    if (param != null)
                    {
                        idout = param.AsElementId();
                        if (idout != ElementId.InvalidElementId)
                        {
                            return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                        }
                    }
                    if (el is Autodesk.Revit.DB.SpatialElement)
                    {
                        return (el as Autodesk.Revit.DB.SpatialElement).Level;
                    }
                    else if (el is ViewPlan)
                    {
                        idout = (el as ViewPlan).GenLevel.Id;
                        if (idout != ElementId.InvalidElementId)
                        {
                            return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                        }
                    }
                    else if ((el is Autodesk.Revit.DB.Architecture.StairsLanding) | (el is Autodesk.Revit.DB.Architecture.StairsRun))
                    {
                        // Landings and runs take their host's level, as Host returns it.
                        return el.Host().GetLevel();
                    }
                    param = el.get_Parameter(BuiltInParameter.STAIRS_TOP_LEVEL_PARAM);
                    if (param != null)
                    {
                        idout = param.AsElementId();
                        if (idout != ElementId.InvalidElementId)
                        {
                            return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                        }
                    }
                    // Assemblies take the first level, in the order GetSortedLevels_Elevation
                    // gives, whose elevation lies between the Z of the first two tessellation
                    // points of the bounding box. Failing that, they take the level nearest the
                    // lower Z. For example, a box from Z 2 to 12 with levels at 0, 4 and 8 gives 4
                    // when the levels come sorted ascending.
                    if ((el.BuiltCategory() == BuiltInCategory.OST_Assemblies) | (el.BuiltCategory() == BuiltInCategory.OST_AssemblyViewLabel))
                    {
                        var lst_xyz = CaltatraBoundingBox.Tessellate(CaltatraBoundingBox.GetBoundingBoxXYZ(el, null));
                        var lvl = McLevel.GetSortedLevels_Elevation(el.Document).Where(x => x.Elevation >= lst_xyz[0].Z & x.Elevation <= lst_xyz[1].Z).FirstOrDefault();
                        if (lvl == null)
                        {
                            lvl = McLevel.GetSortedLevels_Elevation(el.Document).OrderBy(x => Math.Abs(x.Elevation - lst_xyz[0].Z)).FirstOrDefault();
                        }
                        return lvl;
                    }
                    try
                    {
                        // Tags are recognised by "Tags" in the category enum name, and their owner
                        // view is looked up in the active document. A tag owned by a non-plan view
                        // throws on the null cast result; the exception is swallowed and the
                        // lookup goes on.
                        if (el.BuiltCategory().ToString().Contains("Tags"))
                        {
                            var lvl = (el.OwnerViewId.ToElement() as ViewPlan).GenLevel;
                            if (lvl != null)
                            {
                                return lvl;
                            }
                        }
                    }
                    catch { }
                    if (el.IsSuperComponent())
                    {

                        // Nested instances take their SuperComponent's level, recursing through
                        // the same method.
                        return (el as Autodesk.Revit.DB.FamilyInstance).SuperComponent.GetLevel();
                    }
                    param = el.get_Parameter(BuiltInParameter.GROUP_LEVEL);
                    if (param != null)
                    {
                        idout = param.AsElementId();
                        if (idout != ElementId.InvalidElementId)
                        {
                            return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                        }
                    }
                    param = el.get_Parameter(BuiltInParameter.FAMILY_HOST_REFERENCE_PARAM);
                    if (param != null)
                    {
                        idout = param.AsElementId();
                        if (idout != ElementId.InvalidElementId)
                        {
                            return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                        }
                    }

                }
                // A valid id reaches this point only through LevelId, since every parameter that
                // held a valid id has already returned.
                if (idout != ElementId.InvalidElementId)
                {
                    return el.Document.GetElement(idout) as Autodesk.Revit.DB.Level;
                }
                else
                {
                    // Runs and landings still without an id fall back to their host's level here.
                    if (el is Autodesk.Revit.DB.Architecture.StairsRun)
                    {
                        if (el.Host() is Autodesk.Revit.DB.Architecture.Stairs)
                        {
                            return el.Host().GetLevel();
                        }

                    }
                    if (el is Autodesk.Revit.DB.Architecture.StairsLanding)
                    {
                        if (el.Host() is Autodesk.Revit.DB.Architecture.StairsLanding)
                        {
                            return el.Host().GetLevel();
                        }

                    }

                }
            }
            catch { }
            return null;
        }
        // GetLevelName
        public static string GetLevelName(this McElement mcelem)
        {
            return mcelem.Element.GetLevelName();
        }
        public static string GetLevelName(this Autodesk.Revit.DB.Element el)
        {
            // Returns the level's name, or "" when no level can be found.
            if (el is Autodesk.Revit.DB.Level)
            {
                return (el as Autodesk.Revit.DB.Level).Name;
            }
            var lvl = el.GetLevel();
            if (lvl != null)
            {
                return lvl.Name;
            }
            return "";
        }

        /// <summary>
        /// Family name rules: a symbol's family, an instance's symbol's family, a wall type's
        /// ALL_MODEL_FAMILY_NAME value, else the ELEM_FAMILY_PARAM value string, with "" as the
        /// default passed to GetAsValueString.
        /// </summary>
        public static string GetFamilyName(this McElement mcelem)
        {
            var elem = mcelem.Element;
            if (elem is Autodesk.Revit.DB.FamilySymbol)
            {
                return (elem as Autodesk.Revit.DB.FamilySymbol).Family.Name;
            }
            if (elem is Autodesk.Revit.DB.FamilyInstance)
            {
                return (elem as Autodesk.Revit.DB.FamilyInstance).Symbol.Family.Name;
            }
            if (elem is Autodesk.Revit.DB.WallType)
            {
                return CaltatraParameter.GetAsValueString((elem as Autodesk.Revit.DB.WallType).get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME), "");
            }
            return CaltatraParameter.GetAsValueString(elem.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM), "");

        }
        // Host
        public static Autodesk.Revit.DB.Element Host(this Autodesk.Revit.DB.Element elem_this)
        {
            // Returns the element this one belongs to, by class. That is the physical host for
            // inserts and openings, the host of reinforcement, and the wall of a foundation or
            // sweep. It is also the stairs of runs, landings and supports, the system of MEP
            // curves, the zone of a space, the family of a symbol and the tagged element of a tag.
            // Null means no relation was found.
            if (elem_this == null)
            {
                return null;
            }
            Autodesk.Revit.DB.Element elem_out = null;
            if (elem_this is Autodesk.Revit.DB.ReferencePoint)
            {
                var refpoint = elem_this as Autodesk.Revit.DB.ReferencePoint;
                // A reference point belongs to the dependent family instance named "McRf_Point",
                // if there is one.
                Autodesk.Revit.DB.Element el = refpoint.GetDependentElements(null).Select(x => x.ToElement(refpoint.Document)).Where(x => x is Autodesk.Revit.DB.FamilyInstance).Where(x => (x.Name == "McRf_Point")).FirstOrDefault();
                if (el is Autodesk.Revit.DB.FamilyInstance)
                {
                    return el as Autodesk.Revit.DB.FamilyInstance;
                }
                return null;
            }

            if (elem_this is Autodesk.Revit.DB.WallFoundation)
            {
                // The wall id is resolved in the active document, not in the foundation's own
                // document.
                elem_out = (elem_this as Autodesk.Revit.DB.WallFoundation).WallId.ToElement();
            }
            else if (elem_this is Autodesk.Revit.DB.Structure.Rebar)
            {
                var hostid = (elem_this as Autodesk.Revit.DB.Structure.Rebar).GetHostId();
                // Id -1 is InvalidElementId, meaning the rebar has no host.
                if (hostid.IntegerValue != -1)
                {
                    elem_out = elem_this.Document.GetElement(hostid);
                }

            }
            else if (elem_this.OfClass_Beam())
            {
                // Beams answer with the beam system that BeamBelongsTo reports and return at once.
                return BeamSystem.BeamBelongsTo((Autodesk.Revit.DB.FamilyInstance)elem_this);

            }
            else if (elem_this is Autodesk.Revit.DB.FamilyInstance)
            {
                var fi = (Autodesk.Revit.DB.FamilyInstance)elem_this;
                // Instances named "McRf_Point" sit on a reference point, and their host is that
                // point's host from GetHost.
                if (fi.Name == "McRf_Point")
                {
                    var el = (fi.GetFamilyPointPlacementReferences().First().PointReference.ElementId.ToElement() as Autodesk.Revit.DB.ReferencePoint);
                    if (el != null)
                    {
                        var elH = el.GetHost();
                        if (elH != null)
                            elem_out = elH.Element;
                    }
                }
                else
                {
                    // Other instances try their host, then their parent component, then their MEP
                    // host. If all are missing and the instance is not a tag, the view that owns
                    // it is returned.
                    elem_out = fi.Host;
                    if (elem_out == null)
                    {
                        elem_out = fi.SuperComponent;
                    }
                    if (elem_out == null)
                    {
                        elem_out = fi.GetMEPHost();
                    }

                    if (elem_out == null)
                    {
                        bool isTag = false;
                        try
                        {
                            isTag = elem_this.BuiltCategory().ToString().Contains("Tags");
                        }
                        catch
                        {

                        }
                        if (!isTag)
                        {
                            if (elem_this.OwnerViewId != ElementId.InvalidElementId)
                            {
                                return elem_this.OwnerViewId.ToElement(elem_this.Document);
                            }
                        }
                    }
                }
            }
            else if (elem_this is Autodesk.Revit.DB.Opening)
            {
                elem_out = (elem_this as Autodesk.Revit.DB.Opening).Host;
            }
            else if (elem_this.OfClass_WallCurtain())
            {
                // A curtain wall inside another wall finds it among walls within its outline grown
                // by ToFt(100.0) whose NestedElements include this wall; the first such wall wins.
                var collectInserts = new McFilteredElementCollector(true, true, BuiltInCategory.OST_Walls, elem_this.ToOutline().Offset((100.0).ToFt())).GetElements().Where(x => x.Element.NestedElements().Where(y => y.Id.IntegerValue == elem_this.Id.IntegerValue).Count() > 0).ToList();
                if (collectInserts.Count() > 0)
                {
                    elem_out = collectInserts.First().Element;

                }
            }
            else if (elem_this is Autodesk.Revit.DB.Analysis.EnergyAnalysisSurface)
            {
                return (elem_this as Autodesk.Revit.DB.Analysis.EnergyAnalysisSurface).GetAnalyticalSpace();

            }
            else if (elem_this is Autodesk.Revit.DB.Analysis.EnergyAnalysisOpening)
            {
                return (elem_this as Autodesk.Revit.DB.Analysis.EnergyAnalysisOpening).GetAnalyticalSurface();

            }
            else if (elem_this is Autodesk.Revit.DB.Analysis.EnergyAnalysisSpace)
            {
                var anSpace = (elem_this as Autodesk.Revit.DB.Analysis.EnergyAnalysisSpace);
                // The analytical space names its room or space through CADObjectUniqueId, which
                // GetElement accepts as a unique id string.
                return elem_this.Document.GetElement(anSpace.CADObjectUniqueId) as SpatialElement;
            }
            else if (elem_this is Autodesk.Revit.DB.WallSweep)
            {
                var sweep = elem_this as Autodesk.Revit.DB.WallSweep;
                // Returns the first wall among the sweep's hosts; First throws when there is none.
                return sweep.GetHostIds().Select(x => sweep.Document.GetElement(x)).Where(x => x is Autodesk.Revit.DB.Wall).First();
            }
            else if (elem_this is Autodesk.Revit.DB.Architecture.Railing)
            {
                elem_out = (elem_this as Autodesk.Revit.DB.Architecture.Railing).GetHost();
            }
            else if (elem_this is Autodesk.Revit.DB.Architecture.StairsLanding)
            {
                elem_out = (elem_this as Autodesk.Revit.DB.Architecture.StairsLanding).GetStairs();

            }
            else if (elem_this is Autodesk.Revit.DB.Architecture.StairsRun)
            {
                elem_out = (elem_this as Autodesk.Revit.DB.Architecture.StairsRun).GetStairs();


            }
            else if (elem_this.BuiltCategory() == BuiltInCategory.OST_StairsStringerCarriage)
            {
                // A stringer or carriage finds its stairs among those within the grown outline
                // whose supports include it.
                var collectInserts = new McFilteredElementCollector(true, true, BuiltInCategory.OST_Stairs, elem_this.ToOutline().Offset((100.0).ToFt())).GetElements().Where(x => (x.Element as Autodesk.Revit.DB.Architecture.Stairs).GetStairsSupports().Where(y => y.IntegerValue == elem_this.Id.IntegerValue).Count() > 0).ToList();
                if (collectInserts.Count() > 0)
                {
                    elem_out = collectInserts.First().Element;
                }
            }
            else if (elem_this is Autodesk.Revit.DB.Structure.RebarInSystem)
            {
                var hostid = (elem_this as Autodesk.Revit.DB.Structure.RebarInSystem).GetHostId();
                if (hostid.IntegerValue != -1)
                {
                    elem_out = elem_this.Document.GetElement(hostid);
                }
            }
            else if (elem_this is Autodesk.Revit.DB.Structure.AreaReinforcement)
            {
                var hostid = (elem_this as Autodesk.Revit.DB.Structure.AreaReinforcement).GetHostId();
                if (hostid.IntegerValue != -1)
                {
                    elem_out = elem_this.Document.GetElement(hostid);
                }
            }
            else if (elem_this is Autodesk.Revit.DB.Structure.PathReinforcement)
            {
                var sweep = elem_this as Autodesk.Revit.DB.Structure.PathReinforcement;
                elem_out = sweep.Document.GetElement(sweep.GetHostId());
            }
            else if (elem_this is Autodesk.Revit.DB.Structure.FabricArea)
            {
                var hostid = (elem_this as Autodesk.Revit.DB.Structure.FabricArea).HostId;
                if (hostid.IntegerValue != -1)
                {
                    elem_out = elem_this.Document.GetElement(hostid);
                }
            }
            else if (elem_this is Autodesk.Revit.DB.MEPCurve)
            {
                // MEP curves answer with the MEP system they belong to, which can be null.
                elem_out = (elem_this as Autodesk.Revit.DB.MEPCurve).MEPSystem;
            }
            else if (elem_this is Autodesk.Revit.DB.Mechanical.DuctInsulation)
            {
                elem_out = (elem_this as Autodesk.Revit.DB.Mechanical.DuctInsulation).HostElementId.ToElement(elem_this.Document);
            }
            else if (elem_this is Autodesk.Revit.DB.Plumbing.PipeInsulation)
            {
                elem_out = (elem_this as Autodesk.Revit.DB.Plumbing.PipeInsulation).HostElementId.ToElement(elem_this.Document);
            }
            else if (elem_this is Autodesk.Revit.DB.Mechanical.DuctLining)
            {
                elem_out = (elem_this as Autodesk.Revit.DB.Mechanical.DuctLining).HostElementId.ToElement(elem_this.Document);
            }
            else if (elem_this is Autodesk.Revit.DB.Mechanical.Space)
            {
                elem_out = (elem_this as Autodesk.Revit.DB.Mechanical.Space).Zone;
            }
            else if (elem_this is Autodesk.Revit.DB.Part)
            {
                elem_out = (elem_this as Autodesk.Revit.DB.Part).PartHost().Element;
            }
            else if (elem_this is Autodesk.Revit.DB.FamilySymbol)
            {
                elem_out = (elem_this as Autodesk.Revit.DB.FamilySymbol).Family;
            }
            else if (elem_this is Autodesk.Revit.DB.IndependentTag)
            {
                var tag = elem_this as Autodesk.Revit.DB.IndependentTag;
                // A tag answers with the tagged element of its own document.
                elem_out = elem_this.Document.GetElement(tag.TaggedLocalElementId);
            }

            return elem_out;
        }

        public static IEnumerable<McElement> ToMc(this Autodesk.Revit.DB.FilteredElementCollector col, Autodesk.Revit.DB.RevitLinkInstance rlink)
        {
            // Materialises the collector and wraps every element with the given link.
            return col.ToElements().ToList().ToMc(rlink);
        }
        // NestedElements
        public static List<Autodesk.Revit.DB.Element> NestedElements(this Autodesk.Revit.DB.Element elem_this)
        {
            // Returns the elements that belong to this one: members, inserts, reinforcement,
            // subcomponents, a type's instances, elements on a level or in a view, and more. Some
            // branches add to a shared list while others return at once, so which groups combine
            // depends on the class. A null element gives an empty list.
            if (elem_this == null)
            {
                return new List<Autodesk.Revit.DB.Element>();
            }
            // A filter element expands to every non-type element in its categories that also
            // passes its own rules, when it has any.
            if (elem_this is Autodesk.Revit.DB.ParameterFilterElement)
            {
                var elem = elem_this as Autodesk.Revit.DB.ParameterFilterElement;

                Autodesk.Revit.DB.FilteredElementCollector collector = new Autodesk.Revit.DB.FilteredElementCollector(elem.Document);
                ElementMulticategoryFilter filter = new Autodesk.Revit.DB.ElementMulticategoryFilter(elem.GetCategories());
                collector.WherePasses(filter);
                collector.WhereElementIsNotElementType();
                if (elem.GetElementFilter() != null)
                {
                    collector.WherePasses(elem.GetElementFilter());
                }
                return collector.ToMc(null).Select(x => x.Element).ToList();
            }
            List<Autodesk.Revit.DB.Element> lst_outelem = new List<Autodesk.Revit.DB.Element>();
            if (elem_this.OfClass_ViewKeySchedule())
            {
                // A key schedule returns its key elements.
                return (elem_this as ViewSchedule).ScheduleKeyElements();
            }
            else if (elem_this is Autodesk.Revit.DB.SpatialElement)
            {
                Autodesk.Revit.DB.SpatialElement room = elem_this as Autodesk.Revit.DB.SpatialElement;
                // Rooms and spaces start with their boundary elements in the host document,
                // dropping linked ones. They then add the inserts of those hosts that face the
                // room.
                lst_outelem.AddRange(room.GetBoundaryElements().Where(x => x.LinkElement == null).Select(x => x.Element).ToList());
                var sld = (elem_this as Autodesk.Revit.DB.SpatialElement).GetSolid();
                var lstInserts = new List<Autodesk.Revit.DB.Element>();
                foreach (var el in lst_outelem)
                {
                    if (el is Autodesk.Revit.DB.HostObject)
                    {
                        foreach (var insert in (el as Autodesk.Revit.DB.HostObject).FindInserts(true, true, true, true).ToList().ToElements(elem_this.Document))
                        {
                            var IsNoRoom = false;
                            if (insert is Autodesk.Revit.DB.FamilyInstance)
                            {
                                var win = insert as Autodesk.Revit.DB.FamilyInstance;
                                // An insert joins when its Room, ToRoom or FromRoom is this room,
                                // compared by ToIdLink. It can be added more than once before the
                                // Distinct at the end.
                                if (win.Room != null && (win.Room.ToIdLink() == room.ToIdLink()))
                                {
                                    lstInserts.Add(win);
                                }
                                if (win.ToRoom != null)
                                {
                                    if (win.ToRoom.ToIdLink() == room.ToIdLink())
                                    {
                                        lstInserts.Add(win);
                                    }
                                }
                                else
                                {
                                    IsNoRoom = true;
                                }
                                if (win.FromRoom != null)
                                {
                                    if (win.FromRoom.ToIdLink() == room.ToIdLink())
                                    {
                                        lstInserts.Add(win);
                                    }
                                }
                                else
                                {
                                    IsNoRoom = true;
                                }
                                // A door or window missing ToRoom or FromRoom also joins when its
                                // normal line of ToFt(1000.0) crosses the room's solid.
                                if ((IsNoRoom) && ((win.BuiltCategory() == BuiltInCategory.OST_Doors) || (win.BuiltCategory() == BuiltInCategory.OST_Windows)) && (sld.IsValid()) && (sld.IsIntersecting(CaltatraOpening.GetLineNormal(win, null, (1000.0).ToFt())))) lstInserts.Add(win);
                            }
                            else if (insert is Autodesk.Revit.DB.Opening)
                            {
                                var opng = insert as Autodesk.Revit.DB.Opening;
                                List<McElement> opngRooms = new List<McElement>();
                                // Openings join when the room is among their spatial elements.
                                if ((opngRooms = opng.GetSpatialElements(null).ToList()).Count > 0)
                                {
                                    if (opngRooms.Where(x => x.Element.ToIdLink() == room.ToIdLink()).Count() > 0) lstInserts.Add(opng);
                                }
                            }
                        }
                    }
                }
                lst_outelem.AddRange(lstInserts);
                lst_outelem = lst_outelem.Distinct().ToList();
                return lst_outelem;
            }
            else if (elem_this.OfClass_ViewSchedule())
            {
                var vs = elem_this as Autodesk.Revit.DB.ViewSchedule;
                // A schedule returns the non-type elements that a collector scoped to it finds.
                FilteredElementCollector collector = new FilteredElementCollector(vs.Document, vs.Id);
                return collector.WhereElementIsNotElementType().ToElements().ToList();
            }
            else if (elem_this is Autodesk.Revit.DB.HostObject || elem_this.OfClass_WallStacked())
            {
                // Host objects add their inserts; the four flags ask FindInserts for rectangular
                // openings, shadows, embedded walls and shared embedded inserts.
                if (elem_this is Autodesk.Revit.DB.HostObject)
                {
                    lst_outelem.AddRange((elem_this as Autodesk.Revit.DB.HostObject).FindInserts(true, true, true, true).ToList().ToElements(elem_this.Document));
                }
            }
            else if (elem_this is Autodesk.Revit.DB.RevitLinkInstance)
            {
                // A link returns the elements McDocument.GetElementsBy finds for it, unwrapped.
                return McDocument.GetElementsBy(elem_this as Autodesk.Revit.DB.RevitLinkInstance).Select(x => x.Element).ToList();
            }
            else if (elem_this.OfClass_WallCurtain())
            {
                // Curtain walls add their panels and mullions; curtain systems and extrusion roofs
                // do the same for each curtain grid.
                lst_outelem.AddRange(CaltatraWall.CurtainPanels(elem_this as Wall).ToList());
                lst_outelem.AddRange(CaltatraWall.CurtainMullions(elem_this as Wall).ToList());
            }
            else if (elem_this is Autodesk.Revit.DB.CurtainSystem)
            {
                foreach (var cGrid in (elem_this as Autodesk.Revit.DB.CurtainSystem).CurtainGrids)
                {
                    lst_outelem.AddRange(CaltatraWall.CurtainPanels(cGrid, elem_this.Document).ToList());
                    lst_outelem.AddRange(CaltatraWall.CurtainMullions(cGrid, elem_this.Document).ToList());
                }
            }
            else if (elem_this is Autodesk.Revit.DB.ExtrusionRoof)
            {
                foreach (var cGrid in (elem_this as Autodesk.Revit.DB.ExtrusionRoof).CurtainGrids)
                {
                    lst_outelem.AddRange(CaltatraWall.CurtainPanels(cGrid, elem_this.Document).ToList());
                    lst_outelem.AddRange(CaltatraWall.CurtainMullions(cGrid, elem_this.Document).ToList());
                }
            }
            else if (elem_this is Autodesk.Revit.DB.Architecture.Stairs)
            {
                // Stairs add their landings, runs, railings and supports.
                var lst = new List<Autodesk.Revit.DB.Element>();
                lst.AddRange((elem_this as Autodesk.Revit.DB.Architecture.Stairs).GetLandings());
                lst.AddRange((elem_this as Autodesk.Revit.DB.Architecture.Stairs).GetRuns());
                lst.AddRange((elem_this as Autodesk.Revit.DB.Architecture.Stairs).GetRailings());
                lst.AddRange((elem_this as Autodesk.Revit.DB.Architecture.Stairs).GetSupports());
                lst_outelem.AddRange(lst);
            }

            else if (elem_this is Autodesk.Revit.DB.WallSweep)
            {
                var sweep = elem_this as Autodesk.Revit.DB.WallSweep;
                lst_outelem.AddRange(sweep.GetHostIds().Select(x => sweep.Document.GetElement(x)).ToList());
            }
            else if (elem_this is Autodesk.Revit.DB.Mechanical.Zone)
            {
                var zone = elem_this as Autodesk.Revit.DB.Mechanical.Zone;
                foreach (Autodesk.Revit.DB.Mechanical.Space spc in zone.Spaces)
                {
                    lst_outelem.Add(spc);
                }
            }
            // Any valid rebar host, whichever branch it took above, also adds its rebar, area and
            // path reinforcement, and fabric areas.
            if (Autodesk.Revit.DB.Structure.RebarHostData.IsValidHost(elem_this))
            {
                List<Autodesk.Revit.DB.Element> lstRebarElems = new List<Autodesk.Revit.DB.Element>();
                Autodesk.Revit.DB.Structure.RebarHostData rbhost = Autodesk.Revit.DB.Structure.RebarHostData.GetRebarHostData(elem_this);
                if (rbhost != null)
                {
                    lstRebarElems.AddRange(rbhost.GetRebarsInHost());
                    lstRebarElems.AddRange(rbhost.GetAreaReinforcementsInHost());
                    lstRebarElems.AddRange(rbhost.GetPathReinforcementsInHost());
                    lstRebarElems.AddRange(rbhost.GetFabricAreasInHost());
                    lst_outelem.AddRange(lstRebarElems);
                }

            }
            // A second chain starts here. A fabric area adds its sheets, while beam systems, MEP
            // systems, ducts and pipes return at once with only their own members, leaving out
            // anything gathered earlier.
            if (elem_this is Autodesk.Revit.DB.Structure.FabricArea)
            {
                var fabricArea = elem_this as Autodesk.Revit.DB.Structure.FabricArea;
                var fabricSheets = fabricArea.GetFabricSheetElementIds().ToList();
                lst_outelem.AddRange(fabricSheets.ToElements(elem_this.Document));
            }


            else if (elem_this is Autodesk.Revit.DB.BeamSystem)
            {
                var beamSystem = elem_this as Autodesk.Revit.DB.BeamSystem;
                if (beamSystem != null)
                {
                    return beamSystem.GetBeamIds().ToList().ToElements(elem_this.Document).ToList();
                }

            }
            else if (elem_this is Autodesk.Revit.DB.MEPSystem)
            {
                return (elem_this as Autodesk.Revit.DB.MEPSystem).GetElements().ToList();
            }
            else if (elem_this is Autodesk.Revit.DB.Mechanical.Duct)
            {
                var lst = new List<Autodesk.Revit.DB.Element>();
                var duct = elem_this as Autodesk.Revit.DB.Mechanical.Duct;
                // A duct gives its insulation and lining, each only when present.
                var duct_insulation = duct.Insulation();
                var duct_lining = duct.Lining();
                if (duct_insulation != null)
                {
                    lst.Add(duct_insulation);
                }
                if (duct_lining != null)
                {
                    lst.Add(duct_lining);
                }

                return lst;
            }
            else if (elem_this is Autodesk.Revit.DB.Plumbing.Pipe)
            {
                var lst = new List<Autodesk.Revit.DB.Element>();
                // A pipe gives its insulation only when present.
                var pipe_insulation = (elem_this as Autodesk.Revit.DB.Plumbing.Pipe).Insulation();
                if (pipe_insulation != null)
                {
                    lst.Add(pipe_insulation);
                }

                return lst;
            }
            else if (elem_this is Autodesk.Revit.DB.Analysis.EnergyAnalysisSpace)
            {
                var spcan = elem_this as Autodesk.Revit.DB.Analysis.EnergyAnalysisSpace;
                lst_outelem.AddRange(spcan.GetAnalyticalSurfaces());
            }
            else if (elem_this is Autodesk.Revit.DB.Analysis.EnergyAnalysisSurface)
            {
                var surfan = elem_this as Autodesk.Revit.DB.Analysis.EnergyAnalysisSurface;

                lst_outelem.AddRange(surfan.GetAnalyticalOpenings());
            }
            // Family instances add their subcomponents, and families add their symbols.
            if (elem_this is FamilyInstance)
            {
                var famInst = (FamilyInstance)elem_this;
                lst_outelem.AddRange(famInst.GetSubComponents());
            }
            if (elem_this is Autodesk.Revit.DB.Family)
            {
                var famInst = (Autodesk.Revit.DB.Family)elem_this;
                lst_outelem.AddRange(famInst.GetFamilySymbols());
            }
            // Symbols and other types add the instances McDocument.GetElementsBy finds for them; a
            // null result adds nothing.
            if (elem_this is Autodesk.Revit.DB.FamilySymbol)
            {
                var elems = McDocument.GetElementsBy(elem_this as Autodesk.Revit.DB.FamilySymbol);
                if (elems != null)
                {
                    lst_outelem.AddRange(elems);
                }
            }
            else if (elem_this is Autodesk.Revit.DB.ElementType)
            {
                var elems = McDocument.GetElementsBy(elem_this as Autodesk.Revit.DB.ElementType);
                if (elems != null)
                {
                    lst_outelem.AddRange(elems);
                }
            }
            // Groups and assemblies add their members, resolved in the same document.
            if (elem_this is Autodesk.Revit.DB.Group)
            {
                lst_outelem.AddRange(((Autodesk.Revit.DB.Group)elem_this).GetMemberIds().Select(x => x.ToElement(elem_this.Document)));
            }

            if (elem_this is Autodesk.Revit.DB.AssemblyInstance)
            {
                lst_outelem.AddRange(((Autodesk.Revit.DB.AssemblyInstance)elem_this).GetMemberIds().Select(x => x.ToElement(elem_this.Document)));
            }
            // A level first collects the elements that ElementLevelFilter assigns to it. It then
            // runs one collector per level parameter, adding the elements whose parameter holds
            // this level's id, and removes repeats.
            if (elem_this is Autodesk.Revit.DB.Level)
            {
                var lstSumElement = new List<Autodesk.Revit.DB.Element>();
                var flt_1 = new ElementLevelFilter((elem_this as Autodesk.Revit.DB.Level).Id);
                var lstElements = new FilteredElementCollector(elem_this.Document).WhereElementIsNotElementType().WherePasses(flt_1).ToElements().ToList();
                if (lstElements.Count > 0)
                {
                    lstSumElement.AddRange(lstElements);
                }
                var lstProps = new List<Autodesk.Revit.DB.BuiltInParameter>() { BuiltInParameter.FABRICATION_LEVEL_PARAM,
                    BuiltInParameter.STAIRS_BASE_LEVEL_PARAM, BuiltInParameter.ELEM_REFERENCE_LEVEL_PARAM, BuiltInParameter.FAMILY_LEVEL_PARAM,
                    BuiltInParameter.ROOM_LEVEL_ID, BuiltInParameter.SCHEDULE_LEVEL_PARAM, BuiltInParameter.STAIRS_TOP_LEVEL_PARAM, BuiltInParameter.GROUP_LEVEL, BuiltInParameter.FAMILY_HOST_REFERENCE_PARAM };
                foreach (BuiltInParameter biLevelParam in lstProps)
                {
                    ParameterValueProvider pvp = new ParameterValueProvider(new ElementId(biLevelParam));
                    FilterNumericEquals evaluator = new FilterNumericEquals();
                    // FilterNumericEquals with a FilterElementIdRule matches elements whose
                    // parameter holds exactly the level's id.
                    var eleParamFilter = new Autodesk.Revit.DB.ElementParameterFilter(new FilterElementIdRule(pvp, evaluator, elem_this.Id));
                    lstElements = new FilteredElementCollector(elem_this.Document).WhereElementIsNotElementType().WherePasses(eleParamFilter).ToElements().ToList();
                    if (lstElements.Count > 0)
                    {
                        lstSumElement.AddRange(lstElements);
                    }

                }
                return lstSumElement.Distinct().ToList();
            }
            else if (elem_this is Autodesk.Revit.DB.Revision)
            {
                // A revision returns the clouds that Clouds reports for it.
                return (elem_this as Autodesk.Revit.DB.Revision).Clouds().ToList().Cast<Autodesk.Revit.DB.Element>().ToList() ;
            }
            else if (elem_this is Autodesk.Revit.DB.View)
            {
                if (elem_this is Autodesk.Revit.DB.ViewPlan)
                {
                    // Plan views return the elements they own. Other views return everything a
                    // collector scoped to the view finds.
                    return new Autodesk.Revit.DB.FilteredElementCollector(elem_this.Document).OwnedByView(elem_this.Id).ToElements().ToList();
                }
                else
                {
                    return new Autodesk.Revit.DB.FilteredElementCollector(elem_this.Document, elem_this.Id).ToElements().ToList();

                }
            }
            else if (elem_this is Autodesk.Revit.DB.ViewSheet)
            {
                var vs = (elem_this as ViewSheet);

                var lstall = vs.GetAllPlacedViews().ToList().ToElements(elem_this.Document).ToList();
                lstall.AddRange(vs.GetAllViewports().ToList().ToElements(elem_this.Document));
                lstall.AddRange(vs.GetAllViewports().ToList().ToElements(elem_this.Document));
                var lst = new Autodesk.Revit.DB.FilteredElementCollector(elem_this.Document).OwnedByView(elem_this.Id).ToElements().ToList();
                lstall.AddRange(lst);
                return lstall.Distinct().ToList();
            }
            else if (elem_this is Autodesk.Revit.DB.Dimension)
            {
                var lst = new List<McElement>();
                // A dimension returns the elements behind its references, each through ToMc on the
                // Reference.
                foreach (Reference f in (elem_this as Autodesk.Revit.DB.Dimension).References)
                {
                    lst.Add(f.ToMc());
                }
                lst_outelem.AddRange(lst.Select(x => x.Element).ToList());
            }


            return lst_outelem;


        }
        // NestedElements
        public static IEnumerable<McElement> NestedElements(this McElement mcelem)
        {
            // Each nested element is wrapped with this wrapper's link, since they come from the
            // same document.
            return mcelem.Element.NestedElements().Select(x => new McElement(x, mcelem.LinkElement));
        }
        // GetFamilyName
        public static string GetFamilyName(this Autodesk.Revit.DB.Element inst)
        {

            // Same family-name rules as the McElement overload, for a bare element.
            if (inst is Autodesk.Revit.DB.FamilySymbol)
            {
                return (inst as Autodesk.Revit.DB.FamilySymbol).Family.Name;
            }
            if (inst is Autodesk.Revit.DB.FamilyInstance)
            {
                return (inst as Autodesk.Revit.DB.FamilyInstance).Symbol.Family.Name;
            }
            if (inst is Autodesk.Revit.DB.WallType)
            {
                return CaltatraParameter.GetAsValueString((inst as Autodesk.Revit.DB.WallType).get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME), "");
            }
            return CaltatraParameter.GetAsValueString(inst.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM), "");

        }
        public static string Mark(this Autodesk.Revit.DB.Element el)
        {
            // Reads the instance Mark, with "" as the default passed to GetAsValueString.
            return CaltatraParameter.GetAsValueString(el.get_Parameter(BuiltInParameter.ALL_MODEL_MARK), "");
        }
        public static string Comments(this Autodesk.Revit.DB.Element el)
        {
            // Reads the instance Comments, with "" as the default passed to GetAsValueString.
            return CaltatraParameter.GetAsValueString(el.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS), "");
        }
        public static string MarkType(this Autodesk.Revit.DB.Element el)
        {
            // An instance reads the parameter from its type and a type reads its own; anything
            // else gives "". CommentsType, DescriptionType and ModelType follow the same pattern.
            if (el.GetTypeId() != ElementId.InvalidElementId)
            {
                return CaltatraParameter.GetAsValueString(el.GetTypeElement().get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK), "");
            }
            else if (el is Autodesk.Revit.DB.ElementType)
            {
                return CaltatraParameter.GetAsValueString(el.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK), "");
            }
            else
                return "";
        }
        public static string CommentsType(this Autodesk.Revit.DB.Element el)
        {
            if (el.GetTypeId() != ElementId.InvalidElementId)
            {
                return CaltatraParameter.GetAsValueString(el.GetTypeElement().get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS), "");
            }
            else if (el is Autodesk.Revit.DB.ElementType)
            {
                return CaltatraParameter.GetAsValueString(el.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS), "");
            }
            else
                return "";
        }
        public static string DescriptionType(this Autodesk.Revit.DB.Element el)
        {
            if (el.GetTypeId() != ElementId.InvalidElementId)
            {
                return CaltatraParameter.GetAsValueString(el.GetTypeElement().get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION), "");
            }
            else if (el is Autodesk.Revit.DB.ElementType)
            {
                return CaltatraParameter.GetAsValueString(el.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION), "");
            }
            else
                return "";
        }
        public static string ModelType(this Autodesk.Revit.DB.Element el)
        {
            if (el.GetTypeId() != ElementId.InvalidElementId)
            {
                return CaltatraParameter.GetAsValueString(el.GetTypeElement().get_Parameter(BuiltInParameter.ALL_MODEL_MODEL), "");
            }
            else if (el is Autodesk.Revit.DB.ElementType)
            {
                return CaltatraParameter.GetAsValueString(el.get_Parameter(BuiltInParameter.ALL_MODEL_MODEL), "");
            }
            else
                return "";
        }
        // GetLocationRotation
        public static double GetLocationRotation(this Autodesk.Revit.DB.Element e)
        {
            // Only point-based elements have a rotation; all others report 0.
            double rot = 0;
            Autodesk.Revit.DB.Location loc = e.Location;
            if (loc is Autodesk.Revit.DB.LocationPoint)
            {
                rot = (loc as Autodesk.Revit.DB.LocationPoint).Rotation;
            }

            return rot;
        }
        // GetLocationPoint
        public static Autodesk.Revit.DB.XYZ GetLocationPoint(this Autodesk.Revit.DB.Element element)
        {
            // Fallback order: the location point, an instance's transform origin, a viewport's box
            // centre, then the centre of the bounding box.
            Autodesk.Revit.DB.LocationPoint loc = element.Location as Autodesk.Revit.DB.LocationPoint;
            if (loc != null)
            {
                return loc.Point;
            }
            else if (element is Autodesk.Revit.DB.FamilyInstance)
            {
                return (element as Autodesk.Revit.DB.FamilyInstance).GetTotalTransform().Origin;
            }
            else if (element is Autodesk.Revit.DB.Viewport)
            {
                return (element as Autodesk.Revit.DB.Viewport).GetBoxCenter();
            }
            else
            {
                return CaltatraBoundingBox.MidPoint(element.get_BoundingBox(null));
            }

        }
        public static Autodesk.Revit.DB.XYZ GetLocationPoint(this McElement mcelem)
        {
            // Moves the point into host coordinates when the element is linked.
            var linkElem = mcelem.LinkElement;
            if (linkElem == null)
            {
                return mcelem.Element.GetLocationPoint();
            }
            return mcelem.Element.GetLocationPoint().Transform(linkElem.GetTotalTransform());
        }
        public static Autodesk.Revit.DB.XYZ MidPoint(this McElement mcelem)
        {
            var el = mcelem.Element;
            return el.MidPoint(mcelem.LinkElement);
        }
        // MidPoint
        public static Autodesk.Revit.DB.XYZ MidPoint(this Autodesk.Revit.DB.Element e, Autodesk.Revit.DB.RevitLinkInstance rlink)
        {
            // For openings, the midpoint of the base line is raised by half the height. Other
            // elements start from the centre of the first two tessellation points of their
            // bounding box. Beams and walls then take their plan position from their base curve's
            // midpoint while keeping the box's Z.
            Autodesk.Revit.DB.XYZ pntOut = new Autodesk.Revit.DB.XYZ();
            List<XYZ> baseCurvePoints;
            if (e.OfClass_WindowDoor() | e.IsCuttingHost())
            {
                var baseCurve = BaseCurveOpening(e, rlink);
                if (baseCurve != null)
                {
                    var height = e.Height();
                    pntOut = baseCurve.MidPoint();
                    pntOut = pntOut.TransformZ(ZType.Add, height / 2.0);
                    return pntOut;
                }
            }
            baseCurvePoints = new List<XYZ>();
            baseCurvePoints = CaltatraBoundingBox.Tessellate(CaltatraBoundingBox.GetBoundingBoxXYZ(e, rlink));
            // For example, corners (0,0,0) and (4,2,3) give (2,1,1.5).
            pntOut = (baseCurvePoints[0] + baseCurvePoints[1]) / 2;
            if (e.OfClass_Beam())
            {
                var baseCurve = e.BaseCurve(rlink);
                if (baseCurve != null)
                {

                    double Zo = pntOut.Z;
                    // Evaluate with normalized set to true takes the curve's point at half its
                    // parameter range.
                    pntOut = baseCurve.Evaluate(0.5, true);
                    pntOut = pntOut.TransformZ(ZType.MoveTo, Zo);
                }
            }
            if (e is Autodesk.Revit.DB.Wall)
            {
                var baseCurve = e.BaseCurve(rlink);
                if (baseCurve != null)
                {

                    double Zo = pntOut.Z;
                    pntOut = baseCurve.Evaluate(0.5, true);
                    pntOut = pntOut.TransformZ(ZType.MoveTo, Zo);
                }
            }
            return pntOut;
        }
        // SetLocationRotation
        public static bool SetLocationRotation(this Autodesk.Revit.DB.FamilyInstance element, double angle)
        {
            // The angle means two things. Curve-based instances are rotated by it about a vertical
            // axis at the curve's start, while point-based instances are set to it as their new
            // rotation. Returns what Rotate reports, or false when the location is neither kind.
            bool b = false;
            if (element.Location is Autodesk.Revit.DB.LocationCurve)
            {
                Autodesk.Revit.DB.LocationCurve loccrv = element.Location as Autodesk.Revit.DB.LocationCurve;
                if (loccrv != null)
                {
                    Autodesk.Revit.DB.XYZ p0 = loccrv.Curve.GetEndPoint(0);
                    // A vertical axis needs two points; the offset of 10 in Z only sets its
                    // direction.
                    Autodesk.Revit.DB.XYZ p1 = new Autodesk.Revit.DB.XYZ(p0.X, p0.Y, p0.Z + 10);
                    Autodesk.Revit.DB.Line axis = Autodesk.Revit.DB.Line.CreateBound(p0, p1);
                    b = loccrv.Rotate(axis, angle);
                }
            }
            else
            {
                Autodesk.Revit.DB.LocationPoint locPoint = element.Location as Autodesk.Revit.DB.LocationPoint;
                if (locPoint != null)
                {
                    // Rotating by −(current − target) lands on the target. For example, a current
                    // rotation of 0.5 and a target of 1.2 give angle1 = −0.7, a turn of 0.7 and a
                    // final 1.2.
                    double angle1 = locPoint.Rotation - angle;
                    Autodesk.Revit.DB.XYZ p0 = locPoint.Point;
                    Autodesk.Revit.DB.XYZ p1 = new Autodesk.Revit.DB.XYZ(p0.X, p0.Y, p0.Z + 10);
                    Autodesk.Revit.DB.Line axis = Autodesk.Revit.DB.Line.CreateBound(p0, p1);
                    b = locPoint.Rotate(axis, -angle1);
                }
            }
            return b;
        }
        // SetLocationRotation
        public static void SetLocationRotation(this Autodesk.Revit.DB.FamilyInstance element, Autodesk.Revit.DB.Line axis, double angle)
        {
            // Rotates by angle about the given axis, relative to the current rotation; instances
            // without a point location are left unchanged.
            Autodesk.Revit.DB.LocationPoint locPoint = element.Location as Autodesk.Revit.DB.LocationPoint;
            if (locPoint != null)
            {
                locPoint.Rotate(axis, angle);
            }
        }
        // SetLocationPoint
        public static bool SetLocationPoint(this Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.XYZ newPt)
        {
            // Replaces the location point and returns false when the element is not point-based.
            // Needs an open transaction, like any model change.
            Autodesk.Revit.DB.LocationPoint locPoint = element.Location as Autodesk.Revit.DB.LocationPoint;
            if (locPoint != null)
            {
                locPoint.Point = newPt;
                return true;
            }
            return false;
        }
        // SetLocationCurve
        public static void SetLocationCurve(this Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Curve curve)
        {
            // Replaces the location curve; elements without a curve location are left unchanged.
            // Needs an open transaction.
            Autodesk.Revit.DB.LocationCurve locCurve = element.Location as Autodesk.Revit.DB.LocationCurve;
            if (locCurve != null)
            {
                locCurve.Curve = curve;
            }
        }
        // TransformZ
        public static void TransformZ(this Autodesk.Revit.DB.Element elem, double distance, bool IsUseTransaction)
        {
            // Moves the element by distance along Z. With IsUseTransaction, the move runs in its
            // own "Move element" transaction. Pass false when a transaction is already open,
            // because Revit cannot start a Transaction inside another.
            var trans = new Autodesk.Revit.DB.XYZ(0, 0, distance);
            if (IsUseTransaction)
            {
                using (Autodesk.Revit.DB.Transaction tr = new Transaction(elem.Document, "Move element"))
                {
                    tr.Start();
                    ElementTransformUtils.MoveElement(elem.Document, elem.Id, trans);
                    tr.Commit();
                }
            }
            else
            {
                ElementTransformUtils.MoveElement(elem.Document, elem.Id, trans);
            }
        }
        public static void TransformX(this Autodesk.Revit.DB.Element elem, double distance, bool IsUseTransaction)
        {
            // Moves along X under the same transaction rule as TransformZ.
            var trans = new Autodesk.Revit.DB.XYZ(distance, 0, 0);
            if (IsUseTransaction)
            {
                using (Autodesk.Revit.DB.Transaction tr = new Transaction(elem.Document, "Move element"))
                {
                    tr.Start();
                    ElementTransformUtils.MoveElement(elem.Document, elem.Id, trans);
                    tr.Commit();
                }
            }
            else
            {
                ElementTransformUtils.MoveElement(elem.Document, elem.Id, trans);
            }
        }
        public static void TransformY(this Autodesk.Revit.DB.Element elem, double distance, bool IsUseTransaction)
        {
            // Moves along Y under the same transaction rule as TransformZ.
            var trans = new Autodesk.Revit.DB.XYZ(0, distance, 0);
            if (IsUseTransaction)
            {
                using (Autodesk.Revit.DB.Transaction tr = new Transaction(elem.Document, "Move element"))
                {
                    tr.Start();
                    ElementTransformUtils.MoveElement(elem.Document, elem.Id, trans);
                    tr.Commit();
                }
            }
            else
            {
                ElementTransformUtils.MoveElement(elem.Document, elem.Id, trans);
            }
        }
        public static void TransformVector(this Autodesk.Revit.DB.Element elem, Autodesk.Revit.DB.XYZ translation, bool IsUseTransaction)
        {
            // Moves by an arbitrary vector under the same transaction rule as TransformZ.
            if (IsUseTransaction)
            {
                using (Autodesk.Revit.DB.Transaction tr = new Transaction(elem.Document, "Move element"))
                {
                    tr.Start();
                    ElementTransformUtils.MoveElement(elem.Document, elem.Id, translation);
                    tr.Commit();
                }
            }
            else
            {
                ElementTransformUtils.MoveElement(elem.Document, elem.Id, translation);
            }
        }
        // IsVisibleInView
        public static bool IsVisibleInView(this Autodesk.Revit.DB.Element el)
        {
            // Exports the active view with geometry turned off and asks the context whether the
            // element was reached. The whole view is exported on every call, and it is always the
            // active document's active view, even for an element from another document.
            var modelExportContext = new ElementsVisibleInViewExportContext(McDocument.ActiveDocument);

            Autodesk.Revit.DB.CustomExporter exporter = new Autodesk.Revit.DB.CustomExporter(McDocument.ActiveDocument, modelExportContext);
            exporter.IncludeGeometricObjects = false;
            exporter.ShouldStopOnError = false;
            exporter.Export(McDocument.ActiveDocument.ActiveView);
            return modelExportContext.ElementVisible(el.Document, el.Id);
        }
        // GetCurves
        public static IList<Autodesk.Revit.DB.Curve> GetCurves(this Autodesk.Revit.DB.Element el, Autodesk.Revit.DB.View view, Autodesk.Revit.DB.DisplayStyle style)
        {
            // Exports the element alone through ExportView into McExportElement records and joins
            // their curves into one list.
            IList<McExportElement> lst_out = new List<McExportElement>();
            ExportView(new List<McElement>() { el.ToMc() }, view, style, true, false, false, out lst_out);
            return lst_out.SelectMany(x => x.Curves).ToList();
        }
        public static List<McExportElement> GetExportElements(this Autodesk.Revit.DB.View view, List<McElement> elems, Autodesk.Revit.DB.DisplayStyle style)
        {
            // Exports several elements in one pass and returns the McExportElement records the
            // context filled.
            IList<McExportElement> lst_out = new List<McExportElement>();
            ExportView(elems, view, style, true, false, false, out lst_out);
            return lst_out.ToList();
        }
        static Autodesk.Revit.DB.Plane getAppropriatePlane(Autodesk.Revit.DB.View view)
        {
            // A plane through the view origin whose normal is the view direction.
            return Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(view.ViewDirection, view.Origin);
        }
        static void drawLines(Autodesk.Revit.DB.View view, IList<Autodesk.Revit.DB.XYZ> points, double tolerance)
        {
            // Points are used in pairs, (0,1), (2,3) and so on. Each pair is projected onto the
            // view plane and drawn as a detail line, and pairs closer than tolerance after
            // projection are skipped. Creating detail curves needs an open transaction.
            Autodesk.Revit.DB.Plane plane = getAppropriatePlane(view);

            if (plane != null)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    UV uVStart, uVEnd;
                    double dist = double.MaxValue;

                    plane.Project(points[i], out uVStart, out dist);
                    plane.Project(points[i + 1], out uVEnd, out dist);


                    // Rebuilding the point from the plane's U and V gives its projection onto the
                    // plane, dropping the depth along the view direction.
                    var start = uVStart.U * plane.XVec + uVStart.V * plane.YVec + plane.Origin;
                    var end = uVEnd.U * plane.XVec + uVEnd.V * plane.YVec + plane.Origin;

                    if (start.DistanceTo(end) < tolerance)
                    {
                        i++;
                        continue;
                    }
                    Autodesk.Revit.DB.Line curve = Autodesk.Revit.DB.Line.CreateBound(start, end);

                    view.Document.Create.NewDetailCurve(view, curve);
                    i++;
                }

            }
        }
        static void ExportView(List<McElement> lst_mc, Autodesk.Revit.DB.View exportableView, Autodesk.Revit.DB.DisplayStyle displayStyle, bool includeGeometricObjects, bool export2DIncludingAnnotationObjects, bool export2DGeometricObjectsIncludingPatternLines, out IList<McExportElement> items)
        {
            // The context receives the element list and hands back items through its out
            // parameter, which fills as Export runs. With ShouldStopOnError set, the first error
            // ends the export.
            TessellatedGeomAndText2DExportContext context = new TessellatedGeomAndText2DExportContext(exportableView.Document, lst_mc, out items);

            Autodesk.Revit.DB.CustomExporter exporter = new Autodesk.Revit.DB.CustomExporter(exportableView.Document, context);
            exporter.IncludeGeometricObjects = includeGeometricObjects;
            exporter.Export2DIncludingAnnotationObjects = export2DIncludingAnnotationObjects;
            exporter.Export2DGeometricObjectsIncludingPatternLines = export2DGeometricObjectsIncludingPatternLines;
            exporter.ShouldStopOnError = true;
            exporter.Export(exportableView);
            // The exporter is disposed once Export has filled items.
            exporter.Dispose();
        }
    }

}
