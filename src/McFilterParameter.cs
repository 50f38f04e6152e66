/*
 * Parses and builds filter records that are stored as delimited text. ToSubListText splits
 * '∘'-separated parameter lines for McFilterParameter. QuaveviaFilter has three constructors. The
 * first builds a filter from explicit fields and collects linked-element identifiers from its
 * values. The second reads a "➜"-separated key of tagged segments. The third creates an external
 * commenting filter around one guid. Every constructor assigns a fresh random Guid and takes
 * DocumentTitle from the active document. The key constructor can replace both from its segments.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Quavevia.Revit.DB
{
    internal static class CaltatraFilterParameter
    {
        /// <summary>
        /// Splits on '∘'. An empty string gives an empty list, not a list that holds one empty
        /// item.
        /// </summary>
        public static List<string> ToSubListText(this string str_lst)
        {
            if (str_lst != "")
            {
                return str_lst.Split(new char[] { '∘' }).ToList().ToList();
            }

            return new List<string>();
        }

        public static class Filters
        {
            /// <summary>
            /// Temp is the starting group for the key and external-guid constructors, and it is
            /// stored as its name string.
            /// </summary>
            public enum GroupType
            {
                Temp,
                Commenting,
                McFl_New,
                McFl_Save,
                McFl_Alert,
                McFl_Archive,
                McFl_Filter,
                McFl_External,
                Delete,
                Other
            }
        }
    }

    public class McFilterParameter
    {
        public ParameterHost Host { get; set; }

        public string Name { get; set; }

        public string ToolTip { get; set; }

        public McFilterParameter(string _Name, ParameterHost _Host, string _ToolTip)
        {
            Host = _Host;
            Name = _Name;
            ToolTip = _ToolTip;
        }

        /// <summary>
        /// Expects name∘host∘tooltip, where host must be a ParameterHost member name. Any failure
        /// is swallowed. A bad host leaves all three properties unset, while a missing tooltip part
        /// leaves Host and Name set and ToolTip null.
        /// </summary>
        public McFilterParameter(string line)
        {
            try
            {
                var lst = line.ToSubListText();
                Host = (ParameterHost)Enum.Parse(typeof(ParameterHost), lst[1]);
                Name = lst[0];
                ToolTip = lst[2];
            }
            catch
            {

            }
        }
    }

    public class QuaveviaFilter
    {
        public string Name { get; set; }
        public string ToolTip { get; set; }
        public string Group { get; set; }
        public string Guid { get; set; }
        public bool IsCommenting { get; set; }
        public string Date { get; set; }
        public string Category { get; set; }
        public string Type { get; set; }
        public string Props { get; set; }
        public List<string> Values { get; set; }
        public string DocumentTitle { get; set; }
        public string DocIdTitle { get; set; }
        public string FilterExternal { get; set; }
        public bool IsParameterFilterElement { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
        public bool UseParameter { get; set; }

        public QuaveviaFilter(string name, string group, string type, string tooltip, string values)
        {
            // Parameter filter elements are recognised by the marker text anywhere in the raw
            // values string.
            IsParameterFilterElement = values.Contains("ParameterFilterElement:");
            IsCommenting = false;
            Name = name;
            Date = DateTime.Now.ToString();
            Group = group;
            Category = "";
            Type = "";
            ToolTip = tooltip;
            DocIdTitle = "";
            UseParameter = false;
            FilterExternal = "No";

            DocumentTitle = CaltatraDocument.UniqueGuid(McDocument.ActiveDocument);

            Values = CaltatraMath.ToListText(values);

            // Adds one "linkId|linkDocumentGuid" entry per distinct linked element referenced by
            // the values. Values with no link element add nothing. For example, two values that
            // point into link element 123 give a single entry.
            DocIdTitle = CaltatraMath.JoinList(Values
                .Select(x => x.ToMc().LinkElement != null ?
                $"{x.ToMc().LinkElement.Id.IntegerValue}|{CaltatraDocument.UniqueGuid(x.ToMc().LinkElement.GetLinkDocument())}" :
                "").Where(x => x != "").Distinct().ToList());


            Guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Parses a key made of "➜"-separated tagged segments such as "Name{Walls}". Name and Props
        /// stay null when their segment is absent.
        /// </summary>
        public QuaveviaFilter(string key, string value)
        {
            var lst1 = key.Split(new string[] { "➜" }, StringSplitOptions.None).ToList();
            string sdt = "";
            Date = "";
            Group = CaltatraFilterParameter.Filters.GroupType.Temp.ToString();
            Category = "";
            Type = "";
            ToolTip = "";
            DocIdTitle = "";
            FilterExternal = "No";
            Guid = System.Guid.NewGuid().ToString();
            DocumentTitle = CaltatraDocument.UniqueGuid(McDocument.ActiveDocument);
            IsCommenting = false;
            UseParameter = false;

            // Each segment is checked against the tags in the order below, and only the first
            // match applies. A segment whose text contains an earlier tag is read as that tag.
            // UseParameter needs only the bare word.
            foreach (var item in lst1)
            {
                if (item.Contains("DateTime{"))
                {
                    // Splitting on braces keeps the text between the first brace and the next one.
                    // "DateTime{x}" gives "x", and a value that has its own braces is cut short.
                    sdt = item.Split(new char[] { '{', '}' })[1];
                    Date = sdt;
                }
                else if (item.Contains("Group{"))
                {
                    Group = item.Split(new char[] { '{', '}' })[1];
                }
                else if (item.Contains("GUID{"))
                {
                    Guid = item.Split(new char[] { '{', '}' })[1];
                }
                else if (item.Contains("IsCommenting{"))
                {
                    // bool.Parse throws on anything other than true or false in any letter case,
                    // and that ends the constructor.
                    IsCommenting = bool.Parse(item.Split(new char[] { '{', '}' })[1]);
                }
                else if (item.Contains("Name{"))
                {
                    Name = item.Split(new char[] { '{', '}' })[1];
                }
                else if (item.Contains("CATEGORY{"))
                {
                    Category = item.Split(new char[] { '{', '}' })[1];
                }
                else if (item.Contains("TYPE{"))
                {
                    Type = item.Split(new char[] { '{', '}' })[1];
                }
                else if (item.Contains("Comments{"))
                {
                    ToolTip = item.Split(new char[] { '{', '}' })[1];
                }
                else if (item.Contains("PARS{"))
                {
                    Props = item.Split(new char[] { '{', '}' })[1];
                }
                else if (item.Contains("DocIdTitle{"))
                {
                    DocIdTitle = item.Split(new char[] { '{', '}' })[1];
                }
                else if (item.Contains("DocumentTitle{"))
                {
                    DocumentTitle = item.Split(new char[] { '{', '}' })[1];
                }
                else if (item.Contains("FilterExternal{"))
                {
                    FilterExternal = item.Split(new char[] { '{', '}' })[1];
                }
                else if (item.Contains("UseParameter"))
                {
                    UseParameter = true;
                }

                // These two values depend only on value, not on the segment. Split always returns
                // at least one segment, so Values is always set.
                IsParameterFilterElement = value.Contains("ParameterFilterElement:");
                Values = CaltatraMath.ToListText(value);
            }
        }

        /// <summary>
        /// Builds a commenting filter marked external ("Yes"). Its only value is the given guid,
        /// and its name is a new random guid.
        /// </summary>
        public QuaveviaFilter(string guidexternal)
        {
            Name = System.Guid.NewGuid().ToString();
            Date = DateTime.Now.ToString();
            Group = CaltatraFilterParameter.Filters.GroupType.Temp.ToString();
            Category = "";
            Type = "";
            ToolTip = "";
            DocIdTitle = "";
            Props = "";
            IsCommenting = true;
            UseParameter = false;
            Guid = System.Guid.NewGuid().ToString();
            DocumentTitle = CaltatraDocument.UniqueGuid(McDocument.ActiveDocument);
            Values = new List<string> { guidexternal };
            FilterExternal = "Yes";
        }
    }
}
