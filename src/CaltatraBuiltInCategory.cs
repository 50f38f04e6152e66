/*
 * Converts between BuiltInCategory values and Category objects of McDocument.ActiveDocument, and
 * builds lists of model, annotation and analytical categories that accept bound parameters.
 * AllowsBoundParameters scans every enum value and keeps the valid ones whose category allows
 * bound parameters. AllowsBoundParametersCategories resolves those through the document's category
 * settings and checks them again. The three typed lists are cached in static fields on the first
 * call that finds them empty, so they reflect whichever document was active then. API exceptions
 * are swallowed, and the affected category is simply skipped.
 */
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public static class CaltatraBuiltInCategory
    {
        // Классификация категорий    
        public static BuiltInCategory BuiltCategory(this Category cat)
        {
            // The enum cast itself cannot throw, so the catch mainly turns a null category into
            // INVALID.
            try { return (BuiltInCategory)cat.Id.IntegerValue; }
            catch { return BuiltInCategory.INVALID; }
        }
        public static List<Category> AllowsBoundParametersCategories()
        {
            List<BuiltInCategory> allowsBoundParameters = AllowsBoundParameters();

            List<Category> lstbics = new List<Category>();
            foreach (BuiltInCategory item in allowsBoundParameters)
            {
                try
                {
                    // Any category whose lookup throws or returns null is dropped silently.
                    if (item.ToCategory() != null)
                    {
                        Category cat = item.ToCategory();
                        if (cat.AllowsBoundParameters)
                        {
                            lstbics.Add(cat);
                        }
                    }
                }
                catch { }
            }
            return lstbics;
        }
        public static List<BuiltInCategory> AllowsBoundParameters()
        {
            List<BuiltInCategory> lstbics = new List<BuiltInCategory>();
            // Every enum value is tried, and Category.IsBuiltInCategoryValid filters out ids that
            // are not real categories before the document is asked.
            foreach (BuiltInCategory bic in System.Enum.GetValues(typeof(BuiltInCategory)))
            {
                if (Category.IsBuiltInCategoryValid(bic))
                {
                    try
                    {
                        // GetCategory can give null here; the resulting exception on
                        // AllowsBoundParameters is caught and the value skipped.
                        Category cat = Category.GetCategory(McDocument.ActiveDocument, bic);
                        if (cat.AllowsBoundParameters)
                        {
                            lstbics.Add(bic);
                        }
                    }
                    catch { }
                }
            }
            return lstbics;
        }
        internal static List<BuiltInCategory> ExcludeNotModelBics()
        {
            // A fixed list of raw category ids dropped from the model list; a new list is built on
            // every call, including once per candidate in ModelCategories.
            return new List<BuiltInCategory>()
            {
                (BuiltInCategory)(-2009013),
                (BuiltInCategory)(-2003100),
                (BuiltInCategory)(-2001352),
                (BuiltInCategory)(-2000700),
                (BuiltInCategory)(-2003101)
            };
        }
        /// <summary>
        /// An empty list means "not computed yet", so a computation that finds nothing runs again
        /// on every call; the field is internal and mutable, so it can be cleared to force a
        /// rebuild.
        /// </summary>
        internal static List<BuiltInCategory> _lst_model_categories = new List<BuiltInCategory>();
        public static List<BuiltInCategory> ModelCategories()
        {
            if (_lst_model_categories.Count == 0)
            {
                List<BuiltInCategory> commodelcats = AllowsBoundParametersCategories()
                    .Where(x => x.CategoryType == CategoryType.Model).Select(x => x.BuiltCategory())
                    .Where(x => !ExcludeNotModelBics().Contains(x)).ToList();
                // These two raw ids are appended after filtering, so they are included whether or
                // not they passed the bound-parameter and model-type checks.
                commodelcats.Add((BuiltInCategory)(-2000999));
                commodelcats.Add((BuiltInCategory)(-2000997));

                _lst_model_categories = commodelcats;
                return commodelcats;
            }
            else return _lst_model_categories;
        }
        internal static List<BuiltInCategory> _lst_Annotation_categories = new List<BuiltInCategory>();
        public static List<BuiltInCategory> AnnotationCategories()
        {
            if (_lst_Annotation_categories.Count == 0)
                return _lst_Annotation_categories = AllowsBoundParametersCategories()
                .Where(x => x.CategoryType == CategoryType.Annotation)
                .Select(x => x.BuiltCategory()).ToList();
            else return _lst_Annotation_categories;
        }
        internal static List<BuiltInCategory> _lst_AnalyticalModel_categories = new List<BuiltInCategory>();

        public static List<BuiltInCategory> AnalyticalModelCategories()
        {
            if (_lst_AnalyticalModel_categories.Count == 0)
                return _lst_AnalyticalModel_categories = AllowsBoundParametersCategories()
                .Where(x => x.CategoryType == CategoryType.AnalyticalModel)
                .Select(x => x.BuiltCategory()).ToList();
            else return _lst_AnalyticalModel_categories;
        }

        public static Category ToCategory(this BuiltInCategory bic)      // JalmeLix
        {
            // The document's category indexer throws for ids it cannot resolve; that case is
            // reported as null.
            try { return McDocument.ActiveDocument.Settings.Categories[bic]; }
            catch { return null; }
        }
        public static CategoryType GetCategoryType(this BuiltInCategory bic)       // JalmeLix
        {
            // IsBuiltInCategoryValid - Определяет, является ли указанный BuiltInCategory допустимым идентификатором категории.
            if (Category.IsBuiltInCategoryValid(bic)) return bic.ToCategory()?.CategoryType ?? CategoryType.Invalid;
            else return CategoryType.Invalid;
        }
        public static CategoryType GetCategoryType(this Element elem)      // JalmeLix
        {
            // Returns Invalid for an element failing IsValid, for an id that is not a built-in
            // category, or for one the active document cannot resolve.
            if (elem.IsValid())
            {
                BuiltInCategory bic = elem.BuiltCategory();
                if (Category.IsBuiltInCategoryValid(bic))
                {
                    Category cats = bic.ToCategory();
                    if (cats != null) return cats.CategoryType;
                }
            }
            return CategoryType.Invalid;
        }

    }
}
