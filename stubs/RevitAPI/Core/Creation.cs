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
        return fi;
    }
}
