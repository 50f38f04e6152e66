/*
 * Reduces one parameter to its name, definition type, a raw value and its built-in id, and picks
 * how to read the value from the parameter's storage type.
 */
using Autodesk.Revit.DB;
using System;
using Newtonsoft.Json;

namespace Quavevia.Revit.DB {
  public class JsParameter {
    public string Name { get; set;}
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ParameterType ParameterType { get; set; }
    public object Value {get; set;}    
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public BuiltInParameter BuiltInParameter { get; set; }
    public JsParameter(Element el, Parameter par) {
      Name = par.Definition.Name;
      // Doubles stay in Revit's internal units, element ids become their integer value (-1 when
      // unset), and string or empty storage goes through GetAsValueString.
      if(par.StorageType == StorageType.Double) {
        Value = par.AsDouble();
      } else if(par.StorageType == StorageType.Integer) {
        Value = par.AsInteger();
      } else if(par.StorageType == StorageType.ElementId) {
        Value = par.AsElementId().IntegerValue;
      } else {
        Value = par.GetAsValueString("");
      }
      ParameterType = par.Definition.ParameterType;

      // Only internal definitions carry a built-in id; any other definition is marked INVALID.
      if(par.Definition is InternalDefinition definition) {
        BuiltInParameter = definition.BuiltInParameter;
      } else {
        BuiltInParameter = BuiltInParameter.INVALID;
      }
    }
    
  }
}
