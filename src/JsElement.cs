/*
 * Builds a JSON-ready snapshot of one Revit element out of an McElement. When the McElement has a
 * link instance, the linked element (RevitLinkRef) is read; otherwise RevitElement is read. The
 * constructor copies identity, category, a filtered parameter list, the type, phase and level ids,
 * the location and the solid into settable properties. Newtonsoft.Json then writes these out, with
 * BuiltInCategory written as its enum name. McJson.ExportElements makes one of these per element
 * and can leave out properties by their JSON name.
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
using Autodesk.Revit.DB.Analysis;
using Microsoft.CSharp;
using Quavevia.Forge;
using Quavevia.Revit.Proc;
using Quavevia.Revit.UI;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Wrapper class for Revit's DB.<see cref="Autodesk.Revit.DB.Element"/>.
    /// </summary>
    public class JsElement
    {
        private readonly ElementId revitLinkInstance;

        //Javascript object serializable.
        public string Type { get; set; }
        public int Id { get; set; }
        public ElementId RevitLinkInstance { get { return revitLinkInstance; } }
        public string Name { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public BuiltInCategory BuiltInCategory { get; set; }
        public string Category { get; set; }
        public JsLocation Location { get; set; }
        public List<JsParameter> Parameters { get; set; }
        public JsElementId ElementTypeId { get; set; }
        public JsElementId CreatedPhaseId { get; set; }
        public JsElementId DemolishedPhaseId { get; set; }
        public JsElementId Level { get; set; }
        public JsSolid Solid { get; set; }

        public JsElement(McElement mcelem)
        {
            Element elem = mcelem.RevitLinkInstance != null ? mcelem.RevitLinkRef : mcelem.RevitElement;
            revitLinkInstance = mcelem.RevitLinkInstance != null ? mcelem.RevitLinkInstance.Id : null;
            Type = elem.GetType().Name;
            Id = elem.Id.IntegerValue;
            Name = elem.Name;
            // The category id's integer is cast straight to the enum, so the element must have a
            // non-null Category or this line throws.
            BuiltInCategory = (BuiltInCategory)elem.Category.Id.IntegerValue;
            Category = elem.Category.Name;
            Parameters = new List<JsParameter>() { };
            // The list keeps the parameters in the order elem.Parameters yields them. Parameters
            // whose id is listed in McJson.defaultParameters are also skipped.
            foreach (Parameter par in elem.Parameters)
            {
                //exclude parameters which definition contains '-'
                if (par.Definition.Name.Contains("-"))
                    continue;
                if (!defaultParameters.Contains(par.Id.IntegerValue))
                    Parameters.Add(new JsParameter(elem, par));
            }
            ElementTypeId = new JsElementId(elem.GetTypeId());
            CreatedPhaseId = new JsElementId(elem.CreatedPhaseId);
            DemolishedPhaseId = new JsElementId(elem.DemolishedPhaseId);
            Level = new JsElementId(elem.GetLevel());
            Location = new JsLocation(elem.Location);
            // Solid stays null when the McElement carries no solid, and the JSON then holds null
            // for it.
            Solid = mcelem.Solid.Solid!=null ? new JsSolid(mcelem.Solid.Solid, mcelem) : null;
        }
    }
}
