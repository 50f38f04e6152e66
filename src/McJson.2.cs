/*
 * Writes converted elements to an indented JSON file and reads table rows back, with two contract
 * resolvers that drop or rename properties. ExportElements has to convert the elements first,
 * because each JsElement constructor fills the shared type and level lists that are then appended
 * to the same top-level array. The output is one flat array that mixes elements, types, levels and
 * materials, with no serializer type tags to tell them apart.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RDB = Autodesk.Revit.DB;
using System.Reflection;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
namespace Quavevia.Revit.DB {
  public static class McJson {
    public static void ExportElements(this List<Element> lst_object, string path_file, List<string> exclude_properties) {      
      JsonSerializerSettings jsSettings = new JsonSerializerSettings();
      // Symbol writes NaN and infinities as bare JSON symbols instead of failing; null fields,
      // such as unused location kinds, are left out.
      jsSettings.FloatFormatHandling = FloatFormatHandling.Symbol;
      jsSettings.Formatting = Formatting.Indented;
      jsSettings.TypeNameHandling = TypeNameHandling.None;
      jsSettings.NullValueHandling = NullValueHandling.Ignore;
      // Exclusions match JSON property names on every class in the graph, so excluding Parameters
      // drops it from elements, types and materials alike.
      jsSettings.ContractResolver = new IgnorePropertiesResolver(exclude_properties);
      List<object> list = new List<object>();
      JsUtils.lst_JsElementType.Clear(); JsUtils.lst_JsLevel.Clear(); JsUtils.lst_JsMaterial.Clear();
      // AddRange enumerates the lazy Select here, so every element is converted and the JsUtils
      // lists are filled before the next lines read them.
      list.AddRange(lst_object.Select( x => new JsElement(x.ToMc()) ));
      list.AddRange(JsUtils.lst_JsElementType);
      list.AddRange(JsUtils.lst_JsLevel);      
      list.AddRange(JsUtils.lst_JsMaterial);
      var json = Newtonsoft.Json.JsonConvert.SerializeObject(list, jsSettings);
      File.WriteAllText(path_file, json);
    }

    public static void ExportRows(List<McRow> lst_rows, string path_file)
    {
      DefaultContractResolver contractResolver = new DefaultContractResolver();
      JsonSerializerSettings settings = new JsonSerializerSettings();
      settings.FloatFormatHandling = FloatFormatHandling.Symbol;
      settings.TypeNameHandling = TypeNameHandling.None;
      settings.NullValueHandling = NullValueHandling.Ignore;
      settings.ContractResolver = new CamelCasePropertyNamesContractResolver();
      settings.Converters.Add(new JsExtensions.IgnoreUnexpectedArraysConverter(contractResolver));
      var json = JsonConvert.SerializeObject(lst_rows, settings);
      File.WriteAllText(path_file, json);
    }

    public static List<McRow> ImportToRows(string path_file) {
      var json = File.ReadAllText(path_file);
      // Reads the whole file at once, and Json.NET maps each array entry to a McRow by property
      // name.
      return JsonConvert.DeserializeObject<List<McRow>>(json);
    }

    /// <summary>
    /// Holds per-type ignore and rename rules. Both match the exact declaring type, so a property
    /// inherited from a base class must be registered under that base class.
    /// </summary>
    public class PropertyRenameAndIgnoreSerializerContractResolver : DefaultContractResolver
      {
          private readonly Dictionary<Type, HashSet<string>> _ignores;
          private readonly Dictionary<Type, Dictionary<string, string>> _renames;

          public PropertyRenameAndIgnoreSerializerContractResolver()
          {
              _ignores = new Dictionary<Type, HashSet<string>>();
              _renames = new Dictionary<Type, Dictionary<string, string>>();
          }

          public void IgnoreProperty(Type type, params string[] jsonPropertyNames)
          {
              if(!_ignores.ContainsKey(type))
                  _ignores[type] = new HashSet<string>();

              foreach(var prop in jsonPropertyNames)
                  _ignores[type].Add(prop);
          }

          public void RenameProperty(Type type, string propertyName, string newJsonPropertyName)
          {
              if (!_renames.ContainsKey(type))
                  _renames[type] = new Dictionary<string, string>();

              // A later rename of the same property replaces the earlier one.
              _renames[type][propertyName] = newJsonPropertyName;
          }


          protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
          {
              var property = base.CreateProperty(member, memberSerialization);

              // Both checks use the name before renaming, so ignore and rename rules must be keyed
              // by the original JSON name.
              if (IsIgnored(property.DeclaringType, property.PropertyName))
              {
                  property.ShouldSerialize = i => false;
                  property.Ignored = true;
              }

              if (IsRenamed(property.DeclaringType, property.PropertyName, out var newJsonPropertyName))
                  property.PropertyName = newJsonPropertyName;

              return property;
          }

          private bool IsIgnored(Type type, string jsonPropertyName)
          {
              if (!_ignores.ContainsKey(type))
                  return false;

              return _ignores[type].Contains(jsonPropertyName);
          }

          private bool IsRenamed(Type type, string jsonPropertyName, out string newJsonPropertyName)
          {
               if (!_renames.TryGetValue(type, out var renames) || !renames.TryGetValue(jsonPropertyName, out newJsonPropertyName))
              {
                  newJsonPropertyName = null;
                  return false;
              }

              return true;
          }
      }

    public class IgnorePropertiesResolver : DefaultContractResolver {
        private readonly HashSet<string> ignoreProps;
        /// <summary>
        /// A null name list throws here, because HashSet rejects a null source.
        /// </summary>
        public IgnorePropertiesResolver(IEnumerable<string> propNamesToIgnore) {
            this.ignoreProps = new HashSet<string>(propNamesToIgnore);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            // Only ShouldSerialize is set, not Ignored, so the property is skipped on output but
            // still filled during deserialization.
            if (this.ignoreProps.Contains(property.PropertyName))
                property.ShouldSerialize = _ => false;
            return property;
        }
    }
  }
}
