// Stand-in for the Revit 2022 host API: conduit sizes by conduit standard (the document's ConduitSizeSettings).
// Written for this project; not the host's code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Electrical;

public partial class ConduitSize
{
    public ConduitSize(double nominalDiameter, double innerDiameter, double outerDiameter, double bendRadius, bool usedInSizeLists, bool usedInSizing)
    {
        NominalDiameter = nominalDiameter; InnerDiameter = innerDiameter; OuterDiameter = outerDiameter; BendRadius = bendRadius;
        UsedInSizeLists = usedInSizeLists; UsedInSizing = usedInSizing;
    }
    public double NominalDiameter { get; }
    public double InnerDiameter { get; }
    public double OuterDiameter { get; }
    public double BendRadius { get; }
    public bool UsedInSizeLists { get; }
    public bool UsedInSizing { get; }
}

public partial class ConduitSizes : IEnumerable<ConduitSize>
{
    internal readonly List<ConduitSize> sizes = new List<ConduitSize>();
    public IEnumerator<ConduitSize> GetEnumerator() => sizes.OrderBy(s => s.NominalDiameter).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public partial class ConduitSizeSettings : Element, IEnumerable<KeyValuePair<string, ConduitSizes>>
{
    internal readonly SortedDictionary<string, ConduitSizes> standards = new SortedDictionary<string, ConduitSizes>();

    public static ConduitSizeSettings GetConduitSizeSettings(Document document) =>
        document.AllElements.OfType<ConduitSizeSettings>().FirstOrDefault() ?? document.AddElement(new ConduitSizeSettings());

    public IEnumerator<KeyValuePair<string, ConduitSizes>> GetEnumerator() => standards.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
