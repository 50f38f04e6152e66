// Stand-in for the Revit 2022 host API: ElementId. Written for this project; not the host's code.
using System;

namespace Autodesk.Revit.DB;

public partial class ElementId : IEquatable<ElementId>, IComparable<ElementId>
{
    public static ElementId InvalidElementId { get; } = new ElementId(-1);
    public int IntegerValue { get; }
    public ElementId(int id) { IntegerValue = id; }
    public ElementId(BuiltInCategory category) : this((int)category) { }
    public ElementId(BuiltInParameter parameter) : this((int)parameter) { }
    public bool Equals(ElementId other) => other is not null && other.IntegerValue == IntegerValue;
    public override bool Equals(object obj) => Equals(obj as ElementId);
    public override int GetHashCode() => IntegerValue;
    public int CompareTo(ElementId other) => IntegerValue.CompareTo(other.IntegerValue);
    public int Compare(ElementId other) => CompareTo(other);
    public override string ToString() => IntegerValue.ToString();
    public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    public static bool operator <(ElementId a, ElementId b) => a.IntegerValue < b.IntegerValue;
    public static bool operator >(ElementId a, ElementId b) => a.IntegerValue > b.IntegerValue;
}
