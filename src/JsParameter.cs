/*
 * Turns one Revit Parameter into a name, data type, built-in id and a plain value. JsElement and
 * JsElementType build these for their parameter lists.
 */
using System;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;



using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using static Quavevia.Revit.DB.McJson;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Wrapper class for Revit's DB.<see cref="Autodesk.Revit.DB.Parameter"/>.
    /// </summary>
    public class JsParameter
    {
        public string Name { get; set; }
        public ForgeTypeId ParameterType { get; set; }
        public object Value { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public BuiltInParameter BuiltInParameter { get; set; }

        public JsParameter(Element el, Parameter par)
        {
            Name = par.Definition.Name;
            ParameterType = par.Definition.GetDataType();
            // A definition id at or above startJSBuiltinIdx is cast directly to BuiltInParameter.
            // Any lower id falls back to the definition's own BuiltInParameter.
            BuiltInParameter = par.Definition.Id.IntegerValue>=startJSBuiltinIdx ? (BuiltInParameter)par.Definition.Id.IntegerValue : ((InternalDefinition)par.Definition).BuiltInParameter;
            // Doubles and integers are stored as AsValueString display text, element ids as their
            // integer, and strings as AsString. StorageType.None leaves Value null, so the JSON
            // shows null for it.
            switch (par.StorageType)
            {
                case StorageType.Double:
                    Value = par.AsValueString();
                    break;
                case StorageType.ElementId:
                    Value = par.AsElementId().IntegerValue;
                    break;
                case StorageType.Integer:
                    Value = par.AsValueString();
                    break;
                case StorageType.None:
                    break;
                case StorageType.String:
                    Value = par.AsString();
                    break;
            }
        }
    }
}
