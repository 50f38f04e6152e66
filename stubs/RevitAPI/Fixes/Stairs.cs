// Stand-in for the Revit 2022 host API: stairs made in an edit scope, straight runs, automatic landings and railings placed on stairs. Written for this project; not the host's code.
// Plain stand-in: runs are 1000 mm wide; a landing's path is the straight line from one run's end to the next run's start; railings follow the runs' outer edges.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture;

public enum StairsRunJustification { Left, Center, Right }
public enum RailPlacementPosition { Treads, Stringer }

public partial class StairsEditScope : IDisposable
{
    readonly Document doc;
    readonly string name;
    Stairs stairs;
    public StairsEditScope(Document document, string transactionName) { doc = document; name = transactionName; }
    // Makes a new stairs between two levels (and, the first time, the template's railing type).
    public ElementId Start(ElementId baseLevelId, ElementId topLevelId)
    {
        if (doc.IsModifiable) throw new InvalidOperationException("A transaction is open.");
        using var t = new Transaction(doc, name);
        t.Start();
        stairs = doc.AddElement(new Stairs(), BuiltInCategory.OST_Stairs);
        if (!doc.AllElements.OfType<RailingType>().Any()) doc.AddElement(new RailingType { FamilyName = "Railing" }, BuiltInCategory.OST_StairsRailing).Name = "900mm";
        t.Commit();
        return stairs.Id;
    }
    public ElementId Commit(IFailuresPreprocessor failuresPreprocessor) { var id = stairs.Id; stairs = null; return id; }
    // Leaving the scope uncommitted drops the stairs and its parts.
    public void Dispose()
    {
        if (stairs == null) return;
        using var t = new Transaction(doc, name);
        t.Start();
        doc.Delete(stairs.Id);
        t.Commit();
        stairs = null;
    }
}

public partial class RailingType : ElementType { }

public partial class StairsRun
{
    internal const double Width = 1000 / 304.8;
    internal XYZ side;
    // The run's path is its centre line: the location line moved by half the width for a side justification.
    public static StairsRun CreateStraightRun(Document document, ElementId stairsId, Line locationPath, StairsRunJustification justification)
    {
        var side = XYZ.BasisZ.CrossProduct(locationPath.Direction).Normalize() * (Width / 2);
        var move = justification == StairsRunJustification.Left ? -side : justification == StairsRunJustification.Right ? side : XYZ.Zero;
        var line = Line.CreateBound(locationPath.GetEndPoint(0) + move, locationPath.GetEndPoint(1) + move);
        var run = document.AddElement(new StairsRun { stairs = (Stairs)document.GetElement(stairsId), side = side }, BuiltInCategory.OST_StairsRuns);
        run.path = CurveLoop.Create(new List<Curve> { line });
        return run;
    }
    internal Line Edge(int sign) => Line.CreateBound(path.First().GetEndPoint(0) + side * sign, path.First().GetEndPoint(1) + side * sign);
}

public partial class StairsLanding
{
    public static IList<ElementId> CreateAutomaticLanding(Document document, ElementId firstRunId, ElementId secondRunId)
    {
        var first = (StairsRun)document.GetElement(firstRunId);
        var second = (StairsRun)document.GetElement(secondRunId);
        var landing = document.AddElement(new StairsLanding { stairs = first.stairs }, BuiltInCategory.OST_StairsLandings);
        landing.path = CurveLoop.Create(new List<Curve> { Line.CreateBound(first.path.First().GetEndPoint(1), second.path.First().GetEndPoint(0)) });
        return new List<ElementId> { landing.Id };
    }
}

public partial class Railing
{
    // One railing on each side of the stairs, hosted by it.
    public static ICollection<ElementId> Create(Document document, ElementId stairsOrRampId, ElementId railingTypeId, RailPlacementPosition placePosition)
    {
        var runs = ((Stairs)document.GetElement(stairsOrRampId)).GetStairsRuns().Select(i => (StairsRun)document.GetElement(i)).ToList();
        return new[] { 1, -1 }.Select(sign =>
        {
            var r = document.AddElement(new Railing { HostId = stairsOrRampId }, BuiltInCategory.OST_StairsRailing);
            r.SetTypeId(railingTypeId);
            r.path.AddRange(runs.Select(run => run.Edge(sign)));
            return r.Id;
        }).ToList();
    }
}
