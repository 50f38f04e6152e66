/*
 * Snapshots a Revit material as its integer id, its name and every parameter in the material's
 * ordered list, each read through JsParameter.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB {
  public class JsMaterial {
    public int Id { get; set; }
    public string Name {get; set;}
    public List<JsParameter> Parameters { get; set; }
    public JsMaterial(Material mat) {
      Id = mat.Id.IntegerValue;
      Name = mat.Name;
      Parameters = mat.GetOrderedParameters().ToList().Select(x => new JsParameter(mat, x)).ToList();
    }
  }
}
