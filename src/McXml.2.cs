/*
 * Writes a table to an XML file. A database root holds a table_structure with one field element
 * per column from fields, and a table_data with one row element per data row, each field named
 * after its column. The root and table names are fixed, every column is typed string, and any file
 * at path is overwritten.
 */
using System.Collections.Generic;
using System.Xml;
namespace Quavevia.Revit.DB
{
    public class McXml
    {
        public static void Create(string path, McRow fields, List<McRow> rows)
        {
            XmlDocument xmlDoc = new XmlDocument();

            //XML заголовок: <?xml version="1.0" encoding="utf-8"?>
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            // The declaration is appended first so that it precedes the comment and the root
            // element.
            xmlDoc.AppendChild(xmldecl);

            // данные
            XmlComment comment = xmlDoc.CreateComment("база данных");
            xmlDoc.AppendChild(comment);
            // узел database
            XmlElement database = xmlDoc.CreateElement("database");
            database.SetAttribute("name", "abc");
            xmlDoc.AppendChild(database);
            XmlComment structTable = xmlDoc.CreateComment("описание структуры таблицы");
            // table_structure
            database.AppendChild(structTable);
            XmlElement table_structure = xmlDoc.CreateElement("table_structure");
            table_structure.SetAttribute("name", "books");
            database.AppendChild(table_structure);
            // The structure uses the attribute Field, while the data fields below use name.
            foreach (var item in fields.Cells)
            {
                // узлы field
                XmlElement field1 = xmlDoc.CreateElement("field");
                // устанавливаем атрибут
                field1.SetAttribute("Field", item.Value);
                // устанавливаем атрибут
                field1.SetAttribute("type", "string");
                table_structure.AppendChild(field1);
            }

            // table_data
            // комментарий
            XmlComment dataTable = xmlDoc.CreateComment("данные таблицы");
            database.AppendChild(dataTable);
            XmlElement table_data = xmlDoc.CreateElement("table_data");
            table_data.SetAttribute("name", "books");
            database.AppendChild(table_data);
            // row1
            foreach (var x in rows)
            {
                XmlElement row = xmlDoc.CreateElement("row");
                table_data.AppendChild(row);

                var index = 0;
                // Cells are matched to columns by position, so each data row needs at least as
                // many cells as fields has. A shorter row throws on x.Cells[index], and extra
                // cells are ignored.
                foreach (var item in fields.Cells)
                {
                    XmlElement row1 = xmlDoc.CreateElement("field");
                    row1.SetAttribute("name", item.Value);
                    row1.InnerText = x.Cells[index].Value;
                    row.AppendChild(row1);
                    index++;
                }
            }
            xmlDoc.Save(path);
        }
    }
}
