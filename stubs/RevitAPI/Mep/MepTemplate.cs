// Stand-in for the Revit 2022 host API: the MEP content a new project gets from its template (system types, duct,
// pipe and conduit types, insulation and lining types, fittings, conduit sizes). Written for this project; not the
// host's code.
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB;

internal static class MepTemplate
{
    // Called by Application.NewProjectDocument on each new project document.
    internal static void Add(Document doc)
    {
        foreach (var name in new[] { "Supply Air", "Return Air", "Exhaust Air" }) Type(doc, new MechanicalSystemType(), BuiltInCategory.OST_DuctSystem, "Mechanical System", name);
        foreach (var name in new[] { "Domestic Cold Water", "Domestic Hot Water", "Sanitary" }) Type(doc, new PipingSystemType(), BuiltInCategory.OST_PipingSystem, "Piping System", name);
        Type(doc, new DuctType { shape = ConnectorProfileType.Rectangular }, BuiltInCategory.OST_DuctCurves, "Rectangular Duct", "Radius Elbows / Taps");
        Type(doc, new DuctType { shape = ConnectorProfileType.Round }, BuiltInCategory.OST_DuctCurves, "Round Duct", "Taps");
        Type(doc, new PipeType(), BuiltInCategory.OST_PipeCurves, "Pipe Types", "Default");
        Type(doc, new ConduitType(), BuiltInCategory.OST_Conduit, "Conduit with Fittings", "Electrical Metallic Tubing (EMT)")
            .AddParameter(BuiltInParameter.RBS_CONDUIT_STANDARD_TYPE_PARAM, StorageType.String, "EMT");
        Type(doc, new ConduitType(), BuiltInCategory.OST_Conduit, "Conduit with Fittings", "Rigid Metal Conduit (RMC)")
            .AddParameter(BuiltInParameter.RBS_CONDUIT_STANDARD_TYPE_PARAM, StorageType.String, "RMC");
        Type(doc, new DuctInsulationType(), BuiltInCategory.OST_DuctInsulations, "Duct Insulation", "Fiberglass");
        Type(doc, new DuctLiningType(), BuiltInCategory.OST_DuctLinings, "Duct Lining", "Fiberglass");
        Type(doc, new PipeInsulationType(), BuiltInCategory.OST_PipeInsulations, "Pipe Insulation", "Fiberglass");
        foreach (var (bic, family) in new[] { (BuiltInCategory.OST_DuctFitting, "Duct Fitting"), (BuiltInCategory.OST_PipeFitting, "Pipe Fitting"), (BuiltInCategory.OST_ConduitFitting, "Conduit Fitting") })
        {
            var f = doc.AddElement(new Family { FamilyCategory = doc.Settings.Categories[bic] });
            f.Name = family;
            foreach (var kind in new[] { "Elbow", "Tee", "Union" }) Type(doc, new FamilySymbol { Family = f }, bic, family, kind);
        }
        // Nominal, inner and outer diameter and bend radius in inches (trade sizes 1/2" to 2").
        var settings = ConduitSizeSettings.GetConduitSizeSettings(doc);
        Sizes(settings, "EMT", new[,] { { 0.5, 0.622, 0.706, 4 }, { 0.75, 0.824, 0.922, 4.5 }, { 1, 1.049, 1.163, 5.75 }, { 1.25, 1.38, 1.51, 7.25 }, { 1.5, 1.61, 1.74, 8.25 }, { 2, 2.067, 2.197, 9.5 } });
        Sizes(settings, "RMC", new[,] { { 0.5, 0.632, 0.84, 4 }, { 0.75, 0.836, 1.05, 4.5 }, { 1, 1.063, 1.315, 5.75 }, { 1.25, 1.394, 1.66, 7.25 }, { 1.5, 1.624, 1.9, 8.25 }, { 2, 2.083, 2.375, 9.5 } });
    }

    static T Type<T>(Document doc, T type, BuiltInCategory bic, string family, string name) where T : ElementType
    {
        doc.AddElement(type, bic);
        type.FamilyName = family;
        type.Name = name;
        return type;
    }

    static void Sizes(ConduitSizeSettings settings, string standard, double[,] inches)
    {
        var sizes = new ConduitSizes();
        for (int i = 0; i < inches.GetLength(0); i++)
            sizes.sizes.Add(new ConduitSize(inches[i, 0] / 12, inches[i, 1] / 12, inches[i, 2] / 12, inches[i, 3] / 12, true, true));
        settings.standards[standard] = sizes;
    }
}
