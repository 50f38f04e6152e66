/*
 * Saves a field header and rows as an XML file under a body root. The root holds one fields
 * element, whose attributes are the header's Name and Data pairs, and one item element with a cell
 * child per row. Names must be valid XML names and unique within a row, or XElement throws. Save
 * overwrites any file already at path.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quavevia.Revit.DB
{
    public class McXml
    {
        public static void Create(string path,McRow fields,List<McRow> rows)
        {
            var root = new XElement("body");
            root.Add(new XElement("fields"
                , (
                from a in fields.List
                select new XAttribute(a.Name, a.Data)
                ).ToList()
            ));
            root.Add(new XElement("item", from a in rows
                                          select new XElement("cell"
                                        , from b in a.List
                                          select new XAttribute(b.Name, b.Data)
                                        )));
            var document = new XDocument(root);
            document.Save(path);
        }
    }
}
