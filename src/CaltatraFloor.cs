/*
 * Reads floor and ceiling data: the floor's sketch and its profile loops, the model curves behind
 * each loop, thickness and area. GetModelСurves ties each profile curve to a dependent ModelCurve
 * by comparing UniqueId values, keeping the sketch's loop and curve order. Thickness comes from
 * summing compound-structure layer widths, with the element solid's height as a fallback where no
 * structure exists. Floor area prefers the computed area parameter and otherwise sums base-loop
 * areas of the solid's top faces.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public static class CaltatraFloor
    {
        public static Sketch GetSketch(this Floor floor)            // JalmeLix
        {
            // Takes the first dependent element that is a Sketch.
            return floor.GetDependentElements(null).Where(x => x.ToElement() is Sketch).FirstOrDefault().ToElement() as Sketch;
        }
        public static List<CurveArray> GetProfile(this Floor floor) // JalmeLix
        {
            List<CurveArray> lst = new List<CurveArray>();
            // Copies the sketch's loops into a list, one CurveArray per loop, in the sketch's
            // order.
            foreach (CurveArray i in floor.GetSketch().Profile) { lst.Add(i); }
            return lst;
        }
        public static List<List<ModelCurve>> GetModelСurves(this Floor floor)       // JalmeLix
        {
            // Deferred query: each First call below re-walks the dependents and resolves them to
            // elements again.
            IEnumerable<ModelCurve> modelcurves = floor.GetDependentElements(null).Select(x => x.ToElement()).Where(x => x is ModelCurve).Cast<ModelCurve>();

            List<CurveArray> lstcuv = floor.GetProfile();
            List<List<ModelCurve>> lstlst = new List<List<ModelCurve>>();
            foreach (CurveArray carr in lstcuv)
            {
                List<ModelCurve> lstтsel = new List<ModelCurve>();
                foreach (Curve cur in carr)
                {
                    // Throws InvalidOperationException if no dependent model curve has the same
                    // UniqueId as the profile curve.
                    ModelCurve findMC = modelcurves.First(x => x.GeometryCurve.UniqueId() == cur.UniqueId());
                    lstтsel.Add(findMC);
                }
                lstlst.Add(lstтsel);
            }
            return lstlst;
        }
        public static List<ModelCurve> GetBaseModelCurves(this Floor floor)         // JalmeLix
        {
            // The first profile loop; a floor without loops makes the index throw.
            return floor.GetModelСurves()[0];
        }
        public static double GetThickness(this FloorType floortype) // JalmeLix
        {
            double Result = 0;

            // Without a compound structure the result stays 0; an exception while reading layers
            // keeps the partial sum gathered so far.
            CompoundStructure compoundStructure = floortype.GetCompoundStructure();
            if (compoundStructure != null)
            {
                // В общем случае структура может отсутствовать и может быть составной
                try
                {
                    foreach (CompoundStructureLayer layer in compoundStructure.GetLayers())
                    {
                        Result += layer.Width;
                    }
                }
                catch { }
            }

            return Result;
        }

        public static double GetArea(this Floor floor)              // JalmeLix
        {
            // Uses the computed area when the parameter exists and has a value, otherwise the
            // geometric approximation.
            Parameter param = floor.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
            if (param != null && param.HasValue) { return param.AsDouble(); }
            return floor.BaseAreaApprox();
        }
        public static double BaseAreaApprox(this Floor floor)       // JalmeLix
        {
            // Sums the base-loop areas of all top faces of the floor solid.
            return floor.GetSolid().GetFaces(SubfaceType.Top).Select(x => x.CurveloopBase()).Select(x => x.Area()).Sum();
        }
        public static double GetThickness(this Floor floor)         // JalmeLix
        {
            double Result = floor.get_Parameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM).AsDouble();
            // Below 0.1.ToFt() the layer widths are added onto the parameter value already held,
            // not put in its place. For example, 0.05 with layers 0.3 and 0.2 gives 0.55.
            if (Result < 0.1.ToFt())
            {
                // Тоже, что и floor.FloorType.CompoundStructure.Width
                CompoundStructure compoundStructure = (floor.GetTypeElement() as FloorType).GetCompoundStructure();
                if (compoundStructure != null)
                {
                    // В общем случае структура может отсутствовать и может быть составной
                    try
                    {
                        foreach (CompoundStructureLayer layer in compoundStructure.GetLayers())
                        {
                            Result += layer.Width;
                        }
                    }
                    catch { }
                }
                else { Result = floor.GetSolid().Height(); }
            }

            return Result;
        }
        public static double GetThickness(this Ceiling ceiling)     // JalmeLix
        {
            // Высота куполообразного возможно будет определена неправильно
            CeilingType ceilingtype = ceiling.GetTypeElement() as CeilingType;
            double Result = 0;

            // Тоже, что и floor.FloorType.CompoundStructure.Width
            CompoundStructure compoundStructure = ceilingtype.GetCompoundStructure();
            // No try block here, so an exception while reading layers propagates to the caller.
            if (compoundStructure != null)
            {
                // В общем случае структура может отсутствовать и может быть составной
                foreach (CompoundStructureLayer layer in compoundStructure.GetLayers())
                {
                    Result += layer.Width;
                }
            }
            else { Result = ceiling.GetSolid().Height(); }

            return Result;
        }
        public static double GetThickness(this CeilingType ceilingtype)
        {
            // Тоже, что и floor.FloorType.CompoundStructure.Width
            double Result = 0;
            CompoundStructure compoundStructure = ceilingtype.GetCompoundStructure();
            // A ceiling type without a compound structure reports 0.
            if (compoundStructure != null)
            {
                // В общем случае структура может отсутствовать и может быть составной
                foreach (CompoundStructureLayer layer in compoundStructure.GetLayers())
                {
                    Result += layer.Width;
                }
            }
            return Result;
        }
    }
}
