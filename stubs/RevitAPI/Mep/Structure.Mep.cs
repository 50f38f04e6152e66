// Stand-in for the Revit 2022 host API: beam systems, join flags of framing ends, structural connections, analytical
// surfaces and energy analysis elements (the members the project reads). Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public partial class BeamSystem : Element
    {
        internal readonly List<ElementId> beams = new List<ElementId>();
        public ICollection<ElementId> GetBeamIds() => beams.Where(id => Document.GetElement(id) != null).ToList();
        public static BeamSystem BeamBelongsTo(FamilyInstance beam) => beam.Document.AllElements.OfType<BeamSystem>().FirstOrDefault(s => s.beams.Contains(beam.Id));
    }

    public partial class FamilyInstance
    {
        internal (bool start, bool end) joinDisallowed;
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum AnalyticalLoopType { External = 0, Internal = 1 }

    public static partial class StructuralFramingUtils
    {
        static FamilyInstance Framing(FamilyInstance fi, int end)
        {
            if (fi?.Category?.BuiltInCategory != BuiltInCategory.OST_StructuralFraming || !(fi.Location is LocationCurve)) throw new ArgumentException("The element is not a structural framing element.");
            if (end != 0 && end != 1) throw new ArgumentOutOfRangeException(nameof(end));
            return fi;
        }
        public static bool IsJoinAllowedAtEnd(FamilyInstance familyInstance, int end) =>
            !(end == 0 ? Framing(familyInstance, end).joinDisallowed.start : Framing(familyInstance, end).joinDisallowed.end);
        public static void AllowJoinAtEnd(FamilyInstance familyInstance, int end) => Set(Framing(familyInstance, end), end, false);
        public static void DisallowJoinAtEnd(FamilyInstance familyInstance, int end) => Set(Framing(familyInstance, end), end, true);
        static void Set(FamilyInstance fi, int end, bool disallowed) =>
            fi.Change(() => fi.joinDisallowed, v => fi.joinDisallowed = v, end == 0 ? (disallowed, fi.joinDisallowed.end) : (fi.joinDisallowed.start, disallowed));
    }

    public partial class StructuralConnectionHandler : Element
    {
        internal readonly List<ElementId> connected = new List<ElementId>();
        /// <summary>
        /// This stub accepts any ids without checking them, unlike Revit, which rejects elements
        /// that can't take part in a structural connection.
        /// </summary>
        public static StructuralConnectionHandler Create(Document doc, IList<ElementId> elementIds)
        {
            var h = doc.AddElement(new StructuralConnectionHandler(), BuiltInCategory.OST_StructConnections);
            h.connected.AddRange(elementIds);
            h.Name = "Connection";
            return h;
        }
        public IList<ElementId> GetConnectedElementIds() => connected.ToList();
        internal override bool DependsOn(Element host) => connected.Contains(host.Id);
    }

    public partial class AnalyticalModelSurface : Element
    {
        internal readonly List<CurveLoop> loops = new List<CurveLoop>();
        public IList<CurveLoop> GetLoops(AnalyticalLoopType loopType) => (loopType == AnalyticalLoopType.External ? loops.Take(1) : loops.Skip(1)).ToList();
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    public partial class EnergyAnalysisSpace : Element
    {
        public string CADObjectUniqueId { get; internal set; } = "";
        public IList<EnergyAnalysisSurface> GetAnalyticalSurfaces() => Document.AllElements.OfType<EnergyAnalysisSurface>().Where(s => s.space == this).ToList();
    }

    public partial class EnergyAnalysisSurface : Element
    {
        internal EnergyAnalysisSpace space;
        public EnergyAnalysisSpace GetAnalyticalSpace() => space;
        public IList<EnergyAnalysisOpening> GetAnalyticalOpenings() => Document.AllElements.OfType<EnergyAnalysisOpening>().Where(o => o.surface == this).ToList();
    }

    public partial class EnergyAnalysisOpening : Element
    {
        internal EnergyAnalysisSurface surface;
        public EnergyAnalysisSurface GetAnalyticalSurface() => surface;
    }
}
