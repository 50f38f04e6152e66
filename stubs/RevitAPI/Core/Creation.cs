// Stand-in for the Revit 2022 host API: the creation factories of the application and the document (the
// general ones; each area adds its own). Written for this project; not the host's code.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation;

public partial class Application
{
    internal Application(ApplicationServices.Application app) { }
    public CategorySet NewCategorySet() => new CategorySet();
    public Options NewGeometryOptions() => new Options();
    public CurveArray NewCurveArray() => new CurveArray();
    public InstanceBinding NewInstanceBinding(CategorySet categories) => new InstanceBinding(categories);
    public TypeBinding NewTypeBinding(CategorySet categories) => new TypeBinding(categories);
}

public partial class Document
{
    internal Document(DB.Document doc) { Doc = doc; }
    internal DB.Document Doc { get; }

    public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) =>
        NewFamilyInstance(location, symbol, null, level, structuralType);
    public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
    {
        var fi = Doc.AddElement(new FamilyInstance { Symbol = symbol, Host = host, StructuralType = structuralType }, symbol.Category.BuiltInCategory);
        fi.Place(new LocationPoint(location));
        fi.Name = symbol.Name;
        if (level != null) fi.LevelId = level.Id;
        // A structural column's base and top offsets over its level (its base and top level), a framing's elevations
        // of its bottom and top over its level (reported, read-only) and the level offsets of its two ends (its top):
        // from where its symbol's box stands, then as set.
        var bic = symbol.Category.BuiltInCategory;
        if (bic != BuiltInCategory.OST_StructuralColumns && bic != BuiltInCategory.OST_StructuralFraming) return fi;
        var box = fi.get_BoundingBox(null);
        double bottom = (box?.Min.Z ?? location.Z) - (level?.Elevation ?? 0), top = bottom + (box == null ? 0 : box.Max.Z - box.Min.Z);
        bool column = bic == BuiltInCategory.OST_StructuralColumns;
        fi.AddParameter(column ? BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM : BuiltInParameter.STRUCTURAL_ELEVATION_AT_BOTTOM, StorageType.Double, bottom, !column);
        fi.AddParameter(column ? BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM : BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP, StorageType.Double, top, !column);
        if (!column)
        {
            fi.AddParameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION, StorageType.Double, top);
            fi.AddParameter(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION, StorageType.Double, top);
        }
        return fi;
    }
}
