/*
 * Converts one element, possibly from a linked model, into a plain object tree for JSON export.
 * JsElement reads the id, name, category, parameters, phases, level, location and solid. It also
 * adds the element's type and level to the shared JsUtils lists, deduplicated by name, so the
 * exporter can write each of them once after all elements. JsElementId reduces any referenced
 * element to its id and name.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System;
using Newtonsoft.Json;

namespace Quavevia.Revit.DB {
  public class JsElementId {
    public int Id { get; set; }
    public string Name { get; set; }
    public JsElementId(Element elem) {
      Id = elem.Id.IntegerValue;
      Name = elem.Name;
    }
  }
  public class JsLocation {
    public JsCurve Curve {get; set;}
    public JsCurveLoop CurveLoop { get; set; }
    public JsXYZ Point { get; set; }
    public JsLocation(McElement mcelem) {        
      Element elem = mcelem.Element;
      RevitLinkInstance parent = mcelem.LinkElement;
      // At most one of Curve, Point or CurveLoop is set; the others stay null.
      if(elem.Location is LocationCurve) {
        Curve = new JsCurve(mcelem.BaseCurve());
      } else if(elem.Location is LocationPoint) {
        XYZ pt = mcelem.Element.GetLocationPoint();
        // For a linked element, the point is passed through Transform with the link instance; a
        // host element keeps the point as read.
        if(parent != null) pt = pt.Transform(mcelem.LinkElement);
        Point = pt.ToJs();
      } else {
        // Elements with neither a curve nor a point location try a curve loop, and any exception
        // is swallowed, so such an element can end up with all three location fields null.
        try{
          CurveLoop = new JsCurveLoop(mcelem.BaseCurveLoop());
        } catch {

        }
      }
    }
  }
  public class JsLevel {
    public string Type { get; set; }
    public int Id {get; set;}
    public string Name { get; set; }
    public double Elevation { get; set; }
    public double ProjectElevation { get; set; }
    public JsLevel(Level level) {
      Elevation = level.Elevation;
      ProjectElevation = level.ProjectElevation;
      Name = level.Name;
      Id = level.Id.IntegerValue;
    }
  }
  public class JsElement {
    public string Type {get; set;}
    public int Id {get; set;}
    /// <summary>
    /// Has no setter and is only assigned for linked elements; it holds the link instance's
    /// ElementId object, not an integer.
    /// </summary>
    public ElementId RevitLinkInstance {
      get;
    }
    public string Name {get; set;}
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public BuiltInCategory BuiltInCategory { get; set;}
    public string Category { get; set; }
    public JsLocation Location { get; set; }
    public List<JsParameter> Parameters { get; set; }
    public JsElementId ElementTypeId {get; set;}
    public JsElementId CreatedPhaseId {get; set;}
    public JsElementId DemolishedPhaseId {get; set;}
    public JsElementId Level {get; set;}
    public JsSolid Solid { get; set; }
    public JsElement(McElement mcelem) {
      Type = mcelem.Element.GetType().Name;
      Element elem = mcelem.Element;      
      Document doc = elem.Document;      
      
      Id = mcelem.Element.Id.IntegerValue;
      if(mcelem.LinkElement != null) RevitLinkInstance = mcelem.LinkElement.Id;
      Name = elem.Name;
      Parameters = elem.GetOrderedParameters().ToList().Select(x => new JsParameter(elem, x)).ToList();
      BuiltInCategory = elem.BuiltCategory();
      Category = elem.Category.Name;
      

      if(elem.GetTypeId() != ElementId.InvalidElementId) { 
        ElementType type = elem.GetTypeElement();
        ElementTypeId = new JsElementId(type);
        // Deduplication is by type name only, so a later type that shares a name with a listed one
        // is referenced by id but never added to the list.
        if(JsUtils.lst_JsElementType.FirstOrDefault(x => x.Name.Equals(type.Name)) == null ) {
          JsUtils.lst_JsElementType.Add(new JsElementType(type));
        }
      }

      if(elem.CreatedPhaseId != ElementId.InvalidElementId) {
        CreatedPhaseId = new JsElementId(doc.GetElement(elem.CreatedPhaseId));
      }

      if(elem.DemolishedPhaseId != ElementId.InvalidElementId) {
        DemolishedPhaseId = new JsElementId(doc.GetElement(elem.DemolishedPhaseId));
      }
      if(elem.GetLevel() != null) {
        Level level = elem.GetLevel();
        Level = new JsElementId(level);
        // Levels follow the same name-only rule: the first level seen with a given name is the one
        // kept.
        if(JsUtils.lst_JsLevel.FirstOrDefault(x => x.Name.Equals(level.Name)) == null ) {
          JsUtils.lst_JsLevel.Add(new JsLevel(level));
        }
      }      

      Location = new JsLocation(mcelem);

      Solid s = mcelem.GetSolid();
      // Solid stays null when the element's solid is not valid.
      if(s.IsValid()) {
        Solid = new JsSolid(s, mcelem);
      }
    }   


  }
}
