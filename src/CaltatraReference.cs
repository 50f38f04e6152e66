/*
 * Resolves a reference picked in the active model or in a link: its element (with the link
 * instance), the geometry it points to, the link transform and a stable id.
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB;

public static class CaltatraReference
{
    public static McElement ToMc(this Reference reference) => McElement.CreateReference(reference);

    public static GeometryObject GeometryObject(this Reference reference) => reference.ToMc()?.Element?.GetGeometryObjectFromReference(reference);
    public static Face ToFace(this Reference reference) => reference.GeometryObject() as Face;
    public static Edge ToEdge(this Reference reference) => reference.GeometryObject() as Edge;

    /// <summary>
    /// isProfile is true when the edge lies in the active model, whose coordinates need no link transform.
    /// </summary>
    public static Edge ToEdge(this Reference reference, out bool isProfile)
    {
        isProfile = reference.LinkedElementId == ElementId.InvalidElementId;
        return reference.ToEdge();
    }

    /// <summary>
    /// The transform of the link that holds the reference, or null in the active model.
    /// </summary>
    public static Transform Transform(this Reference reference) => reference.ToMc()?.LinkElement?.GetTotalTransform();

    public static string UniqueId(this Reference reference) => reference.ConvertToStableRepresentation(McDocument.ActiveDocument);

    public static XYZ Point(this ReferencePoint point) => point.Position;

    /// <summary>
    /// The element whose edge the point is placed on.
    /// </summary>
    public static McElement GetHost(this ReferencePoint point) => (point.GetPointElementReference() as PointOnEdge)?.GetEdgeReference()?.ToMc();
}
