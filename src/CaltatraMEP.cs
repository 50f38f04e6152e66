/*
 * Extension methods for Revit MEP elements and their connectors. They find where two connector
 * axes meet, read a connector's size and profile outline, collect connectors and the elements
 * attached to them, and find a family instance's system. They also read insulation and lining and
 * query elements by system name. GetConnectorManager takes the manager from an MEPCurve or from a
 * family instance's MEP model, and most connector lookups build on it. GetShape steers Size and
 * GetCurveLoop, so round connectors use Radius and every other result uses Width and Height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace Quavevia.Revit.DB
{
    public static class CaltatraMEP
    {
        /// <summary>
        /// Extends each connector's normal from its origin into a long bound line, 100000 passed
        /// through ToFt. It returns the crossing point when the intersection result holds exactly
        /// one point. Otherwise it returns the midpoint between the two origins.
        /// </summary>
        public static XYZ Intersect(this Connector con1, Connector con2)
        {
            var crs_orig = con1.Normal();
            var tar_orig = con2.Normal();

            var line1 = CaltatraXYZ.ToLine(con1.Origin, crs_orig, CaltatraConverter.ToFt(100000));
            var line2 = CaltatraXYZ.ToLine(con2.Origin, tar_orig, CaltatraConverter.ToFt(100000));

            // Parallel or opposite directions cannot give a single crossing, so both are excluded
            // within 1e-6 first. For example, two connectors facing each other along one straight
            // run skip straight to the midpoint.
            if (!line1.Direction.IsAlmostEqualTo(line2.Direction.Negate(), 1e-6) &
                !line1.Direction.IsAlmostEqualTo(line2.Direction, 1e-6))
            {
                var res = line1.IntersectWith(line2);

                if (res.Count == 1)
                {
                    return res.First();
                }

            }

            return Line.CreateBound(con1.Origin, con2.Origin).MidPoint();
            
        }

        #region From Connector

        /// <summary>
        /// Round connectors give only the radius; all others give width and height joined by "x",
        /// e.g. 0.5 and 0.25 give "0.5x0.25". A non-End connector gets -1 from GetShape and so
        /// takes the width-and-height branch.
        /// </summary>
        public static string Size(this Connector connector)
        {
            if ( connector.GetShape() == ConnectorProfileType.Round)
                return connector.Radius.ToString();
            else 
                return connector.Width.ToString() + "x" + connector.Height.ToString();

        }

        /// <summary>
        /// Builds the profile around the origin of the connector's local frame, then moves it into
        /// model space with the connector's coordinate system. Round profiles use the radius. Other
        /// profiles pass a width-long line along X, together with the height, to
        /// CaltatraCurve.ToCurveloop.
        /// </summary>
        public static CurveLoop GetCurveLoop(this Connector connector)
        {
            var origin = connector.Origin;
            var location = connector.CoordinateSystem;

            if (connector.GetShape() == ConnectorProfileType.Round)
            {
                var rad = connector.Radius;
                return CaltatraXYZ.ToCurveLoop(new XYZ(0, 0, 0), rad).CreateTransformed(location);
            }
            else
            {
                var width = connector.Width;
                var height = connector.Height;
                var rectline = CaltatraXYZ.ToLine(new XYZ(0, 0, 0), XYZ.BasisX, width);
                return CaltatraCurve.ToCurveloop(rectline, height).CreateTransformed(location);
            }
        }

        /// <summary>
        /// The Z axis of the connector's coordinate system is its facing direction, which Intersect
        /// extends into lines.
        /// </summary>
        public static XYZ Normal(this Connector connector)
        {
            return connector.CoordinateSystem.BasisZ;
        }

        #endregion

        #region ConnectorManager

        /// <summary>
        /// Accepts only an MEPCurve or a FamilyInstance and throws ArgumentException for anything
        /// else. A family instance's manager comes from its MEPModel.
        /// </summary>
        internal static ConnectorManager GetConnectorManager(this Element e)
        {
            var curve = e as MEPCurve;
            var fi = e as FamilyInstance;

            if (curve == null && fi == null)
                throw new ArgumentException("Element is neither an MEP curve nor a fitting.");

            return null != curve
                ? curve.ConnectorManager
                : fi.MEPModel.ConnectorManager;
        }

        /// <summary>
        /// Handles family instances, MEP curves and fabrication parts, and keeps End connectors
        /// only. Any other element type gives an empty list instead of throwing.
        /// </summary>
        public static List<Connector> GetConnectors(this Element mep_cur_fitt)
        {
            var connectors = new List<Connector>();

            ConnectorManager connectorManager = null;
            if (mep_cur_fitt is FamilyInstance)
                connectorManager = mep_cur_fitt.GetConnectorManager();
            else if (mep_cur_fitt is MEPCurve)
                connectorManager = ((MEPCurve)mep_cur_fitt).ConnectorManager;
            else if (mep_cur_fitt is FabricationPart)
                connectorManager = ((FabricationPart)mep_cur_fitt).ConnectorManager;

            // Collect a list of all the connectors whose type is
            // duct/pipe end and fill it from the manager
            if (connectorManager != null)
                foreach (Connector connector in connectorManager.Connectors)
                {
                    if (connector.ConnectorType == ConnectorType.End)
                    {
                        connectors.Add(connector);
                    }
                }

            return connectors;
        }

        /// <summary>
        /// Keeps every connector, not only End ones. Callers whose variable is typed MEPCurve bind
        /// to this overload rather than the Element one.
        /// </summary>
        public static List<Connector> GetConnectors(this MEPCurve e)
        {
            ConnectorManager cm = e.GetConnectorManager();
            List<Connector> connectors = new List<Connector>();
            foreach (Connector c in cm.Connectors)
                connectors.Add(c);

            return connectors;
        }

        /// <summary>
        /// Like the MEPCurve overload, this returns all connector types and is chosen over the
        /// Element overload for variables typed FamilyInstance.
        /// </summary>
        public static List<Connector> GetConnectors(this FamilyInstance e)
        {
            ConnectorManager cm = e.GetConnectorManager();
            List<Connector> connectors = new List<Connector>();
            foreach (Connector c in cm.Connectors)
                connectors.Add(c);
            return connectors;
        }
        #endregion

        #region GetElements

        /// <summary>
        /// Walks every connector referenced by this one and collects its owner when its type is
        /// End, Curve or Physical. Repeated owners are kept here.
        /// </summary>
        public static List<Element> GetElements(this Connector connector)
        {
            List<Element> elements = new List<Element>();
            ConnectorSetIterator csi = connector.AllRefs.ForwardIterator();

            while (csi.MoveNext() == true)
            {
                Connector currentConnector = csi.Current as Connector;
                if (null != currentConnector)
                {
                    if (currentConnector.ConnectorType == ConnectorType.End ||
                        currentConnector.ConnectorType == ConnectorType.Curve ||
                        currentConnector.ConnectorType == ConnectorType.Physical //0x13 
                        )

                        elements.Add(currentConnector.Owner);
                }
            }
            return elements;
        }

        /// <summary>
        /// The pipe's own id seeds the seen-list, so the pipe itself is never returned. Each
        /// neighbour appears once even when several connectors reach it; for example, a fitting
        /// joined at both pipe ends shows up a single time.
        /// </summary>
        public static List<Element> GetConnectorElements(this Pipe pipe)
        {
            int intID = pipe.Id.IntegerValue;
            List<Element> conElements = new List<Element>();
            List<int> currIds = new List<int> { intID };
            foreach (Connector connector in pipe.ConnectorManager.Connectors)
            {
                foreach (Element conEle in connector.GetElements())
                {
                    int elem_intID = conEle.Id.IntegerValue;
                    if (currIds.IndexOf(elem_intID) == -1)
                    {
                        currIds.Add(elem_intID);
                        conElements.Add(conEle);
                    }
                }
            }


            return conElements;
        }
        
        /// <summary>
        /// Same de-duplication as the pipe version, with connectors read through the instance's
        /// MEPModel.
        /// </summary>
        public static List<Element> GetConnectorElements(this FamilyInstance fi)
        {
            int intID = fi.Id.IntegerValue;
            List<Element> conElements = new List<Element>();
            List<int> currIds = new List<int> { intID };
            foreach (Connector connector in fi.MEPModel.ConnectorManager.Connectors)
            {
                foreach (Element conEle in connector.GetElements())
                {
                    int elem_intID = conEle.Id.IntegerValue;
                    if (currIds.IndexOf(elem_intID) == -1)
                    {
                        currIds.Add(elem_intID);
                        conElements.Add(conEle);
                    }
                }
            }
            return conElements;
        }
        #endregion

        #region MEP Host
        /// <summary>
        /// Returns the first system found on any connector, or null when the model, manager or
        /// connector set is missing. An exception on one connector moves on to the next; one
        /// anywhere else ends in null.
        /// </summary>
        internal static Element GetMEPHost(this FamilyInstance e)
        {
            try
            {
                var mepModel = e.MEPModel;
                if (mepModel == null)
                    return null;

                var cntMngr = mepModel.ConnectorManager;
                if (cntMngr == null)
                    return null;

                var conns = cntMngr.Connectors;
                if (conns == null)
                    return null;

                foreach (Connector conn in conns)
                {
                    try
                    {
                        var mepSys = conn.MEPSystem;
                        if (mepSys != null)
                        {
                            return mepSys;
                        }
                    }
                    catch { }
                }
            }
            catch
            {

            }

            return null;
        }

        #endregion

        #region IsulationThicknes

        /// <summary>
        /// Returns the first insulation element that is pipe insulation, or null when there is
        /// none.
        /// </summary>
        public static PipeInsulation Insulation(this Pipe mc)
        {
            var doc = mc.Document;
            return InsulationLiningBase.GetInsulationIds(doc, mc.Id)
                .Select(x => x.ToElement(doc))
                .Where(x => x is PipeInsulation)
                .FirstOrDefault() as PipeInsulation;
        }
        
        public static DuctInsulation Insulation(this Duct mc)
        {
            var doc = mc.Document;
            return InsulationLiningBase.GetInsulationIds(doc, mc.Id)
                .Select(x => x.ToElement(doc))
                .Where(x => x is DuctInsulation)
                .FirstOrDefault() as DuctInsulation;
        }

        /// <summary>
        /// Takes the lining ids rather than the insulation ids and returns the first duct lining,
        /// or null.
        /// </summary>
        public static DuctLining Lining(this Duct mc)
        {
            var doc = mc.Document;
            return InsulationLiningBase.GetLiningIds(doc, mc.Id)
                .Select(x => x.ToElement(doc))
                .Where(x => x is DuctLining)
                .FirstOrDefault() as DuctLining;
        }

        /// <summary>
        /// Gives 0 when a pipe or duct has no insulation, and for any other curve type such as
        /// cable tray or conduit.
        /// </summary>
        public static double InsulationThickness(this MEPCurve mc)
        {
             var doc = mc.Document;

            if (mc is Pipe)
            {
                return ((Pipe)mc).Insulation()?.Thickness ?? 0;
            }
            else if (mc is Duct)
            {
                return ((Duct)mc).Insulation()?.Thickness ?? 0;
            }

            return 0;
        }
        #endregion

        #region Shape

        /// <summary>
        /// Takes the shape of the first End connector. A curve with no End connector returns -1
        /// cast to the enum, which is never Round.
        /// </summary>
        public static ConnectorProfileType GetShape(this MEPCurve duct_pipe)
        {
            var connectorProfileType = (ConnectorProfileType)(-1);
            foreach (Connector c in duct_pipe.ConnectorManager.Connectors)
            {
                if (c.ConnectorType == ConnectorType.End)
                {
                    connectorProfileType = c.Shape;
                    break;
                }
            }

            return connectorProfileType;
        }

        /// <summary>
        /// Only End connectors report their shape; every other type returns the cast -1.
        /// </summary>
        public static ConnectorProfileType GetShape(this Connector connect)
        {
            var connectorProfileType = (ConnectorProfileType)(-1);

            if (connect.ConnectorType == ConnectorType.End)
            {
                connectorProfileType = connect.Shape;
            }


            return connectorProfileType;
        }
        #endregion

        /// <summary>
        /// Finds non-type family instances and MEP curves whose system name parameter matches the
        /// system's name exactly, case included. Any element of another system that shares that
        /// name would also match.
        /// </summary>
        internal static IEnumerable<Element> GetElements(this MEPSystem system)
        {
            var docFilter = new FilteredElementCollector(system.Document);

            FilterRule filterRule = new FilterStringRule(new ParameterValueProvider(new ElementId((int)BuiltInParameter.RBS_SYSTEM_NAME_PARAM)), new FilterStringEquals(), system.Name, true);
            ElementParameterFilter parameterFilter = new ElementParameterFilter(filterRule);
            ElementClassFilter elementClassFilter1 = new ElementClassFilter(typeof(FamilyInstance));
            ElementClassFilter elementClassFilter2 = new ElementClassFilter(typeof(MEPCurve));
            ElementLogicalFilter elementLogicalFilter = new LogicalOrFilter(elementClassFilter1, elementClassFilter2);
            return docFilter.WhereElementIsNotElementType().WherePasses(elementLogicalFilter).WherePasses(parameterFilter);
        }
    }
}
