// Stand-in for the Revit 2022 host API: adaptive component instances placed on reference points of their own. Written for this project; not the host's code.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public static partial class AdaptiveComponentInstanceUtils
{
    // One placement point an instance (the stand-in's adaptive families have one), at the origin until moved.
    public static FamilyInstance CreateAdaptiveComponentInstance(Document doc, FamilySymbol familySymbol)
    {
        var point = doc.AddElement(new ReferencePoint(), BuiltInCategory.OST_ReferencePoints);
        var fi = doc.Create.NewFamilyInstance(XYZ.Zero, familySymbol, null, Structure.StructuralType.NonStructural);
        fi.placementPoints.Add(point);
        return fi;
    }
    public static IList<ElementId> GetInstancePlacementPointElementRefIds(FamilyInstance instance) => instance.placementPoints.Select(p => p.Id).ToList();
}

public partial class FamilyInstance
{
    internal readonly List<ReferencePoint> placementPoints = new List<ReferencePoint>();
}

public partial class ReferencePoint
{
    // The adaptive instances placed on this point depend on it.
    public override ICollection<ElementId> GetDependentElements(ElementFilter filter) =>
        base.GetDependentElements(filter).Concat(Document.AllElements.OfType<FamilyInstance>().Where(f => f.placementPoints.Contains(this) && (filter == null || filter.PassesFilter(f))).Select(f => f.Id)).ToList();
}
