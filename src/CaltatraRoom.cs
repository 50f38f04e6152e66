/*
 * Extension methods that turn a room or space into geometry. GetFaces runs a caller-supplied
 * calculator once and returns the faces of the computed solid, handing back the full results
 * through the out parameter so the caller can query them further. GetSolidShell unions the
 * element's closed-shell solids and clones the result, falling back to the element's visible
 * solids when that path throws.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;

namespace Quavevia.Revit.DB
{
    public static class CaltatraRoom
    {

        public static IList<Face> GetFaces(this SpatialElement room, SpatialElementGeometryCalculator calculator,out SpatialElementGeometryResults results)
        {
            IList<Face> retFaces = new List<Face>();

            // Calculate the spatial element geometry taking all boundary location and faces into account
            results
              = calculator.CalculateSpatialElementGeometry(room);

            // Retrieve the solid and faces that represent the room geometry
            foreach (Face face in results.GetGeometry().Faces)
            {
                retFaces.Add(face);
            }
            return retFaces;
        }

        public static Solid GetSolidShell(this SpatialElement room,RevitLinkInstance rlink)
        {
            // Elements with an area at or below 1E-09 get null before any geometry is read, so
            // callers must check for null.
            if (room.Area<=1E-09)
            {
                return null;
            }
            Solid retSolid = null;
            try
            {
                if(room is Room )
                {
                    retSolid = ((Room)room).ClosedShell.GetSolids(rlink).Union();
                }
                else if(room is Space)
                {
                    retSolid = ((Space)room).ClosedShell.GetSolids(rlink).Union();
                }
                retSolid = SolidUtils.Clone(retSolid);
            }
            catch 
            {
                // Any exception in the shell branch leads here, and the geometry then comes from
                // the element's visible solids instead of its closed shell.
                retSolid = ((Element)room).GetSolids(rlink, false, GeometryVisibility.Visible).Union();
            }
            return retSolid;
            
            
        }


    }
}
