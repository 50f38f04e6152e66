/*
 * Converts Revit data to and from JSON files. ExportElements wraps each Element in McElement and
 * then JsElement, and writes them as one compact array. Before writing, it hides the property
 * names the caller lists by registering them on a contract resolver keyed by JsElement. ExportRows
 * writes rows through McRow.ToJson, and ImportToRows reads such an array back into McRow objects.
 * The two resolver classes let Newtonsoft.Json hide or rename properties while it builds
 * contracts.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.IO;
using System.Linq;
using System.Reflection;

using Autodesk.Revit.DB;

using Quavevia.Revit.UI;

using Quavevia.Revit.Proc;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Class which contains code execution.
    /// There is need of constructing JSON objects from buit-in classes in Revit
    /// in order to communicate with spider app.
    /// </summary>
    public static class McJson
    {
        /// <summary>
        /// Exports the elements by list of strings to a JSON format in a file.
        /// </summary>
        /// <param name="lst_object">List which contains elements.</param>
        /// <param name="path_file">Path to file.</param>
        /// <param name="exclude_properties">List of strings specifing properties to exclude from json</param>
        public static void ExportElements(this List<Element> lst_object, string path_file, List<string> exclude_properties)
        {
            // The StreamWriter opens the file for overwrite. The elements are converted only after
            // the file is opened, so an exception during conversion leaves it empty.
            using (StreamWriter sw = new StreamWriter(path_file))
            {
                // Each element get separated.
                List<JsElement> elements = lst_object.Select(a => new JsElement(new McElement(a))).ToList();

                // Property renaming and ignoring settings for JSON output.
                PropertyRenameAndIgnoreSerializerContractResolver jsonResolver = new PropertyRenameAndIgnoreSerializerContractResolver();

                // Ignore all properties which arae specified from UI.
                foreach (string s in exclude_properties)
                {
                    // Ignores are keyed by typeof(JsElement), and CreateProperty matches on the
                    // declaring type. Excluding "Name" therefore hides JsElement.Name but not the
                    // Name inside each JsParameter. Matching is case-sensitive.
                    jsonResolver.IgnoreProperty(typeof(JsElement), s);
                }

                // Setting up the JSON serializer settings.
                JsonSerializerSettings jss = new JsonSerializerSettings();
                // Formatting.None writes the whole array on one line, and WriteLine then adds a
                // trailing newline.
                jss.Formatting = Formatting.None;
                jss.ContractResolver = jsonResolver;
                var jsonString = JsonConvert.SerializeObject(elements, jss);

                sw.WriteLine(jsonString); // Write the serialized array to the active writer (file)
                sw.Close();
                sw.Dispose();
            }
        }
        
        /// <summary>
        /// Shorthand for exporting a list of McRow to a JSON format in a file.
        /// </summary>
        /// <param name="lst_rows">List which contains rows.</param>
        /// <param name="path_file">Path to file.</param>
        public static void ExportRows(List<McRow> lst_rows, string path_file)
        {
            using(StreamWriter writer = new StreamWriter(path_file))
            {
                JArray json_arr = new JArray();

                // Add each row into the array.
                foreach(McRow r in lst_rows)
                {
                    json_arr.Add(r.ToJson());
                }

                // JArray.ToString() uses indented formatting, so row files are multi-line, unlike
                // element exports.
                writer.WriteLine(json_arr.ToString());
                
                writer.Close();
                writer.Dispose();
            }
        }

        /// <summary>
        /// Creates a McRow from the json file on disk.
        /// </summary>
        /// <param name="path_file">Path to file.</param>
        /// <returns></returns>
        public static List<McRow> ImportToRows(string path_file)
        {
            // Read file at specified path.
            string json_data = File.ReadAllText(path_file);

            // Parse the raw string as an array.
            JArray json_arr = JArray.Parse(json_data);

            // Initialise new instance of return result.
            List<McRow> ret = new List<McRow>();
            
            // Add each McRow of the array to the return result.
            foreach(JObject json_obj in json_arr)
            {
                // Each array item must be a JSON object, or the foreach cast throws
                // InvalidCastException. An empty array gives an empty list.
                ret.Add(json_obj.ToObject<McRow>());
            }
            
            return ret;
        }

      
        /// <summary>
        /// Resolver which exludes ignore and rename attributes.
        /// </summary>
        public class PropertyRenameAndIgnoreSerializerContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// _ignores maps a declaring type to the JSON property names to hide. _renames maps a
            /// declaring type to pairs of old and new property names.
            /// </summary>
            private readonly Dictionary<Type, HashSet<string>> _ignores;
            private readonly Dictionary<Type, Dictionary<string, string>> _renames;

            public PropertyRenameAndIgnoreSerializerContractResolver()
            {
                _ignores = new Dictionary<Type, HashSet<string>>();
                _renames = new Dictionary<Type, Dictionary<string, string>>();
            }

            /// <summary>
            /// Add element to ignore dictionary
            /// </summary>
            /// <param name="type"></param>
            /// <param name="jsonPropertyNames"></param>
            public void IgnoreProperty(Type type, params string[] jsonPropertyNames)
            {
                // Missing entries are created on first use. Duplicate names collapse in the
                // HashSet.
                if (!_ignores.ContainsKey(type))
                    _ignores[type] = new HashSet<string>();

                foreach (var prop in jsonPropertyNames)
                    _ignores[type].Add(prop);
            }
            /// <summary>
            /// Add element to rename dictionary
            /// </summary>
            /// <param name="type"></param>
            /// <param name="propertyName"></param>
            /// <param name="newJsonPropertyName"></param>
            public void RenameProperty(Type type, string propertyName, string newJsonPropertyName)
            {
                if (!_renames.ContainsKey(type))
                    _renames[type] = new Dictionary<string, string>();

                // Renaming the same property again replaces the earlier new name.
                _renames[type][propertyName] = newJsonPropertyName;
            }

            /// <summary>
            /// Checking for property if existing in ignore, rename dictionary
            /// </summary>
            /// <param name="member"></param>
            /// <param name="memberSerialization"></param>
            /// <returns></returns>
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                // DefaultContractResolver caches contracts per instance, so all ignores and
                // renames must be registered before this resolver first serializes a type.
                // ExportElements meets this by building a fresh resolver on each call.
                var prop = base.CreateProperty(member, memberSerialization);

                // The ignore check runs before the rename, so ignores must use the original
                // property name. The property stays in the contract but is never written.
                if (IsIgnored(prop.DeclaringType, prop.PropertyName)) 
                    prop.ShouldSerialize = _ => false;

                string newJsonPropertyName;
                if (IsRenamed(prop.DeclaringType, prop.PropertyName, out newJsonPropertyName))
                    prop.PropertyName = newJsonPropertyName;


                return prop;
            }

            private bool IsIgnored(Type type, string jsonPropertyName)
            {
                return _ignores.ContainsKey(type) && _ignores[type].Contains(jsonPropertyName);
            }

            private bool IsRenamed(Type type, string jsonPropertyName, out string newJsonPropertyName)
            {
                Dictionary<string, string> renames;

                // The out value is set to null whenever either the type or the property has no
                // rename.
                if (!_renames.TryGetValue(type, out renames) || !renames.TryGetValue(jsonPropertyName, out newJsonPropertyName))
                {
                    newJsonPropertyName = null;
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Ignore property resolver.
        /// </summary>
        public class IgnorePropertiesResolver : DefaultContractResolver
        {
            /// <summary>
            /// Unlike the resolver above, this one matches by name alone on every type. For
            /// example, "Name" would hide Name on both elements and their parameters.
            /// </summary>
            private readonly HashSet<string> props;
            public IgnorePropertiesResolver(IEnumerable<string> propNamesToIgnore)
            {
                props = new HashSet<string>(propNamesToIgnore);
            }

            protected override JsonProperty CreateProperty(
                          System.Reflection.MemberInfo member,
                          MemberSerialization memberSerialization)
            {
                JsonProperty property =
                          base.CreateProperty(member, memberSerialization);
                if (this.props.Contains(property.PropertyName))
                {
                    property.ShouldSerialize = instance => { return false; };
                }
                return property;
            }
        }
    }
}
