/*
 * Builds approximate solids for fabrication parts from their connectors, and measures a
 * connector's rotation in the plane. GetSolid reads each connector's profile loop. When the part's
 * own geometry has exactly one face loop per connector, it uses the nearest of those loops
 * instead. It then extrudes the loops along the run between the connectors: a straight run or a
 * bend for two connectors, and a tee for three. If no case yields a solid, it unions solids built
 * from the first mesh's curve loops, while AngleShapePlan works on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public static class CaltatraFabrication
    {
        #region Documentation
        /// <summary>
        /// Calculate the angle of two flats by its plane
        /// </summary>
        /// <param name="connect">Connector</param>
        /// <returns>Radian</returns>
        #endregion
        public static double AngleShapePlan(this Connector connect)
        {
            var originvec = XYZ.BasisX;
            
            var CoordinateSystems = connect.CoordinateSystem;
            // Vector3D.AngleBetween gives an unsigned angle in degrees, from 0 to 180, between
            // world X and the connector's local Y axis; it is then converted to radians.
            var Angle =  CaltatraMath.DegreesToRadians(GetVector3DAngle(originvec,CoordinateSystems.BasisY));
            // The sign comes only from the Y component of that axis. A BasisY of (0,-1,0) gives 90
            // degrees, which becomes -π/2.
            if (CoordinateSystems.BasisY[1] < 0)
            {
                Angle = -Angle;
            }
            return Angle;
        }

        /// <summary>
        /// Copies both Revit vectors into WPF Vector3D values so that AngleBetween can be used; the
        /// result stays in degrees.
        /// </summary>
        private static double GetVector3DAngle(XYZ vec1,XYZ vec2)
        {
            System.Windows.Media.Media3D.Vector3D v1 = new System.Windows.Media.Media3D.Vector3D(
                vec1.X,
                vec1.Y,
                vec1.Z);
            System.Windows.Media.Media3D.Vector3D v2 = new System.Windows.Media.Media3D.Vector3D(
                vec2.X,
                vec2.Y,
                vec2.Z);
            return System.Windows.Media.Media3D.Vector3D.AngleBetween(v1, v2);
        }


        internal static  Solid GetSolid(this FabricationPart fpart, RevitLinkInstance rlink)
        {
            var connectors = fpart.GetConnectors();
            Solid s = null;
            // Gives one base loop for each solid in the geometry instances, taken from the first
            // face of that solid. These loops replace the connector loops only when their count
            // equals the connector count.
            List<CurveLoop> baseobj =
                
                McGeometryElement.GetGeometryElement(fpart, true).GetGeometryInstances()
                    .SelectMany(x=> x.GetGeometryObjects())
                    .Where(x=> x is Solid)
                    .Cast<Solid>()
                    .Select(x => x.GetFaces().First().CurveloopBase()).ToList();

            if (connectors.Count == 2)
            {
                var conn1 = connectors.First();
                var conn2 = connectors.Last();
                var cl1 = conn1.GetCurveLoop();
                var cl2 = conn2.GetCurveLoop();

                if (baseobj.Count == connectors.Count)
                {
                    // Picks the loop whose outline midpoint lies closest to each connector origin;
                    // both connectors can pick the same loop.
                    cl1 = baseobj.OrderBy(x => x.ToOutline().MidPoint().DistanceTo(conn1.Origin)).First();
                    cl2 = baseobj.OrderBy(x => x.ToOutline().MidPoint().DistanceTo(conn2.Origin)).First();
                }
          
                var normal1 = cl1.Normal();
                var normal2 = cl2.Normal();

                // Parallel or opposite profile normals mean both ends lie on one axis, so the part
                // is treated as a straight run; any other pair is treated as a bend.
                if (normal1.Negate().IsAlmostEqualTo(normal2) | normal1.IsAlmostEqualTo(normal2))
                {
                    var line = Line.CreateBound(conn1.Origin, conn2.Origin);

                    // Equal sizes give one extrusion over the full length from origin to origin.
                    // Different sizes give two half-length extrusions, one from each end toward
                    // the middle, so each half keeps its own profile; the halves are then unioned.
                    if (conn1.Size() == conn2.Size())
                    {
                        s = cl1.ToSolid(line.Length, line.Direction);
                    }
                    else
                    {
                        var s1 = cl1.ToSolid(line.Length / 2, line.Direction);
                        var s2 = cl2.ToSolid(line.Length / 2, line.Direction.Negate());
                        s = s1.Union(s2) as Solid;
                    }
                }
                else
                {
                    // For a bend, each profile is extruded from its connector origin to the point
                    // returned by Intersect, so the two legs meet at that corner.
                    var origin = conn1.Intersect(conn2);
                    var dir1 = Line.CreateBound(conn1.Origin, origin).Direction;
                    var dir2 = Line.CreateBound(conn2.Origin, origin).Direction;

                    var s1 = cl1.ToSolid(conn1.Origin.DistanceTo(origin), dir1);
                    var s2 = cl2.ToSolid(conn2.Origin.DistanceTo(origin), dir2);
                    s = s1.Union(s2) as Solid;

                }
            }
            else if (connectors.Count == 3)
            {
                var conn1 = connectors[0];
                var conn2 = connectors[1];
                var conn3 = connectors[2];

                var cor1 = conn1.Origin;
                var cor2 = conn2.Origin;
                var cor3 = conn3.Origin;

                double dis1 = cor1.DistanceTo(cor2);
                double dis2 = cor1.DistanceTo(cor3);
                double dis3 = cor2.DistanceTo(cor3);

                // Reorders the connectors so the two farthest apart become conn1 and conn2, the
                // run, and the third becomes conn3, the branch. Example: origins (0,0,0), (5,4,0)
                // and (10,0,0) make dis2 = 10 the largest, so the second and third connectors
                // swap. Ties leave the order unchanged.
                if (dis2 > dis1 & dis2 > dis3)
                {
                    var tmpconn = conn3;
                    conn3 = conn2;
                    conn2 = tmpconn;
                }
                else if (dis3 > dis1 & dis3 > dis2)
                {
                    var tmpconn = conn3;
                    conn3 = conn1;
                    conn1 = tmpconn;
                }

                var cl1 = conn1.GetCurveLoop();
                var cl2 = conn2.GetCurveLoop();
                var cl3 = conn3.GetCurveLoop();

                if (baseobj.Count == connectors.Count)
                {
                    cl1 = baseobj.OrderBy(x => x.ToOutline().MidPoint().DistanceTo(conn1.Origin)).First();
                    cl2 = baseobj.OrderBy(x => x.ToOutline().MidPoint().DistanceTo(conn2.Origin)).First();
                    cl3 = baseobj.OrderBy(x => x.ToOutline().MidPoint().DistanceTo(conn3.Origin)).First();
                }

                var normal1 = cl1.Normal();
                var normal2 = cl2.Normal();
                var normal3 = cl3.Normal();

                Solid s1 = null;
                Solid s2 = null;


                // Unlike the two-connector case, only opposite normals count as a straight run
                // here.
                if (normal1.Negate().IsAlmostEqualTo(normal2))
                {
                    var line = Line.CreateBound(conn1.Origin, conn2.Origin);

                  

                    if (conn1.Size() == conn2.Size()) 
                    {
                        s1 = cl1.ToSolid(line.Length, line.Direction);
                    }
                    else
                    {

                        var firstsolid = cl1.ToSolid(line.Length / 2, line.Direction);
                        var secondsolid = cl2.ToSolid(line.Length / 2, line.Direction.Negate());
                        s1 = firstsolid.Union(secondsolid) as Solid;
                    }
                    // The branch is extruded from its own origin to its projection onto the run
                    // line; with no projection, s2 stays null.
                    var result = conn3.Origin.Project(line);
                    if (result != null)
                    {
                        var line2 = Line.CreateBound(conn3.Origin, result);

                        var cl = cl3;
                        s2 = cl.ToSolid(result.DistanceTo(conn3.Origin), line2.Direction);

                    }
                    // If the branch solid is not valid, s stays null and the mesh fallback below
                    // is used.
                    if (s2.IsValid())
                    {
                        s = s1.Union(s2) as Solid;
                    }

                }
                else
                {
                    // When the run ends are not opposite, all three profiles are extruded to the
                    // corner point of the first two connectors.
                    var origin = conn1.Intersect(conn2);
                    var dir1 = Line.CreateBound(conn1.Origin, origin).Direction;
                    var dir2 = Line.CreateBound(conn2.Origin, origin).Direction;
                    var dir3 = Line.CreateBound(conn3.Origin, origin).Direction;

                    var firstshape = cl1.ToSolid(conn1.Origin.DistanceTo(origin), dir1);
                    var secondshape = cl2.ToSolid(conn2.Origin.DistanceTo(origin), dir2);
                    s1 = firstshape.Union(secondshape) as Solid;


                    s2 = cl3.ToSolid(conn3.Origin.DistanceTo(origin), dir3);

                    if (s2.IsValid())
                    {
                        s = s1.Union(s2) as Solid;
                    }
                }



            }
            // Reached for any connector count other than 2 or 3, when a union does not come back
            // as a Solid, or when the branch solid is invalid. Only the first mesh from GetMeshes
            // is used.
            if (s == null)
            {
                s = CaltatraSolid.Union(CaltatraFace.GetMeshes(fpart, rlink, null)[0].GetCurveLoops().Select(x => x.ToSolid()).ToList());
            }
            return s;
        }
    }
}
