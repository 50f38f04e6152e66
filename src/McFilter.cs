/*
 * Reads saved filter definitions from Revit extensible storage in the active document and turns
 * each one into an McFilter. Get calls GetDictionary, which finds the per-user DataStorage through
 * GetDataBase and reads one string dictionary field from its entity. The string constructor then
 * parses each key into properties and each value into Values. Any missing storage, schema or field
 * data gives an empty result rather than null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Media;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Filter stored in Revit Document.
    /// </summary>
    public class McFilter
    {
        #region POPERTIES

        /// <summary>
        /// The Name of Filter.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Comments of Filter.
        /// </summary>
        public string ToolTip { get; set; }
        /// <summary>
        /// Group of Filter.
        /// </summary>
        public string Group { get; set; }
        /// <summary>
        /// GUID of Filter.
        /// </summary>
        public string Guid { get; set; }
        public bool IsCommenting { get; set; }
        public string Date { get; set; }
        public string Category { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Parameter in Revit.
        /// </summary>
        public string Props { get; set; }
        /// <summary>
        /// Property Values
        /// </summary>
        public List<string> Values { get; set; }
        /// <summary>
        /// Unique ID of Document.
        /// </summary>
        public string DocumentTitle { get; set; }
        public string DocIdTitle { get; set; }
        public string FilterExternal { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }

        #endregion
        #region CONSTRUCTOR
        /// <summary>
        /// The key is split on the arrow separator into segments such as "Group{Walls}". Splitting
        /// that segment on '{' and '}' gives "Group", "Walls" and "", and index 1, "Walls", becomes
        /// the Group. Properties with no matching segment keep the defaults set below. Name and
        /// Props have no default and stay null.
        /// </summary>
        public McFilter(string key, string value)
        {
            List<string> proterty = key.Split(new string[] { "➜" }, StringSplitOptions.None).ToList();

            string date = "";
            Date = "";
            Group = "Temp";
            Category = "";
            Type = "";
            ToolTip = "";
            DocIdTitle = "";
            FilterExternal = "No";
            // A fresh random GUID is only a fallback; a GUID{...} segment in the key overwrites
            // it.
            Guid = System.Guid.NewGuid().ToString();
            DocumentTitle = McDocument.ActiveDocument.UniqueGuid();
            IsCommenting = false;

            foreach (string pro in proterty)
            {
                // The branches are tested in this order and the first Contains match wins, so each
                // segment sets at most one property. A segment with no braces makes index 1 throw.
                // IsCommenting throws when its text is not a valid bool.
                if (pro.Contains("DateTime{")) { date = pro.Split('{', '}')[1]; Date = date; }
                else if (pro.Contains("Group{")) Group = pro.Split('{', '}')[1];
                else if (pro.Contains("GUID{")) Guid = pro.Split('{', '}')[1];
                else if (pro.Contains("IsCommenting{")) IsCommenting = bool.Parse(pro.Split('{', '}')[1]);
                else if (pro.Contains("Name{")) Name = pro.Split('{', '}')[1];
                else if (pro.Contains("CATEGORY{")) Category = pro.Split('{', '}')[1];
                else if (pro.Contains("TYPE{")) Type = pro.Split('{', '}')[1];
                else if (pro.Contains("Comments{")) ToolTip = pro.Split('{', '}')[1];
                else if (pro.Contains("PARS{")) Props = pro.Split('{', '}')[1];

                else if (pro.Contains("DocIdTitle{")) DocIdTitle = pro.Split('{', '}')[1];
                else if (pro.Contains("DocumentTitle{")) DocumentTitle = pro.Split('{', '}')[1];
                else if (pro.Contains("FilterExternal{")) FilterExternal = pro.Split('{', '}')[1];

                // Split always returns at least one segment, so the loop runs at least once and
                // Values is always taken from value.
                Values = value.ToListText();
            }
        }
        public McFilter()
        {
        }
        #endregion


        #region STATIC METHODS
        /// <summary>
        /// Copies every property into a new instance. The Values list and the images are shared by
        /// reference, not duplicated.
        /// </summary>
        public static McFilter McFilterConvert(McFilter filter)
        {
            return new McFilter()
            {
                Category = filter.Category,
                Date = filter.Date,
                DocIdTitle = filter.DocIdTitle,
                DocumentTitle = filter.DocumentTitle,
                FilterExternal = filter.FilterExternal,
                Group = filter.Group,
                Guid = filter.Guid,
                Image = filter.Image,
                IsCommenting = filter.IsCommenting,
                LargeImage = filter.LargeImage,
                Name = filter.Name,
                Props = filter.Props,
                ToolTip = filter.ToolTip,
                Type = filter.Type,
                Values = filter.Values
            };
        }
        /// <summary>
        /// Finds the DataStorage named "QuaveviaDataBase_" followed by the current Revit user name,
        /// so each user reads their own store. Returns null when no such element exists.
        /// </summary>
        static DataStorage GetDataBase()
        {
            string dbname = "QuaveviaDataBase";
            dbname += "_" + McDocument.ActiveDocument.Application.Username;

            return new FilteredElementCollector(McDocument.ActiveDocument)
                .OfClass(typeof(DataStorage))
                .Where(e => dbname.Equals((e as DataStorage).Name))
                .FirstOrDefault() as DataStorage;
        }
        /// <summary>
        /// Returns an empty dictionary when the storage element is missing, when the schema with
        /// the GUID from McString.GetGuid is not loaded, when reading the field throws, or when the
        /// read gives null. Callers therefore never receive null.
        /// </summary>
        static IDictionary<string, string> GetDictionary(string PropertyName)
        {
            DataStorage Datastorage = GetDataBase();
            Guid g = McString.GetGuid("Quavevia_ExtensibleStorageMc_Filters");
            Schema schema;

            if (Datastorage != null && (schema = Schema.Lookup(g)) != null)
            {
                //Get a particular field by its name
                Field f = schema.GetField(PropertyName);

                //Get the entity
                Entity e = Datastorage.GetEntity(schema);
                IDictionary<string, string> mlist = new Dictionary<string, string>();

                try
                {
                    mlist = e.Get<IDictionary<string, string>>(f);
                }
                catch { }


                if (mlist != null) return mlist;
                else return new Dictionary<string, string>();
            }

            return new Dictionary<string, string>();
        }
        /// <summary>
        /// Each entry of the "Property1" field becomes one filter, so an absent store gives an
        /// empty list.
        /// </summary>
        public static IEnumerable<McFilter> Get()
        {

            List<McFilter> XXX = new List<McFilter>();
            foreach (KeyValuePair<string, string> kv in GetDictionary("Property1"))
            {
                McFilter month = new McFilter(kv.Key, kv.Value);
                XXX.Add(month);
            }
            return XXX;

        }
        #endregion


    }
}
