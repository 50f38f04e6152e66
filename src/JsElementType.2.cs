/*
 * Captures an element type for export: its runtime class name, id, name, ordered parameters and
 * category; instances are gathered in a shared list that the exporter writes after the elements.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System;
using Newtonsoft.Json;

namespace Quavevia.Revit.DB {
  public class JsElementType {
    public string Type { get; set; }
    /// <summary>
    /// Has no setter, but Json.NET still writes it on export.
    /// </summary>
    public int Id {get;}
    public string Name {get; set;}
    public List<JsParameter> Parameters { get; set; }
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public BuiltInCategory BuiltInCategory { get; set; }
    public string Category { get; set; }
    public JsElementType(ElementType eltype) {
      Type = eltype.GetType().Name;
      Id = eltype.Id.IntegerValue;
      Name = eltype.Name;
      Parameters = eltype.GetOrderedParameters().ToList().Select(x => new JsParameter(eltype, x)).ToList();
      BuiltInCategory = eltype.BuiltCategory();
      Category = eltype.Category.Name;
    }
  }
}
