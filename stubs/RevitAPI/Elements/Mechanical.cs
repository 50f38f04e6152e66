// Stand-in for the Revit 2022 host API: MEP spaces (Autodesk.Revit.DB.Mechanical.Space). Written for this project; not the host's code.
namespace Autodesk.Revit.DB.Mechanical;

public partial class Space : SpatialElement
{
    public bool IsPointInSpace(XYZ point) => Contains(point);
    public Architecture.Room Room => point == null ? null : Document.GetRoomAtPoint(point + new XYZ(0, 0, 1e-6));
}
