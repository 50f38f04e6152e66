// Stand-in for the Revit 2022 host API: the MEP part of family instances (MEPModel with its connectors) and the
// fittings the document creates between MEP curves. Plain stand-in: a fitting is placed where the curves' lines
// meet, with a connector at each joined curve end; the curves are not trimmed and the fitting has no solid.
// Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB
{
    public partial class MEPModel
    {
        ConnectorManager manager;
        internal readonly List<Connector> connectors = new List<Connector>();
        internal MEPModel(FamilyInstance owner) { Owner = owner; }
        internal FamilyInstance Owner { get; }
        public ConnectorManager ConnectorManager => connectors.Count == 0 ? null : manager ??= new ConnectorManager(Owner, connectors);
    }

    public partial class FabricationPart : Element
    {
        ConnectorManager manager;
        internal readonly List<Connector> connectors = new List<Connector>();
        public ConnectorManager ConnectorManager => connectors.Count == 0 ? null : manager ??= new ConnectorManager(this, connectors);
    }

    public partial class FamilyInstance
    {
        MEPModel mepModel;
        public MEPModel MEPModel => mepModel ??= new MEPModel(this);
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2) => NewFitting("Elbow", connector1, connector2);
        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3) => NewFitting("Tee", connector1, connector2, connector3);
        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2) => NewFitting("Union", connector1, connector2);

        FamilyInstance NewFitting(string kind, params Connector[] ends)
        {
            var bic = ends[0].Domain switch
            {
                Domain.DomainHvac => BuiltInCategory.OST_DuctFitting,
                Domain.DomainPiping => BuiltInCategory.OST_PipeFitting,
                Domain.DomainCableTrayConduit => BuiltInCategory.OST_ConduitFitting,
                _ => throw new ArgumentException("The connector's domain has no fittings."),
            };
            var symbol = Doc.AllElements.OfType<FamilySymbol>().FirstOrDefault(s => s.Category?.BuiltInCategory == bic && s.Name == kind)
                ?? throw new InvalidOperationException("No " + kind + " fitting is loaded for " + bic + ".");
            // The fitting's centre: where the first two connectors' lines meet, else the middle of their origins.
            XYZ a = ends[0].Origin, b = ends[1].Origin, da = ends[0].CoordinateSystem.BasisZ, db = ends[1].CoordinateSystem.BasisZ;
            var n = da.CrossProduct(db);
            var centre = n.GetLength() < 1e-9 ? (a + b) / 2 : a + da * ((b - a).CrossProduct(db).DotProduct(n) / n.DotProduct(n));
            var fi = NewFamilyInstance(centre, symbol, null, Doc.GetElement(ends[0].Owner.LevelId) as Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            foreach (var x in ends) foreach (var y in ends) if (x != y && x.IsConnectedTo(y)) x.DisconnectFrom(y);
            int id = 0;
            foreach (var end in ends)
            {
                var frame = end.CoordinateSystem;
                var t = Transform.Identity;
                t.Origin = frame.Origin; t.BasisX = frame.BasisX.Negate(); t.BasisY = frame.BasisY; t.BasisZ = frame.BasisZ.Negate();
                var size = (end.Shape, end.Radius, end.Width, end.Height);
                var c = new Connector(fi, id++, end.Domain, () => t, () => size);
                fi.MEPModel.connectors.Add(c);
                c.ConnectTo(end);
            }
            return fi;
        }
    }
}
