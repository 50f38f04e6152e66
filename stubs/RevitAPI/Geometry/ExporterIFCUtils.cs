// Stand-in for the Revit 2022 host API: ExporterIFCUtils.ComputeAreaOfCurveLoops. Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.IFC;

public static partial class ExporterIFCUtils
{
    // area of the face bounded by the loops: the largest loop less the others
    public static double ComputeAreaOfCurveLoops(IList<CurveLoop> curveLoops)
    {
        if (curveLoops.Count == 0) return 0;
        var n = curveLoops[0].GetPlane().Normal;
        var areas = curveLoops.Select(l => Math.Abs(CurveLoop.Newell(l.Points()).DotProduct(n)) / 2).OrderByDescending(a => a).ToList();
        return areas[0] - areas.Skip(1).Sum();
    }
}
