/*
 * Builds a serializable snapshot of a Revit ElementType. It copies the type's class name, id, name
 * and category, plus the same filtered parameter list that JsElement builds: names containing '-'
 * and ids in defaultParameters are dropped. Id has only a getter over a readonly field, which
 * Newtonsoft.Json still writes out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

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
    /// Wrapper class for Revit's DB.<see cref="Autodesk.Revit.DB.ElementType"/>.
    /// </summary>
    public class JsElementType
    {
        private readonly int id;

        public string Type { get; set; }
        public int Id { get { return id; } }
        public string Name { get; set; }
        public List<JsParameter> Parameters { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public BuiltInCategory BuiltInCategory { get; set; }
        public string Category { get; set; }

        public JsElementType(ElementType eltype)
        {
            // The as-cast targets the parameter's own type, so elem is the same object as eltype.
            var elem = eltype as ElementType;
            Type = elem.GetType().Name;
            id = elem.Id.IntegerValue;
            Name = elem.Name;
            // The element type must have a non-null Category, or reading its Id here throws.
            BuiltInCategory = (BuiltInCategory)elem.Category.Id.IntegerValue;
            Category = elem.Category.Name;
            Parameters = new List<JsParameter>() { };
            foreach (Parameter par in elem.Parameters)
            {
                //exclude parameters which definition contains '-'
                if (par.Definition.Name.Contains("-"))
                    continue;
                if (!defaultParameters.Contains(par.Id.IntegerValue))
                    Parameters.Add(new JsParameter(elem, par));
            }
        }
    }
}
