// Stand-in for the Revit 2022 host API: categories of a document (one per built-in category, named after it),
// CategorySet and CategoryType. Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB;

public enum CategoryType { Invalid = 0, Model = 1, Annotation = 2, Internal = 3, AnalyticalModel = 4 }

public partial class Category
{
    static readonly string[] annotation = { "Dimensions", "TextNotes", "Grids", "Levels", "GridChains", "SpotElevations", "MultiCategoryTags", "KeynoteTags",
        "GenericAnnotation", "RevisionClouds", "Viewers", "SectionBox", "ScheduleGraphics", "ViewportLabel", "AssemblyViewLabel", "Elev", "Sections", "Cameras", "CLines" };
    static readonly string[] internalOnes = { "Materials", "FillPatterns", "LinePatterns", "Phases", "DesignOptions", "Schedules", "Views", "ScheduleViewParamGroup", "AreaSchemes", "Revisions" };

    internal Category(Document doc, BuiltInCategory bic)
    {
        Document = doc;
        BuiltInCategory = bic;
        Id = new ElementId(bic);
        var raw = bic.ToString().Substring(4);
        Name = Regex.Replace(raw.Replace("_", " "), "(?<=[a-z])(?=[A-Z])", " ");
        CategoryType = annotation.Contains(raw) || raw.EndsWith("Tags") ? CategoryType.Annotation : internalOnes.Contains(raw) ? CategoryType.Internal : CategoryType.Model;
    }

    internal Document Document { get; }
    internal BuiltInCategory BuiltInCategory { get; }
    public ElementId Id { get; }
    public string Name { get; }
    public CategoryType CategoryType { get; }
    public bool AllowsBoundParameters => CategoryType == CategoryType.Model || BuiltInCategory is BuiltInCategory.OST_ProjectInformation or BuiltInCategory.OST_Sheets
        or BuiltInCategory.OST_Views or BuiltInCategory.OST_Materials or BuiltInCategory.OST_Levels or BuiltInCategory.OST_Grids or BuiltInCategory.OST_Revisions;
    public bool IsCuttable => CategoryType == CategoryType.Model;
    public bool HasMaterialQuantities => CategoryType == CategoryType.Model;
    public Category Parent => null;
    public Material Material { get; set; }
    public Color LineColor { get; set; } = new Color(0, 0, 0);
    public bool CanAddSubcategory => CategoryType == CategoryType.Model;

    public static Category GetCategory(Document doc, BuiltInCategory bic) => doc.Settings.Categories[bic];
    public static Category GetCategory(Document doc, ElementId id) => doc.Settings.Categories.FirstOrDefault(c => c.Id == id);
    public static bool IsBuiltInCategoryValid(BuiltInCategory bic) => bic != BuiltInCategory.INVALID && Enum.IsDefined(typeof(BuiltInCategory), bic);
    public override bool Equals(object obj) => obj is Category c && c.Id == Id;
    public override int GetHashCode() => Id.GetHashCode();
}

public partial class Categories : IEnumerable<Category>
{
    readonly Dictionary<BuiltInCategory, Category> byBic = new Dictionary<BuiltInCategory, Category>();

    internal Categories(Document doc)
    {
        foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
            if (bic != BuiltInCategory.INVALID) byBic[bic] = new Category(doc, bic);
    }
    public int Size => byBic.Count;
    public bool IsEmpty => byBic.Count == 0;
    public Category this[BuiltInCategory bic] => byBic.TryGetValue(bic, out var c) ? c : null;
    public Category this[string name] => byBic.Values.FirstOrDefault(c => c.Name == name);
    public bool Contains(string name) => this[name] != null;
    public IEnumerator<Category> GetEnumerator() => byBic.Values.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

public partial class CategorySet : IEnumerable<Category>
{
    readonly List<Category> items = new List<Category>();
    public CategorySet() { }
    public int Size => items.Count;
    public bool IsEmpty => items.Count == 0;
    public bool Insert(Category c) { if (c == null || Contains(c)) return false; items.Add(c); return true; }
    public bool Erase(Category c) => items.Remove(c);
    public bool Contains(Category c) => items.Contains(c);
    public void Clear() => items.Clear();
    public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    public CategorySetIterator ForwardIterator() => new CategorySetIterator(items);
}

public partial class CategorySetIterator
{
    readonly List<Category> items;
    int index = -1;
    internal CategorySetIterator(List<Category> items) { this.items = items; }
    public bool MoveNext() => ++index < items.Count;
    public void Reset() => index = -1;
    public object Current => items[index];
}
