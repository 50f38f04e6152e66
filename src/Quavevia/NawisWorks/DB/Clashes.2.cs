/*
 * Reads a clash report saved as HTML and turns its rows into ClashResult objects tied to Revit
 * elements. Get loads the file and finds the main table. It builds one NawisPropertyIndex from the
 * table's header row, mapping column titles to positions, and every content and child row is
 * parsed by ClashResult using those positions. NawisElement resolves each clash's element ids and
 * file names against the active document and its Revit links through McDocument. Rows that lack a
 * name, a point or a usable element id, or that throw while parsing, are marked invalid and
 * filtered out.
 */
using Autodesk.Revit.DB;
using HtmlAgilityPack;
using Quavevia.Revit.DB;
using NLog.Fluent;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Quavevia.NawisWorks.DB
{
	/// <summary>
	/// Each property is the header's position from List.IndexOf, so -1 means that header text was
	/// not found. ClashResult then either falls back to a default or marks the row invalid.
	/// </summary>
	public class NawisPropertyIndex
	{
		public int Image { get; }
		public int Name { get; }
		public int Group { get; }
		public int Status { get; }
		public int Distance { get; }
		public int DateCreate { get; }
		public int XYZ { get; }
		public int Element1 { get; }
		public int Element2 { get; }
		public int Comments { get; }
		public NawisPropertyIndex(HtmlNode node_base)
		{
			// Uses the second headerRow, which holds the per-column titles, so a table with fewer
			// than two header rows throws here. The general-header positions are later applied to
			// each row's cells by position, so header order must match cell order.
			HtmlNode columns = node_base.ChildNodes.Where(x => x.HasClass("headerRow")).ToList()[1];
			List<string> major_headers = columns.ChildNodes.Where(x => x.HasClass("generalHeader")).ToList().Select(x => x.InnerText).ToList();
			Image = major_headers.IndexOf("Изображение");
			Name = major_headers.IndexOf("Наименование конфликта");
			Group = major_headers.IndexOf("Группа конфликтов");
			Status = major_headers.IndexOf("Статус");
			Distance = major_headers.IndexOf("Расстояние");
			DateCreate = major_headers.IndexOf("Дата обнаружения");
			XYZ = major_headers.IndexOf("Точка конфликта");
			Comments = major_headers.IndexOf("Комментарии");
			// Element1 and Element2 are positions within the item1Header and item2Header groups
			// only, not among the general headers.
			List<string> header_1 = columns.ChildNodes.Where(x => x.HasClass("item1Header")).ToList().Select(x => x.InnerText).ToList();
			Element1 = header_1.IndexOf("Идентификатор элемента");
			List<string> header_2 = columns.ChildNodes.Where(x => x.HasClass("item2Header")).ToList().Select(x => x.InnerText).ToList();
			Element2 = header_2.IndexOf("Идентификатор элемента");
		}
	}
	public class NawisElement
	{
		public ElementId Id { get; }
		public string File { get; }
		public McElement McElement { get; }
		/// <summary>
		/// First looks the id up in the document the file name points at. An empty name, or the
		/// active document's title plus .rvt, means the active document. Any other name means a
		/// link whose document title plus .rvt matches.
		/// </summary>
		public NawisElement(string file, int id)
		{
			Id = new ElementId(id);
			File = file;
			if (McDocument.ActiveDocument.Title + ".rvt" == file || file == "")
				McElement = new McElement(McDocument.ActiveDocument.GetElement(Id));
			else
			{
				RevitLinkInstance link = McDocument.RevitLinks.FirstOrDefault(x => x.GetLinkDocument().Title + ".rvt" == file);
				if (link != null)
					McElement = new McElement(Id, link);
			}
			// If that lookup gave nothing valid, the id is tried in the active document and then
			// in the first link whose document has a valid element with it. When both fail,
			// McElement keeps the invalid active-document result. The ("-1", -1) placeholder from
			// ClashResult also goes through this search.
			if (!CaltatraElement.IsValid(McElement))
			{
				McElement = new McElement(McDocument.ActiveDocument.GetElement(Id));
				if (!CaltatraElement.IsValid(McElement))
				{
					RevitLinkInstance link = McDocument.RevitLinks.FirstOrDefault(x => CaltatraElement.IsValid(x.GetLinkDocument().GetElement(Id)));
					if (link != null)
						McElement = new McElement(Id, link);
				}
			}
		}
	}
	public class ClashResult
	{
		public string Image { get; }
		public NawisElement Element1 { get; }
		public NawisElement Element2 { get; }
		public string Comments { get; }
		public string Name { get; }
		public string Group { get; }
		public string Status { get; }
		public string Distance { get; }
		public DateTime Date { get; }
		public XYZ XYZ { get; }
		public bool IsValid { get; }
		/// <summary>
		/// IsValid starts true and each step lacking required data clears it. The outer catch turns
		/// any exception, such as a missing cell or a first cell without an anchor, into an invalid
		/// result instead of aborting Get.
		/// </summary>
		public ClashResult(HtmlNode node, ClashType type, NawisPropertyIndex props)
		{
			IsValid = true;
			try
			{
				IEnumerable<HtmlNode> ChildrenAll = node.Descendants();
				List<HtmlNode> Children = new List<HtmlNode>();
				// Content and child rows both read contentCell cells; any other type reads
				// clashGroupCell cells. The image link is the href of the first cell's anchor, or
				// null if the anchor has no href.
				if (type == ClashType.Content)
				{
					Children = ChildrenAll.Where(y => y.HasClass("contentCell")).ToList();
					Image = Children[0].Element("a").GetAttributeValue("href", null);
				}
				else if (type == ClashType.ChildRow)
				{
					Children = ChildrenAll.Where(y => y.HasClass("contentCell")).ToList();
					Image = Children[0].Element("a").GetAttributeValue("href", null);
				}
				else
				{
					Children = ChildrenAll.Where(y => y.HasClass("clashGroupCell")).ToList();
					Image = Children[0].Element("a").GetAttributeValue("href", null);
				}
				// Name, point and both element ids are required. Date, comments, group, status and
				// distance only fall back to defaults.
				if (props.Name != -1)
					Name = Children[props.Name].InnerText;
				else
				{
					Name = "";
					IsValid = false;
				}
				// A missing or unparsable date becomes the current time without clearing IsValid.
				// DateTime.Parse uses the current culture.
				try
				{
					if (props.DateCreate != -1)
						Date = DateTime.Parse(Children[props.DateCreate].InnerText);
					else
						Date = DateTime.Now;
				}
				catch
				{
					Date = DateTime.Now;
				}
				if (props.XYZ != -1)
				{
					XYZ = Clashes.GetPoint(Children[props.XYZ].InnerText);
					if (XYZ == null)
						IsValid = false;
				}
				else
				{
					XYZ = null;
					IsValid = false;
				}
				if (props.Comments != -1)
					Comments = Children[props.Comments].InnerText;
				else
					Comments = "";
				if (props.Group != -1)
					Group = Children[props.Group].InnerText;
				else
					Group = "";
				Status = props.Status != -1 ? Children[props.Status].InnerText : "";
				Distance = props.Distance != -1 ? Children[props.Distance].InnerText : "";
				// The id cell is the first one with an <i> child whose text starts with ID. The
				// file cell is the first one without <i> whose text starts with the file label and
				// contains .rvt.
				List<HtmlNode> elem1 = ChildrenAll.Where(y => y.HasClass("элемент1Содержимое")).ToList();
				HtmlNode id1_el = elem1.Where(y => y.Elements("i").Count() > 0).Where(y => y.Element("i").InnerText.StartsWith("ID")).FirstOrDefault();
				HtmlNode file1_el = elem1.Where(y => y.Elements("i").Count() == 0).Where(x => x.InnerText.StartsWith("Файл") && x.InnerText.Contains(".rvt")).FirstOrDefault();
				string file1 = "";
				if (file1_el != null)
				{
					Regex rgx = new Regex(@"\p{C}+");
					// Takes piece 2 of the text split on the escaped &gt;, then keeps what
					// precedes " :". Unicode control and format characters are stripped line by
					// line, then tab piece by tab piece, before trimming. Without a file cell,
					// file1 stays empty and NawisElement looks in the active document first.
					file1 = string.Join("\n", McString.Split(McString.Split(file1_el.InnerText, "&gt;")[2], " :")[0].Split('\n').Select(line => rgx.Replace(line, "")));
					file1 = string.Join("\t", file1.Split('\t').Select(line => rgx.Replace(line, ""))).Trim();
				}
				if (id1_el != null)
				{
					string id1_text = id1_el.InnerText;
					// Only digits survive, so "ID: 1 234" yields 1234. No digits, or a number too
					// large for int, fails TryParse and leaves a placeholder element with IsValid
					// cleared.
					if (id1_text.Contains(":")) id1_text = McString.Split(id1_text, ":")[1];
					if (int.TryParse(string.Join("", id1_text.Where(c => char.IsDigit(c))), out int value1))
						Element1 = new NawisElement(file1, value1);
					else
					{
						Element1 = new NawisElement("-1", -1);
						IsValid = false;
					}
				}
				else
				{
					Element1 = new NawisElement("-1", -1);
					IsValid = false;
				}

				// Repeats the element-1 steps for the second element's cells.
				List<HtmlNode> elem2 = ChildrenAll.Where(y => y.HasClass("элемент2Содержимое")).ToList();
				HtmlNode id2_el = elem2.Where(y => y.Elements("i").Count() > 0).Where(y => y.Element("i").InnerText.StartsWith("ID")).FirstOrDefault();
				HtmlNode file2_el = elem2.Where(y => y.Elements("i").Count() == 0).Where(x => x.InnerText.StartsWith("Файл") && x.InnerText.Contains(".rvt")).FirstOrDefault();
				string file2 = "";
				if (file2_el != null)
				{
					Regex rgx = new Regex(@"\p{C}+");
					file2 = string.Join("\n", McString.Split(McString.Split(file2_el.InnerText, "&gt;")[2], " :")[0].Split('\n').Select(line => rgx.Replace(line, "")));
					file2 = string.Join("\t", file2.Split('\t').Select(line => rgx.Replace(line, ""))).Trim();
				}
				if (id2_el != null)
				{
					string id2_text = id2_el.InnerText;
					if (id2_text.Contains(":")) id2_text = McString.Split(id2_text, ":")[1];
					if (int.TryParse(string.Join("", id2_text.Where(c => char.IsDigit(c))), out int value2))
						Element2 = new NawisElement(file2, value2);
					else
					{
						Element2 = new NawisElement("-1", -1);
						IsValid = false;
					}
				}
				else
				{
					Element2 = new NawisElement("-1", -1);
					IsValid = false;
				}
			}
			catch
			{
				IsValid = false;
			}
		}
	}
	public class Clashes
	{
		/// <summary>
		/// Each comma part's value after the colon goes through McString.ToWin, is parsed, and is
		/// multiplied by 1000 before ToFt, so 1.5 enters ToFt as 1500. Only the first three parts
		/// are used. Any failure, including fewer than three parts, returns null, which ClashResult
		/// treats as invalid.
		/// </summary>
		public static XYZ GetPoint(string navis_xyz)
		{
			try
			{
				List<double> xyz = McString.Split(navis_xyz, ",").Select(x => CaltatraConverter.ToFt(double.Parse(McString.ToWin(McString.Split(x, ":")[1])) * 1000)).ToList();
				return new XYZ(xyz[0], xyz[1], xyz[2]);
			}
			catch { }
			return null;
		}
		public static IEnumerable<ClashResult> Get(string path_html_file)
		{
			// Needs a table with class mainTable. Its header rows feed one NawisPropertyIndex that
			// every row shares.
			HtmlNode node_base = McHtml.GetDocument(path_html_file).DocumentNode.SelectSingleNode("//table[@class='mainTable']");
			NawisPropertyIndex props = new NawisPropertyIndex(node_base);
			// Only direct children of the table are read. Content rows come first in the results,
			// then childRow and childRowLast rows, so child rows are not placed next to their
			// parents.
			List<HtmlNode> rows = node_base.ChildNodes.Where(x => x.HasClass("contentRow")).ToList();
			List<HtmlNode> rows_child = node_base.ChildNodes.Where(x => x.HasClass("childRow")).ToList();
			rows_child.AddRange(node_base.ChildNodes.Where(x => x.HasClass("childRowLast")));
			List<ClashResult> results = rows.Select(x => new ClashResult(x, ClashType.Content, props)).ToList();
			results.AddRange(rows_child.Select(x => new ClashResult(x, ClashType.ChildRow, props)));
			// Invalid rows are dropped silently, so an empty result can mean no row parsed
			// completely.
			return results.Where(x => x.IsValid).ToList();
		}
	}
}
