/*
 * Builds one clash record from a single row of a clash report, parsed as HTML. Each constructor
 * finds the row's two element cells by their id suffixes and resolves, from the cell's href and
 * text, which model file holds each element and which side is the host. It then wraps each element
 * in a NavisElement around an RvtElement, or in a ModelNotFoundElement placeholder when the model
 * lookup fails. Name, group, date, status and location are read last from other cells of the same
 * row. Paths and lookups come from the shared Globals state, so the current discipline and model
 * path must be set before a row is parsed. A private helper estimates an element's height from its
 * Revit location or geometry.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using NLog;
using Quavevia.NawisWorks.Exceptions;
using Quavevia.NawisWorks.Utils;
using Quavevia.NawisWorks.BPI;
using Quavevia.NawisWorks.UI;
using Quavevia.NawisWorks.Commands;
namespace Quavevia.NawisWorks.DB
{
    /// <summary>
    /// One parsed clash: the two clashing elements plus the row's metadata, all fixed once the
    /// constructor returns except the elements' categories, which CorrectIDElements may refine.
    /// </summary>
    public class ClashResult
    {
        #region Properties

        /// <summary>
        /// Icon path chosen by exact category match in Globals.ImgDict, otherwise
        /// Globals.DefaultImgPath; it stays null when the constructor returns before that step.
        /// </summary>
        public string Image { get; }
        public NavisElement Element1 { get; private set; }
        public NavisElement Element2 { get; private set; }
        public string Comments { get; }
        public string Name { get; }
        public string Group { get; }
        public DateTime Date { get; }
        public XYZ XYZ { get; }
        public ClashResultStatus Status { get; }
        /// <summary>
        /// Starts true and turns false at the constructor's final element check, or at the early
        /// returns for a missing id or missing cell, which leave the elements null.
        /// </summary>
        public bool IsValid { get; } = true;
        #endregion Properties
        #region Public Constructors
        /// <summary>
        /// Column suffixes for name, date, status and location come from props, so the same row
        /// layout can be read with different column positions; props.Group is the raw group text,
        /// not a suffix.
        /// </summary>
        public ClashResult(HtmlNode node, ClashType type, NawisPropertyIndex props)
        {
            var nameFm = props.Name;
            var idxGroup = props.Group;
            var dateFm = props.Date;
            var statusFm = props.Status;
            var xyzFm = props.XYZ;
            // The query is lazy and runs again on each ToArray below. Each id is cut by Remove(6,
            // 7), which keeps the first six characters and everything after the thirteenth, so an
            // id shorter than 13 characters throws.
            var Elements = from t in node.Descendants()
                           where t.Name == "td"
                              && t.Attributes.FirstOrDefault(a => a.Name == "id" && Regex.IsMatch(a.Value, @"_Values$")) != null
                           select t.Attributes.FirstOrDefault(a => a.Name == "id").Value.Remove(6, 7);
            // The row must hold at least two cells whose id ends in "_Values"; with fewer, the
            // indexing throws.
            var e1Id = Elements.ToArray()[0];
            var e2Id = Elements.ToArray()[1];
            // An empty first id ends construction with both elements null, and the record invalid.
            if (e1Id == "") { IsValid = false; return; }
            var ele1 = node.Descendants()
                .FirstOrDefault(x => x.Name == "td"
                    && x.Attributes.FirstOrDefault(a => a.Name == "id"
                        && a.Value.Contains(e1Id + ":00")) != null);
            // The first element's cell is the one whose id contains the element id followed by
            // ":00"; the second element uses ":01" further down.
            if (ele1 == null) { IsValid = false; return; }
            var DocDisciplines = Globals.DocDisciplines[Globals.CurrentDocDiscipline];
            var LinkedModelsPaths = DocDisciplines.LinkedModelsPath.Split(',');
            // Default link path built from the link directory found in the href, or from the whole
            // LinkedModelsPath setting when none matches; the "//:" branch
            // below replaces it with the model named in the cell text.
            var LinkedRvtModelPath = LinkedModelsPaths.Select(d => $@"{Globals.CurrentModelPath}\{d}\{DocDisciplines.LinkedModelName}").FirstOrDefault(p => ele1.GetAttributeValue("href", "").ToUpper().Contains(p.ToUpper())) ?? $@"{Globals.CurrentModelPath}\{DocDisciplines.LinkedModelsPath}\{DocDisciplines.LinkedModelName}";
            var el1Path = ele1.GetAttributeValue("href", "");
            var isLinked = false;
            var IsP1_Hosting = true;
            // Tries each comma-separated link directory in order, and the first whose full path
            // appears in the href, compared case-insensitively, wins. With directories "A,B" and
            // an href containing the path under B, the B path is chosen. With no match it falls
            // back to the current model path. The chosen path is passed through
            // ConvertPathCommonToWindows before use.
            var FileNameElement1 = (from directory in LinkedModelsPaths let LinkedRvtModelPath1 = $@"{Globals.CurrentModelPath}\{directory}\{DocDisciplines.LinkedModelName}" where el1Path.ToUpper().Contains(LinkedRvtModelPath1.ToUpper()) select LinkedRvtModelPath1 into tempPath select Globals.ConvertPathCommonToWindows(tempPath)).FirstOrDefault() ?? Globals.ConvertPathCommonToWindows(Globals.CurrentModelPath);
            // The unique id is the href with the resolved file path and a trailing backslash
            // removed; if that prefix is absent, the whole href is kept.
            var e1UniqueId = el1Path.Replace($"{FileNameElement1}\\", "");
            // FirstOrDefault on the characters yields '\0' when there is no '%', so the test below
            // means "the href contains a percent sign", and only then is the id passed through
            // Uri.EscapeDataString.
            var encodeChar = e1UniqueId.FirstOrDefault(x => x == '%');
            if (encodeChar != '\0')
                e1UniqueId = Uri.EscapeDataString(e1UniqueId);
            string element1Name = null;

            #region Seleccion objetos hosting
            // Cell text containing "//:" is split on ':'. Part 0 gives the model name and, for
            // element-versus-element clashes, the linked path. Part 1 equal to "2" marks element 1
            // as not the hosting side.
            if (ele1.InnerText.Contains("//:"))
            {
                var ele1_hosting = ele1.InnerText.Split(':');
                if (type == ClashType.ELEMENT_VS_ELEMENT)
                {
                    LinkedRvtModelPath = $@"{Globals.CurrentModelPath}\{ele1_hosting[0]}";
                    if (ele1_hosting[1] == "2")
                        IsP1_Hosting = false;
                }
                // The element name is part 0 with its last four characters dropped, so part 0 must
                // be at least four characters long.
                element1Name = ele1_hosting[0].Remove(ele1_hosting[0].Length - 4);
            }
            else
            {
                // "Host2" clears the hosting flag and "Host1" keeps it. Any other text treats the
                // element as linked and takes its name from the viewpoint file or, failing that,
                // from the cell text, each with the last four characters dropped.
                switch (ele1.InnerText)
                {
                    case "Host2":
                        IsP1_Hosting = false;
                        break;
                    case "Host1":
                        break;
                    default:
                        {
                            var hrefEle1 = ele1.GetAttributeValue("href", "");
                            // The href names a file under the project's Cameras folder; the Name
                            // attribute of its /Viewpoint/Bitmaps/Bitmap node is read, and null
                            // falls back to the cell text.
                            string h3ele3 = Globals.GetXmlNodeValue($@"{Globals.NavisProjectPath}Projects.Work.Integrators.ProjectIntegrator\Cameras\{hrefEle1}", "/Viewpoint/Bitmaps/Bitmap", "Name");
                            element1Name = (h3ele3 != null) ? h3ele3.Remove(h3ele3.Length - 4) : ele1.InnerText.Remove(ele1.InnerText.Length - 4);
                            isLinked = true;
                            break;
                        }
                }
            }
            #endregion Seleccion objetos hosting

            // Without a second element cell the else branch at the end builds only Element1 and
            // leaves Element2 as an empty NavisElement.
            var ele2 = node.Descendants()
                .FirstOrDefault(x => x.Name == "td"
                 && x.Attributes.FirstOrDefault(a => a.Name == "id"
                 && a.Value.Contains(e2Id + ":01")) != null);
            if (ele2 != null)
            {
                // Resolves the second element's file and unique id exactly as for the first
                // element, but independently, so the two may live in different link directories.
                var DocDisciplines2 = Globals.DocDisciplines[Globals.CurrentDocDiscipline];
                var LinkedModelsPaths2 = DocDisciplines2.LinkedModelsPath.Split(',');
                var LinkedRvtModelPath2 = LinkedModelsPaths2.Select(d => $@"{Globals.CurrentModelPath}\{d}\{DocDisciplines2.LinkedModelName}").FirstOrDefault(p => ele2.GetAttributeValue("href", "").ToUpper().Contains(p.ToUpper())) ?? $@"{Globals.CurrentModelPath}\{DocDisciplines2.LinkedModelsPath}\{DocDisciplines2.LinkedModelName}";
                var el2Path = ele2.GetAttributeValue("href", "");
                var FileNameElement2 = (from directory in LinkedModelsPaths2 let LinkedRvtModelPath21 = $@"{Globals.CurrentModelPath}\{directory}\{DocDisciplines2.LinkedModelName}" where el2Path.ToUpper().Contains(LinkedRvtModelPath21.ToUpper()) select LinkedRvtModelPath21 into tempPath select Globals.ConvertPathCommonToWindows(tempPath)).FirstOrDefault() ??
                    Globals.ConvertPathCommonToWindows(Globals.CurrentModelPath);
                var e2UniqueId = el2Path.Replace($"{FileNameElement2}\\", "");
                var encodeChar2 = e2UniqueId.FirstOrDefault(x => x == '%');
                if (encodeChar2 != '\0')
                    e2UniqueId = Uri.EscapeDataString(e2UniqueId);
                string element2Name = null;

                #region Seleccion objetos hosting
                if (ele2.InnerText.Contains("//:"))
                {
                    var ele2_hosting = ele2.InnerText.Split(':');
                    // The second cell's model replaces LinkedRvtModelPath2 only when both cells
                    // use the "//:" form in an element-versus-element clash.
                    if (type == ClashType.ELEMENT_VS_ELEMENT && ele1.InnerText.Contains("//:"))
                    {
                        LinkedRvtModelPath2 = $@"{Globals.CurrentModelPath}\{ele2_hosting[0]}";
                    }
                    element2Name = ele2_hosting[0].Remove(ele2_hosting[0].Length - 4);
                }
                else
                {
                    // "Host1" and "Host2" here reassign IsP1_Hosting, overriding what the first
                    // cell set. Both elements are built afterwards, so this flag also decides
                    // Element1's intersection type.
                    switch (ele2.InnerText)
                    {
                        case "Host2":
                            IsP1_Hosting = false;
                            break;
                        case "Host1":
                            IsP1_Hosting = true;
                            break;
                        default:
                            {
                                var hrefEle2 = ele2.GetAttributeValue("href", "");
                                string h3ele4 = Globals.GetXmlNodeValue($@"{Globals.NavisProjectPath}Projects.Work.Integrators.ProjectIntegrator\Cameras\{hrefEle2}", "/Viewpoint/Bitmaps/Bitmap", "Name");
                                element2Name = (h3ele4 != null)
                                    ? h3ele4.Remove(h3ele4.Length - 4) : ele2.InnerText.Remove(ele2.InnerText.Length - 4);
                                isLinked = true;
                                break;
                            }
                    }
                }
                #endregion Seleccion objetos hosting

                // ELEMENT_VS_ELEMENT builds two real elements; levels and spaces build a real
                // Element1 and an empty Element2. Any other type leaves both null, which the final
                // check at the end of the constructor reports.
                switch (type)
                {
                    case ClashType.ELEMENT_VS_ELEMENT:
                        {
                            // Categories come from the ":03" cell for element 1 and the ":04" cell
                            // for element 2. aux1 joins them when they differ, so "Walls" and
                            // "Doors" give "Walls & Doors", while two "Walls" give "Walls".
                            var parser = node.Descendants().FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":03")) != null);
                            var parser1 = node.Descendants().FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e2Id + ":04")) != null);
                            var aux1 = parser != null && parser1 != null && parser.InnerText != parser1.InnerText
                                ? parser.InnerText + " & " + parser1.InnerText : parser.InnerText;
                            // For a linked first element, ModelHasElementIntersection is checked
                            // against the link path. On success the element gets TYPE2INTERSECTION
                            // when the first side is not hosting, otherwise TYPE1INTERSECTION; on
                            // failure it gets the ModelNotFoundElement placeholder.
                            if (isLinked)
                            {
                                Element1 = Globals.ModelHasElementIntersection(LinkedRvtModelPath, IsP1_Hosting, e1Id)
                                ? new NavisElement(
                                new RvtElement((!IsP1_Hosting)
                                ? TypeIntersection.TYPE2INTERSECTION : TypeIntersection.TYPE1INTERSECTION, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e1Id, e1UniqueId, LinkedRvtModelPath),
                                null, element1Name, aux1)
                            : ModelNotFoundElement(element1Name, e1Id, FileNameElement1, e1UniqueId);
                                // The second element is looked up with the inverted hosting flag.
                                // A hit uses the link path and TYPE2INTERSECTION; a miss whose
                                // cell reads "Host1" uses the current model and TYPE1INTERSECTION;
                                // anything else becomes a ModelNotFoundElement.
                                var LinkedRvtModelPath2_1 = Globals.ModelHasElementIntersection(LinkedRvtModelPath2, !IsP1_Hosting, e2Id);
                                if (LinkedRvtModelPath2_1 || ele2.InnerText == "Host1")
                                {
                                    var path2 = (LinkedRvtModelPath2_1) ? LinkedRvtModelPath2 : $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}";
                                    var type2 = (LinkedRvtModelPath2_1) ? TypeIntersection.TYPE2INTERSECTION : TypeIntersection.TYPE1INTERSECTION;
                                    Element2 = new NavisElement(
                                    new RvtElement(type2, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e2Id, e2UniqueId, path2),
                                    null, element2Name, aux1);
                                }
                                else
                                {
                                    Element2 = ModelNotFoundElement(element2Name, e2Id, FileNameElement2, e2UniqueId);
                                }
                            }
                            else
                            {
                                // A non-linked first element is built without any model lookup,
                                // with TYPE1INTERSECTION when hosting and TYPE2INTERSECTION
                                // otherwise.
                                Element1 = new NavisElement(
                                new RvtElement((IsP1_Hosting)
                                ? TypeIntersection.TYPE1INTERSECTION : TypeIntersection.TYPE2INTERSECTION, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e1Id, e1UniqueId, LinkedRvtModelPath),
                                null, element1Name, aux1);
                                var LinkedRvtModelPath2_1 = Globals.ModelHasElementIntersection(LinkedRvtModelPath2, !IsP1_Hosting, e2Id);
                                if (LinkedRvtModelPath2_1 || ele2.InnerText == "Host1")
                                {
                                    var path2 = (LinkedRvtModelPath2_1) ? LinkedRvtModelPath2 : $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}";
                                    var type2 = (LinkedRvtModelPath2_1) ? TypeIntersection.TYPE2INTERSECTION : TypeIntersection.TYPE1INTERSECTION;
                                    Element2 = new NavisElement(
                                    new RvtElement(type2, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e2Id, e2UniqueId, path2),
                                    null, element2Name, aux1);
                                }
                                else
                                {
                                    Element2 = ModelNotFoundElement(element2Name, e2Id, FileNameElement2, e2UniqueId);
                                }
                            }
                            // Both elements get aux1 as their category, so two "Walls" cells give
                            // "Walls".
                            Element1.CategoryName = Element2.CategoryName = aux1;
                            break;
                        }
                    // Levels and spaces share one path: only element 1 is resolved, and Element2
                    // is an empty NavisElement.
                    case ClashType.ELEMENT_VS_LEVELS:
                    case ClashType.ELEMENT_VS_SPACES:
                        {
                            if (isLinked)
                            {
                                Element1 = Globals.ModelHasElementIntersection(LinkedRvtModelPath, IsP1_Hosting, e1Id)
                                ? new NavisElement(
                                new RvtElement((!IsP1_Hosting)
                                ? TypeIntersection.TYPE2INTERSECTION : TypeIntersection.TYPE1INTERSECTION, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e1Id, e1UniqueId, LinkedRvtModelPath),
                                null, element1Name)
                            : ModelNotFoundElement(element1Name, e1Id, FileNameElement1, e1UniqueId);
                                Element2 = new NavisElement();
                            }
                            else
                            {
                                Element1 = new NavisElement(
                                new RvtElement((IsP1_Hosting)
                                ? TypeIntersection.TYPE1INTERSECTION : TypeIntersection.TYPE2INTERSECTION, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e1Id, e1UniqueId, LinkedRvtModelPath),
                                null, element1Name);
                                Element2 = new NavisElement();
                            }
                            var parser = node.Descendants().FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":03")) != null);
                            // Both elements share the ":03" category, or "No Disponible" when that
                            // cell is missing or its text is empty.
                            Element1.CategoryName = Element2.CategoryName = (parser != null && parser.InnerText != "") ? parser.InnerText : "No Disponible";
                            break;
                        }
                }
            }
            else
            {
                // No second cell was found: only Element1 is resolved, and only Element1 receives
                // a category.
                if (isLinked)
                {
                    Element1 = Globals.ModelHasElementIntersection(LinkedRvtModelPath, IsP1_Hosting, e1Id)
                    ? new NavisElement(
                    new RvtElement((!IsP1_Hosting)
                    ? TypeIntersection.TYPE2INTERSECTION : TypeIntersection.TYPE1INTERSECTION, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e1Id, e1UniqueId, LinkedRvtModelPath),
                    null, element1Name)
                : ModelNotFoundElement(element1Name, e1Id, FileNameElement1, e1UniqueId);
                    Element2 = new NavisElement();
                }
                else
                {
                    Element1 = new NavisElement(
                    new RvtElement((IsP1_Hosting)
                    ? TypeIntersection.TYPE1INTERSECTION : TypeIntersection.TYPE2INTERSECTION, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e1Id, e1UniqueId, LinkedRvtModelPath),
                    null, element1Name);
                    Element2 = new NavisElement();
                }
                var parser = node.Descendants().FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":03")) != null);
                Element1.CategoryName = parser != null && parser.InnerText != "" ? parser.InnerText : "No Disponible";
            }
            // Name, date, status and location cells are all keyed by the first element's id plus
            // the column suffix taken from props.
            Name = node.Descendants().FirstOrDefault(x => x.Name == "td" &&
                  x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":" + nameFm)) != null)
                ?.InnerText ?? "No Disponible";
            // Only element-versus-element clashes get a group. The text is split on any character
            // of NawisSeparator, part 1 is cut at the first '·' and trimmed; with separator "|",
            // "x|Walls · 3" gives "Walls". Text without a separator character throws here.
            Group = type == ClashType.ELEMENT_VS_ELEMENT ? idxGroup.Split(Globals.NawisSeparator.ToCharArray())[1].Split('·')[0].Trim() : "No Disponible";
            var date = node.Descendants()
                  .FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":" + dateFm)) != null)
                  ?.InnerText ?? "No Disponible";
            // A missing status cell counts as "Nuevo", which must be a key of
            // Globals.ClashResultStatus to map to a status.
            var status = node.Descendants()
                   .FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":" + statusFm)) != null)
                   ?.InnerText ?? "Nuevo";
            var xyz = node.Descendants()
                .FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":" + xyzFm)) != null)
                ?.InnerText;
            // Element1 is preferred for the icon; Element2 is used only if Element1 is null.
            var element = Element1 ?? Element2;

            Image = (element != null && Globals.ImgDict.Keys
                .FirstOrDefault(x => x == element.CategoryName) != null)
                ? Globals.ImgDict[element.CategoryName] : Globals.DefaultImgPath;
            // The location gets its default before the validity check, so invalid records still
            // carry Globals.DefaultXYZ.
            XYZ = Globals.DefaultXYZ;
            // A null name on either element marks the record invalid and skips date, status and
            // location parsing, leaving Date and Status at their defaults.
            if (Element1.Name == null || Element2.Name == null) { IsValid = false; return; };
            // Parsed with DefaultDateFormat as the format provider; the "No Disponible" fallback
            // leaves the default date.
            Date = date == "No Disponible" ? default(DateTime) : Convert.ToDateTime(date, Globals.DefaultDateFormat);
            // The status is matched by exact text; an unmatched text yields the Value of a default
            // key/value pair.
            Status = Globals.ClashResultStatus.FirstOrDefault(x => x.Key == status).Value;
            // Location text with exactly one ": " separator, such as "label: value", passes its
            // right part to XYZ.Parse; any other shape keeps the default.
            var split = xyz?.Split(new string[] { ": " }, StringSplitOptions.RemoveEmptyEntries);
            if (split?.Length == 2)
                XYZ = XYZ.Parse(split[1]);
        }
        /// <summary>
        /// Same flow as the first constructor, but the group text is passed in directly and the
        /// column suffixes are fixed values set below.
        /// </summary>
        public ClashResult(HtmlNode node, ClashType type, string group)
        {
            var Elements = from t in node.Descendants()
                           where t.Name == "td"
                              && t.Attributes.FirstOrDefault(a => a.Name == "id" && Regex.IsMatch(a.Value, @"_Values$")) != null
                           select t.Attributes.FirstOrDefault(a => a.Name == "id").Value.Remove(6, 7);
            var e1Id = Elements.ToArray()[0];
            var e2Id = Elements.ToArray()[1];
            if (e1Id == "") { IsValid = false; return; }
            var ele1 = node.Descendants()
                .FirstOrDefault(x => x.Name == "td"
                    && x.Attributes.FirstOrDefault(a => a.Name == "id"
                        && a.Value.Contains(e1Id + ":00")) != null);
            if (ele1 == null) { IsValid = false; return; }
            var DocDisciplines = Globals.DocDisciplines[Globals.CurrentDocDiscipline];
            var LinkedModelsPaths = DocDisciplines.LinkedModelsPath.Split(',');
            var LinkedRvtModelPath = LinkedModelsPaths.Select(d => $@"{Globals.CurrentModelPath}\{d}\{DocDisciplines.LinkedModelName}").FirstOrDefault(p => ele1.GetAttributeValue("href", "").ToUpper().Contains(p.ToUpper())) ?? $@"{Globals.CurrentModelPath}\{DocDisciplines.LinkedModelsPath}\{DocDisciplines.LinkedModelName}";
            var el1Path = ele1.GetAttributeValue("href", "");
            var isLinked = false;
            var IsP1_Hosting = true;
            var FileNameElement1 = (from directory in LinkedModelsPaths let LinkedRvtModelPath1 = $@"{Globals.CurrentModelPath}\{directory}\{DocDisciplines.LinkedModelName}" where el1Path.ToUpper().Contains(LinkedRvtModelPath1.ToUpper()) select LinkedRvtModelPath1 into tempPath select Globals.ConvertPathCommonToWindows(tempPath)).FirstOrDefault() ?? Globals.ConvertPathCommonToWindows(Globals.CurrentModelPath);
            var e1UniqueId = el1Path.Replace($"{FileNameElement1}\\", "");
            var encodeChar = e1UniqueId.FirstOrDefault(x => x == '%');
            if (encodeChar != '\0')
                e1UniqueId = Uri.EscapeDataString(e1UniqueId);
            string element1Name = null;

            #region Seleccion objetos hosting Element 1
            if (ele1.InnerText.Contains("//:"))
            {
                var ele1_hosting = ele1.InnerText.Split(':');
                if (type == ClashType.ELEMENT_VS_ELEMENT)
                {
                    LinkedRvtModelPath = $@"{Globals.CurrentModelPath}\{ele1_hosting[0]}";
                    if (ele1_hosting[1] == "2")
                        IsP1_Hosting = false;
                }
                element1Name = ele1_hosting[0].Remove(ele1_hosting[0].Length - 4);
            }
            else
            {
                switch (ele1.InnerText)
                {
                    case "Host2":
                        IsP1_Hosting = false;
                        break;
                    case "Host1":
                        break;
                    default:
                        {
                            var hrefEle1 = ele1.GetAttributeValue("href", "");
                            string h3ele3 = Globals.GetXmlNodeValue($@"{Globals.NavisProjectPath}Projects.Work.Integrators.ProjectIntegrator\Cameras\{hrefEle1}", "/Viewpoint/Bitmaps/Bitmap", "Name");
                            element1Name = (h3ele3 != null) ? h3ele3.Remove(h3ele3.Length - 4) : ele1.InnerText.Remove(ele1.InnerText.Length - 4);
                            isLinked = true;
                            break;
                        }
                }
            }
            #endregion Seleccion objetos hosting Element 1

            var ele2 = node.Descendants()
                .FirstOrDefault(x => x.Name == "td"
                 && x.Attributes.FirstOrDefault(a => a.Name == "id"
                 && a.Value.Contains(e2Id + ":01")) != null);
            // Unlike the first constructor, a missing second cell ends construction with both
            // elements null, and the record invalid.
            if (ele2 == null) { IsValid = false; return; }

            #region Seleccion objetos hosting
            var DocDisciplines2 = Globals.DocDisciplines[Globals.CurrentDocDiscipline];
            var LinkedModelsPaths2 = DocDisciplines2.LinkedModelsPath.Split(',');
            var LinkedRvtModelPath2 = LinkedModelsPaths2.Select(d => $@"{Globals.CurrentModelPath}\{d}\{DocDisciplines2.LinkedModelName}").FirstOrDefault(p => ele2.GetAttributeValue("href", "").ToUpper().Contains(p.ToUpper())) ?? $@"{Globals.CurrentModelPath}\{DocDisciplines2.LinkedModelsPath}\{DocDisciplines2.LinkedModelName}";
            if (ele2.InnerText.Contains("//:"))
            {
                var ele2_hosting = ele2.InnerText.Split(':');
                // Here the second cell's model replaces LinkedRvtModelPath2, which is the path
                // used for element 2.
                if (type == ClashType.ELEMENT_VS_ELEMENT && ele1.InnerText.Contains("//:"))
                {
                    LinkedRvtModelPath2 = $@"{Globals.CurrentModelPath}\{ele2_hosting[0]}";
                }
            }

            #endregion Seleccion objetos hosting

            var el2Path = ele2.GetAttributeValue("href", "");
            var FileNameElement2 = (from directory in LinkedModelsPaths2 let LinkedRvtModelPath21 = $@"{Globals.CurrentModelPath}\{directory}\{DocDisciplines2.LinkedModelName}" where el2Path.ToUpper().Contains(LinkedRvtModelPath21.ToUpper()) select LinkedRvtModelPath21 into tempPath select Globals.ConvertPathCommonToWindows(tempPath)).FirstOrDefault() ??
                Globals.ConvertPathCommonToWindows(Globals.CurrentModelPath);
            var e2UniqueId = el2Path.Replace($"{FileNameElement2}\\", "");
            var encodeChar2 = e2UniqueId.FirstOrDefault(x => x == '%');
            if (encodeChar2 != '\0')
                e2UniqueId = Uri.EscapeDataString(e2UniqueId);

            // Fixed column suffixes that play the role props supplies to the other constructor.
            var nameFm = 16;
            var dateFm = 28;
            var statusFm = 29;
            var xyzFm = 30;
            switch (type)
            {
                case ClashType.ELEMENT_VS_ELEMENT:
                    {
                        var parser = node.Descendants().FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":03")) != null);
                        var parser1 = node.Descendants().FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e2Id + ":04")) != null);
                        var aux1 = parser != null && parser1 != null && parser.InnerText != parser1.InnerText
                            ? parser.InnerText + " & " + parser1.InnerText : parser.InnerText;
                        // The second element's name always comes from its viewpoint file or its
                        // cell text, whatever that text is. Its "Host1" or "Host2" text never
                        // changes IsP1_Hosting in this constructor.
                        var hrefEle2 = ele2.GetAttributeValue("href", "");
                        string h3ele4 = Globals.GetXmlNodeValue($@"{Globals.NavisProjectPath}Projects.Work.Integrators.ProjectIntegrator\Cameras\{hrefEle2}", "/Viewpoint/Bitmaps/Bitmap", "Name");
                        var element2Name = (h3ele4 != null)
                            ? h3ele4.Remove(h3ele4.Length - 4) : ele2.InnerText.Remove(ele2.InnerText.Length - 4);
                        // Element construction mirrors the first constructor: lookup and
                        // placeholder for linked elements, direct construction otherwise, and the
                        // "Host1" fallback for the second element.
                        if (isLinked)
                        {
                            Element1 = Globals.ModelHasElementIntersection(LinkedRvtModelPath, IsP1_Hosting, e1Id)
                            ? new NavisElement(
                            new RvtElement((!IsP1_Hosting)
                            ? TypeIntersection.TYPE2INTERSECTION : TypeIntersection.TYPE1INTERSECTION, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e1Id, e1UniqueId, LinkedRvtModelPath),
                            null, element1Name, aux1)
                        : ModelNotFoundElement(element1Name, e1Id, FileNameElement1, e1UniqueId);
                            var LinkedRvtModelPath2_1 = Globals.ModelHasElementIntersection(LinkedRvtModelPath2, !IsP1_Hosting, e2Id);
                            if (LinkedRvtModelPath2_1 || ele2.InnerText == "Host1")
                            {
                                var path2 = (LinkedRvtModelPath2_1) ? LinkedRvtModelPath2 : $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}";
                                var type2 = (LinkedRvtModelPath2_1) ? TypeIntersection.TYPE2INTERSECTION : TypeIntersection.TYPE1INTERSECTION;
                                Element2 = new NavisElement(
                                new RvtElement(type2, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e2Id, e2UniqueId, path2),
                                null, element2Name, aux1);
                            }
                            else
                            {
                                Element2 = ModelNotFoundElement(element2Name, e2Id, FileNameElement2, e2UniqueId);
                            }
                        }
                        else
                        {
                            Element1 = new NavisElement(
                            new RvtElement((IsP1_Hosting)
                            ? TypeIntersection.TYPE1INTERSECTION : TypeIntersection.TYPE2INTERSECTION, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e1Id, e1UniqueId, LinkedRvtModelPath),
                            null, element1Name, aux1);
                            var LinkedRvtModelPath2_1 = Globals.ModelHasElementIntersection(LinkedRvtModelPath2, !IsP1_Hosting, e2Id);
                            if (LinkedRvtModelPath2_1 || ele2.InnerText == "Host1")
                            {
                                var path2 = (LinkedRvtModelPath2_1) ? LinkedRvtModelPath2 : $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}";
                                var type2 = (LinkedRvtModelPath2_1) ? TypeIntersection.TYPE2INTERSECTION : TypeIntersection.TYPE1INTERSECTION;
                                Element2 = new NavisElement(
                                new RvtElement(type2, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e2Id, e2UniqueId, path2),
                                null, element2Name, aux1);
                            }
                            else
                            {
                                Element2 = ModelNotFoundElement(element2Name, e2Id, FileNameElement2, e2UniqueId);
                            }
                        }
                        Element1.CategoryName = Element2.CategoryName = aux1;
                        break;
                    }
                case ClashType.ELEMENT_VS_LEVELS:
                case ClashType.ELEMENT_VS_SPACES:
                    {
                        if (isLinked)
                        {
                            Element1 = Globals.ModelHasElementIntersection(LinkedRvtModelPath, IsP1_Hosting, e1Id)
                            ? new NavisElement(
                            new RvtElement((!IsP1_Hosting)
                            ? TypeIntersection.TYPE2INTERSECTION : TypeIntersection.TYPE1INTERSECTION, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e1Id, e1UniqueId, LinkedRvtModelPath),
                            null, element1Name)
                        : ModelNotFoundElement(element1Name, e1Id, FileNameElement1, e1UniqueId);
                            Element2 = new NavisElement();
                        }
                        else
                        {
                            Element1 = new NavisElement(
                            new RvtElement((IsP1_Hosting)
                            ? TypeIntersection.TYPE1INTERSECTION : TypeIntersection.TYPE2INTERSECTION, $@"{Globals.CurrentModelPath}\{Globals.CurrentModelName}", e1Id, e1UniqueId, LinkedRvtModelPath),
                            null, element1Name);
                            Element2 = new NavisElement();
                        }
                        var parser = node.Descendants().FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":03")) != null);
                        // Unlike the first constructor, an existing but empty ":03" cell keeps its
                        // empty text; "No Disponible" is used only when the cell is missing.
                        Element1.CategoryName = Element2.CategoryName = (parser != null) ? parser.InnerText : "No Disponible";
                        break;
                    }
            }
            Name = node.Descendants().FirstOrDefault(x => x.Name == "td" &&
                  x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":" + nameFm)) != null)
                ?.InnerText ?? "No Disponible";
            Group = type == ClashType.ELEMENT_VS_ELEMENT ? group.Split(Globals.NawisSeparator.ToCharArray())[1].Split('·')[0].Trim() : "No Disponible";
            var date = node.Descendants()
                  .FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":" + dateFm)) != null)
                  ?.InnerText ?? "No Disponible";
            var status = node.Descendants()
                   .FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":" + statusFm)) != null)
                   ?.InnerText ?? "Nuevo";
            var xyz = node.Descendants()
                .FirstOrDefault(x => x.Name == "td" && x.Attributes.FirstOrDefault(a => a.Name == "id" && a.Value.Contains(e1Id + ":" + xyzFm)) != null)
                ?.InnerText;

            var element = Element1 ?? Element2;
            // Debug log of both element names, written before the validity check.
            Logger.Log(LogLevel.Debug, $"{Element1.Name}-{Element2.Name}");
            Image = (element != null && Globals.ImgDict.Keys
                .FirstOrDefault(x => x == element.CategoryName) != null)
                ? Globals.ImgDict[element.CategoryName] : Globals.DefaultImgPath;
            XYZ = Globals.DefaultXYZ;
            // Here validity depends on the elements themselves being non-null, not on their names.
            if (Element1 == null || Element2 == null) { IsValid = false; return; };
            Date = date == "No Disponible" ? default(DateTime) : Convert.ToDateTime(date, Globals.DefaultDateFormat);
            Status = Globals.ClashResultStatus.FirstOrDefault(x => x.Key == status).Value;

            // Same location parsing as the first constructor: one ": " separator is required,
            // otherwise the default stays.
            var split = xyz?.Split(new string[] { ": " }, StringSplitOptions.RemoveEmptyEntries);
            if (split?.Length == 2)
                XYZ = XYZ.Parse(split[1]);
        }
        #endregion Public Constructors
        #region Public Methods

        /// <summary>
        /// Refines each visible element's category through Globals.GetCategoryName, using its id
        /// parsed as a 32-bit integer; a non-numeric id throws. Elements whose id equals
        /// Globals.DefaultIdStr are skipped. Both elements must be non-null.
        /// </summary>
        public void CorrectIDElements()
        {
            
                if (Element1.ModelVisible)
                    if (Element1.Id != Globals.DefaultIdStr)
                    {
                        var id = Convert.ToInt32(Element1.Id);
                        var category = Globals.GetCategoryName(Element1.CategoryName, id);
                        // Element1 keeps its old category when the lookup returns "No Disponible".
                        Element1.CategoryName = category != "No Disponible" ? category : Element1.CategoryName;
                    }
                if (Element2.ModelVisible)
                    if (Element2.Id != Globals.DefaultIdStr)
                    {
                        var id = Convert.ToInt32(Element2.Id);
                        var category = Globals.GetCategoryName(Element2.CategoryName, id);
                        // Element2 keeps its old category when the lookup returns "No Disponible".
                        Element2.CategoryName = category != "No Disponible" ? category : Element2.CategoryName;
                    }
            
        }

        #endregion Public Methods
        #region Public Privates  Methods

        /// <summary>
        /// Estimates an element's height as a Z value, with 0.0 for a null element or any case it
        /// cannot measure.
        /// </summary>
        private double GetIntersectionHeight(Element element)
        {
            if (element == null) return 0.0;
            var location = element.Location;
            // A point location gives its Z directly; a curve location gives the mean Z of its
            // tessellated points.
            switch (location)
            {
                case LocationPoint _:
                    {
                        return ((LocationPoint)location).Point.Z;
                    }
                case LocationCurve _:
                    {
                        // A straight curve from Z 0 to Z 10 tessellates to its two end points and
                        // yields 5.
                        var points = ((LocationCurve)location).Curve.Tessellate().ToList();
                        var sum = points.Aggregate(0.0, (current, point) => current + point.Z);
                        return sum / points.Count;
                    }
                default:
                    {
                        // Host objects use one of their edge loops: the middle one by rounded-up
                        // half count. Five loops give ceil(2.5) = 3, which is index 2; four loops
                        // give 2, which is index 1.
                        if (element is HostObject)
                        {
                            var Lines = ((HostObject)element).GetEdgesAsCurveLoops()
                                .Where(x => x != null).ToArray();
                            var index = Convert.ToInt32(Math.Ceiling(Lines.Length / 2.0));
                            if (index >= 0 && Lines.Length > 0 && index <= Lines.Length)
                            {
                                // Averages the Z of each curve's start point in the chosen loop.
                                var sum = Lines[index - 1].Aggregate(0.0, (x, il) => x + il.GetEndPoint(0).Z);
                                return sum / Lines[index - 1].ToList().Count;
                            }
                        }
                        else if (element is FamilyInstance)
                        {
                            // Family instances are measured on their host's top faces and get 0.0
                            // when they have no host.
                            if (((FamilyInstance)element).Host == null) return 0.0;
                            try
                            {
                                // The host is cast to HostObject; that cast, like any other
                                // failure in this block, is caught, logged as a warning, and gives
                                // 0.0.
                                var Lines = HostObjectUtils.GetTopFaces((HostObject)((FamilyInstance)element).Host);
                                var index = Convert.ToInt32(Math.Ceiling(Lines.Count / 2.0));
                                if (index <= 0 || Lines.Count <= 0 || index > Lines.Count) return 0.0;
                                var sum = 0.0;
                                // The middle top face is chosen as in the host branch and resolved
                                // in the active document; a face that is not planar gives 0.0.
                                var lc = UIUtils.DocManager.Document.GetElement(Lines[index - 1]).GetGeometryObjectFromReference(Lines[index - 1]) as PlanarFace;
                                if (lc == null) { return 0.0; }
                                var Point = lc.Origin;
                                sum += Point.Z;
                                return sum;
                            }
                            catch (Exception ex)
                            {
                                Logger.Log(LogLevel.Warn, $"Parameter type {ex.Message}");
                                return 0.0;
                            }

                        }
                        break;
                    }
            }
            // Reached by host objects without edge loops and by elements that are neither host
            // objects nor family instances.
            return 0.0;
        }

        #endregion Public Privates  Methods
    }
}
