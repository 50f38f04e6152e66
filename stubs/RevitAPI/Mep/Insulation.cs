// Stand-in for the Revit 2022 host API: insulation and lining of ducts and pipes (hosted on an MEP curve, with a
// thickness parameter; deleted with their host). Plain stand-in: they carry no solid of their own.
// Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class InsulationLiningBase : Element
    {
        internal BuiltInParameter thicknessParameter;
        public ElementId HostElementId { get; internal set; } = ElementId.InvalidElementId;
        public double Thickness { get => get_Parameter(thicknessParameter).AsDouble(); set => get_Parameter(thicknessParameter).Set(value); }
        internal override bool DependsOn(Element host) => host.Id == HostElementId;

        public static ICollection<ElementId> GetInsulationIds(Document document, ElementId hostId) =>
            document.AllElements.OfType<InsulationLiningBase>().Where(i => !(i is Mechanical.DuctLining) && i.HostElementId == hostId).Select(i => i.Id).ToList();
        public static ICollection<ElementId> GetLiningIds(Document document, ElementId hostId) =>
            document.AllElements.OfType<Mechanical.DuctLining>().Where(i => i.HostElementId == hostId).Select(i => i.Id).ToList();

        internal static T Make<T>(Document doc, T item, BuiltInCategory category, Type hostType, ElementId hostId, ElementId typeId, double thickness, BuiltInParameter thicknessParameter) where T : InsulationLiningBase
        {
            var host = doc.GetElement(hostId);
            // Only an instance of hostType, a Duct or a Pipe, is accepted as host here. Revit's
            // DuctInsulation, DuctLining and PipeInsulation Create methods also accept a fitting
            // or accessory as the host.
            if (host == null || !hostType.IsInstanceOfType(host)) throw new ArgumentException("The host is not a " + hostType.Name + ".", nameof(hostId));
            if (thickness <= 0) throw new ArgumentOutOfRangeException(nameof(thickness), "The thickness must be positive.");
            var type = doc.GetElement(typeId) as ElementType ?? throw new ArgumentException("The type is not valid.", nameof(typeId));
            doc.AddElement(item, category);
            item.SetTypeId(typeId);
            item.HostElementId = hostId;
            item.thicknessParameter = thicknessParameter;
            item.LevelId = host.LevelId;
            item.AddParameter(thicknessParameter, StorageType.Double, thickness);
            item.Name = type.Name;
            return item;
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class DuctInsulationType : ElementType { }
    public partial class DuctLiningType : ElementType { }

    public partial class DuctInsulation : InsulationLiningBase
    {
        public static DuctInsulation Create(Document document, ElementId ductOrContentElementId, ElementId ductInsulationTypeId, double thickness) =>
            Make(document, new DuctInsulation(), BuiltInCategory.OST_DuctInsulations, typeof(Duct), ductOrContentElementId, ductInsulationTypeId, thickness, BuiltInParameter.RBS_INSULATION_THICKNESS_FOR_DUCT);
    }

    public partial class DuctLining : InsulationLiningBase
    {
        public static DuctLining Create(Document document, ElementId ductOrContentElementId, ElementId ductLiningTypeId, double thickness) =>
            Make(document, new DuctLining(), BuiltInCategory.OST_DuctLinings, typeof(Duct), ductOrContentElementId, ductLiningTypeId, thickness, BuiltInParameter.RBS_LINING_THICKNESS_FOR_DUCT);
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class PipeInsulationType : ElementType { }

    public partial class PipeInsulation : InsulationLiningBase
    {
        public static PipeInsulation Create(Document document, ElementId pipeOrContentElementId, ElementId pipeInsulationTypeId, double thickness) =>
            Make(document, new PipeInsulation(), BuiltInCategory.OST_PipeInsulations, typeof(Pipe), pipeOrContentElementId, pipeInsulationTypeId, thickness, BuiltInParameter.RBS_INSULATION_THICKNESS_FOR_PIPE);
    }
}
