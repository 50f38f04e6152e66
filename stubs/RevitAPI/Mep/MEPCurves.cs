// Stand-in for the Revit 2022 host API: MEP curves (ducts, pipes, conduits, cable trays, flex curves, wires) and
// their types. A curve is a straight line with a size held in its parameters, a connector at each end facing
// outward, and a solid along the line (a box, or for round profiles a 24-sided prism), rebuilt when read.
// Plain stand-in: round sections are polygons (the host's curved faces are not rebuilt); no fittings are added.
// Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    public partial class MEPCurveType : ElementType
    {
        internal ConnectorProfileType shape = ConnectorProfileType.Round;
    }

    public partial class MEPCurve : HostObject
    {
        ConnectorManager manager;
        internal MEPSystem system;

        public ConnectorManager ConnectorManager => manager ??= new ConnectorManager(this, new List<Connector> { EndConnector(0), EndConnector(1) });
        public MEPSystem MEPSystem => system != null && system.IsValidObject ? system : null;
        public double Diameter => Size().radius * 2;
        public double Width => Size().width;
        public double Height => Size().height;
        public Level ReferenceLevel => Document.GetElement(LevelId) as Level;
        public double LevelOffset => Line.GetEndPoint(0).Z - (ReferenceLevel?.Elevation ?? 0);

        internal Curve Line => ((LocationCurve)Location).Curve;
        internal virtual Domain Domain => Domain.DomainUndefined;
        internal virtual BuiltInParameter DiameterParameter => BuiltInParameter.RBS_CURVE_DIAMETER_PARAM;
        internal ConnectorProfileType Shape => (Document.GetElement(GetTypeId()) as MEPCurveType)?.shape ?? ConnectorProfileType.Round;
        double Value(BuiltInParameter bip) => get_Parameter(bip)?.AsDouble() ?? 0;

        internal (ConnectorProfileType, double radius, double width, double height) Size()
        {
            if (Shape == ConnectorProfileType.Round) { var d = Value(DiameterParameter); return (Shape, d / 2, d, d); }
            return (Shape, 0, Value(BuiltInParameter.RBS_CURVE_WIDTH_PARAM), Value(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM));
        }

        // The frame at an end: Z along the curve, outward; Y the height direction (towards up), X the width.
        internal Transform EndFrame(int end)
        {
            var c = Line;
            var dir = (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize();
            var z = end == 0 ? dir.Negate() : dir;
            var up = Math.Abs(dir.Z) > 0.9999 ? XYZ.BasisY : XYZ.BasisZ;
            var y = (up - dir * up.DotProduct(dir)).Normalize();
            var t = Transform.Identity;
            t.Origin = c.GetEndPoint(end);
            t.BasisX = y.CrossProduct(z);
            t.BasisY = y;
            t.BasisZ = z;
            return t;
        }

        Connector EndConnector(int end) => new Connector(this, end, Domain, () => EndFrame(end), () => Size());

        // The section at the start extruded along the line, and the length parameter.
        bool refreshing;
        internal override void RefreshComputed()
        {
            if (refreshing || !(Location is LocationCurve)) return;
            refreshing = true;
            try
            {
                solid = Extrude(EndFrame(0), Line.Length, Size());
                geometry.Clear();
                geometry.Add(solid);
                SetComputed(BuiltInParameter.CURVE_ELEM_LENGTH, Line.Length);
            }
            finally { refreshing = false; }
        }

        internal static Solid Extrude(Transform start, double length, (ConnectorProfileType shape, double radius, double width, double height) s)
        {
            var pts = new List<XYZ>();
            if (s.shape == ConnectorProfileType.Round)
                for (int i = 0; i < 24; i++) pts.Add(new XYZ(s.radius * Math.Cos(i * Math.PI / 12), s.radius * Math.Sin(i * Math.PI / 12), 0));
            else
                pts.AddRange(new[] { new XYZ(-s.width / 2, -s.height / 2, 0), new XYZ(s.width / 2, -s.height / 2, 0), new XYZ(s.width / 2, s.height / 2, 0), new XYZ(-s.width / 2, s.height / 2, 0) });
            pts.Reverse();
            var loop = new CurveLoop();
            for (int i = 0; i < pts.Count; i++) loop.Append(Autodesk.Revit.DB.Line.CreateBound(start.OfPoint(pts[i]), start.OfPoint(pts[(i + 1) % pts.Count])));
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, start.BasisZ.Negate(), length);
        }

        // Registers a new straight MEP curve with its type, level, size and system, and joins it to the free
        // connectors it touches.
        internal static T Make<T>(Document doc, T curve, BuiltInCategory category, ElementId typeId, ElementId levelId, XYZ start, XYZ end,
            BuiltInParameter systemTypeParameter, ElementId systemTypeId, params (BuiltInParameter, double)[] sizes) where T : MEPCurve
        {
            var type = doc.GetElement(typeId) as MEPCurveType ?? throw new ArgumentException("The type is not a valid MEP curve type.", nameof(typeId));
            if (!(doc.GetElement(levelId) is Level)) throw new ArgumentException("The level is not valid.", nameof(levelId));
            doc.AddElement(curve, category);
            curve.SetTypeId(typeId);
            curve.LevelId = levelId;
            curve.Place(new LocationCurve(Autodesk.Revit.DB.Line.CreateBound(start, end)));
            curve.AddParameter(BuiltInParameter.RBS_START_LEVEL_PARAM, StorageType.ElementId, levelId);
            foreach (var (bip, value) in sizes) curve.AddParameter(bip, StorageType.Double, value);
            curve.AddParameter(BuiltInParameter.RBS_SYSTEM_NAME_PARAM, StorageType.String, "", true);
            if (systemTypeParameter != BuiltInParameter.INVALID) curve.AddParameter(systemTypeParameter, StorageType.ElementId, systemTypeId ?? ElementId.InvalidElementId);
            curve.Name = type.Name;
            foreach (Connector c in curve.ConnectorManager.Connectors) c.ConnectCoincident(doc);
            if (doc.GetElement(systemTypeId) is MEPSystemType st) MEPSystem.Join(curve, st);
            return curve;
        }
    }

    public partial class MEPSystemType : ElementType { }

    // A system: the curves created with its type that touch each other share one; a lone curve gets a new one.
    public partial class MEPSystem : Element
    {
        internal static void Join(MEPCurve curve, MEPSystemType type)
        {
            var doc = curve.Document;
            var system = curve.ConnectorManager.list.SelectMany(c => c.AllRefs.Cast<Connector>())
                .Select(c => (c.Owner as MEPCurve)?.MEPSystem).FirstOrDefault(s => s != null && s.GetTypeId() == type.Id);
            if (system == null)
            {
                var bic = type is PipingSystemType ? BuiltInCategory.OST_PipingSystem : BuiltInCategory.OST_DuctSystem;
                system = doc.AddElement(type is PipingSystemType ? new PipingSystem() : (MEPSystem)new MechanicalSystem(), bic);
                system.SetTypeId(type.Id);
                int n = 1;
                while (doc.AllElements.OfType<MEPSystem>().Any(s => s.Name == type.Name + " " + n)) n++;
                system.Name = type.Name + " " + n;
            }
            curve.Change(() => curve.system, v => curve.system = v, system);
            var p = curve.get_Parameter(BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
            p.value = system.Name;
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class DuctType : MEPCurveType
    {
        public ConnectorProfileType Shape => shape;
    }

    public partial class Duct : MEPCurve
    {
        internal override Domain Domain => Domain.DomainHvac;
        /// <summary>
        /// Every new duct here gets a fixed size: a diameter of 1 foot for a round type, or a width
        /// and height of 1 foot for any other type. Revit instead takes the starting size from the
        /// duct type's routing preferences.
        /// </summary>
        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint) =>
            Make(document, new Duct(), BuiltInCategory.OST_DuctCurves, ductTypeId, levelId, startPoint, endPoint, BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM, systemTypeId,
                (document.GetElement(ductTypeId) as DuctType)?.Shape == ConnectorProfileType.Round
                    ? new[] { (BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, 1.0) }
                    : new[] { (BuiltInParameter.RBS_CURVE_WIDTH_PARAM, 1.0), (BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, 1.0) });
    }

    public partial class FlexDuct : MEPCurve { }
    public partial class MechanicalSystemType : MEPSystemType { }
    public partial class MechanicalSystem : MEPSystem { }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class PipeType : MEPCurveType { }

    public partial class Pipe : MEPCurve
    {
        internal override Domain Domain => Domain.DomainPiping;
        internal override BuiltInParameter DiameterParameter => BuiltInParameter.RBS_PIPE_DIAMETER_PARAM;
        /// <summary>
        /// Every new pipe here gets a fixed diameter of 1/3 foot, whatever the type. Revit instead
        /// takes the size from the pipe type's routing preferences.
        /// </summary>
        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint) =>
            Make(document, new Pipe(), BuiltInCategory.OST_PipeCurves, pipeTypeId, levelId, startPoint, endPoint, BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, systemTypeId,
                (BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, 1.0 / 3));
    }

    public partial class FlexPipe : MEPCurve { }
    public partial class PipingSystemType : MEPSystemType { }
    public partial class PipingSystem : MEPSystem { }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class ConduitType : MEPCurveType { }

    public partial class Conduit : MEPCurve
    {
        internal override Domain Domain => Domain.DomainCableTrayConduit;
        internal override BuiltInParameter DiameterParameter => BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM;
        public static Conduit Create(Document document, ElementId conduitType, XYZ startPoint, XYZ endPoint, ElementId levelId) =>
            Make(document, new Conduit(), BuiltInCategory.OST_Conduit, conduitType, levelId, startPoint, endPoint, BuiltInParameter.INVALID, null,
                (BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM, 1.0 / 12));
    }

    public partial class CableTray : MEPCurve { }
    public partial class Wire : MEPCurve { }
    public partial class ElectricalSystem : MEPSystem { }
}
