// Stand-in for the Revit 2022 host API: MEP spaces (Autodesk.Revit.DB.Mechanical.Space). Written for this project; not the host's code.
namespace Autodesk.Revit.DB.Mechanical;

public partial class Space : SpatialElement
{
    public bool IsPointInSpace(XYZ point) => Contains(point);
    public Architecture.Room Room => point == null ? null : Document.GetRoomAtPoint(point + new XYZ(0, 0, 1e-6));
    // The name and number of the room at the space's point.
    internal override void RefreshComputed()
    {
        base.RefreshComputed();
        var r = Room;
        foreach (var (bip, v) in new[] { (BuiltInParameter.SPACE_ASSOC_ROOM_NAME, r?.get_Parameter(BuiltInParameter.ROOM_NAME).AsString()), (BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER, r?.Number) })
            (get_Parameter(bip) ?? AddParameter(bip, StorageType.String, v, true)).value = v;
    }
}
