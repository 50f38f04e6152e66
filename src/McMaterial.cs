/*
 * Extension helpers for Revit materials: painting a face, reading a category's default material,
 * resolving the material an element shows, listing materials, and creating a colored material with
 * a solid pattern. GetMaterial walks from a material parameter on the element type to the instance
 * and then to the category material, and an out flag reports when the category supplied the
 * result. Create and the one-argument GetMaterialDefault use McDocument.ActiveDocument. Create
 * reuses an existing material of the same name before making a new one.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public static class McMaterial
    {
        /// <summary>
        /// Document.Paint changes the model, so the caller must have a transaction open.
        /// </summary>
        public static void SetMaterialPaint(this Element elem, Face face, Material material)
        {
            ElementId id = elem.Id;
            elem.Document.Paint(id, face, material.Id);
        }
        public static Material GetMaterialDefault(this BuiltInCategory bic) { return bic.GetMaterialDefault(McDocument.ActiveDocument); }
        /// <summary>
        /// Any exception from the category lookup is swallowed and yields null; a category with no
        /// material also gives null.
        /// </summary>
        public static Material GetMaterialDefault(this BuiltInCategory bic, Document doc) { try { return doc.Settings.Categories[bic].Material; } catch { } return null; }

        /// <summary>
        /// Stages in order: a built-in material parameter on the type (a different one for Panel),
        /// then the same parameter on the instance, then "GP_Material" on the type and then the
        /// instance, and finally the category material. isByCategoryMaterial is true only when the
        /// category stage returned a non-null material.
        /// </summary>
        public static Material GetMaterial(this McElement mcelem, out bool isByCategoryMaterial)
        {
            isByCategoryMaterial = false;

            Document doc = mcelem.Element.Document;
            Element _element = mcelem.Element;
            if (mcelem.LinkElement != null)
            {
                doc = mcelem.Element.Document;
            }
            Element typeelement = _element.GetTypeElement();

            ElementId materialId = null;
            Material material = null;

            // An element without a type is read as its own type, so the type lookups below query
            // the instance.
            if (typeelement == null) { typeelement = _element; }

            Parameter par = null;

            if (_element is Panel)
            {
                par = typeelement.get_Parameter((BuiltInParameter)(-1002107));
            }
            else
            {
                par = typeelement.get_Parameter((BuiltInParameter)(-1005500));
                // The instance is tried when the type lacks the parameter or holds
                // InvalidElementId; for Panel only the type is read.
                if (par == null)
                {
                    par = _element.get_Parameter((BuiltInParameter)(-1005500));
                }
                else if (par.AsElementId() == ElementId.InvalidElementId)
                {
                    par = _element.get_Parameter((BuiltInParameter)(-1005500));
                }
            }



            if (par != null)
            {
                materialId = par.AsElementId();
                // A valid id that does not resolve to a Material leaves null here, with no
                // category fallback.
                if (materialId != ElementId.InvalidElementId) { material = doc.GetElement(materialId) as Material; }
                else if (material == null)
                {
                    //  Получаем из категории
                    material = doc.Settings.Categories[_element.BuiltCategory()].Material;
                    if (material != null) { isByCategoryMaterial = true; }
                }
            }
            else
            {
                // Reached only when no built-in parameter was found. A missing "GP_Material"
                // value, or one that does not resolve to a Material, leads to the category
                // material below.
                par = typeelement.LookupParameter("GP_Material");
                if (par == null) { par = _element.LookupParameter("GP_Material"); }
                if (par != null) { material = doc.GetElement(par.AsElementId()) as Material; }

                if (material == null)
                {
                    //  Получаем из категории
                    material = doc.Settings.Categories[_element.BuiltCategory()].Material;
                    if (material != null) { isByCategoryMaterial = true; }
                }
            }
            return material;
        }
        /// <summary>Все материалы в документе</summary> 
        public static IEnumerable<Material> GetMaterials(this Document doc) { return doc.GetElementsBy(typeof(Material), BuiltInCategory.OST_Materials).Cast<Material>(); }
        /// <summary> Создание материала</summary> 
        public static Material Create(string name, Color color, bool IsUserModifiable) { return Create(name, color, 0, IsUserModifiable); }
        /// <summary> Создание материала</summary> 
        public static Material Create(string name, Color color, int Transparency, bool IsUserModifiable)
        {
            Material material = null;
            Document doc = McDocument.ActiveDocument;
            // An existing material whose Name equals name exactly is returned untouched, so color
            // and transparency apply only to new ones. With IsUserModifiable true the method opens
            // and commits its own transaction; with false the caller must already have one open.
            if ((material = McMaterial.GetMaterials(doc).FirstOrDefault(x => x.Name == name)) == null)
            {
                if (IsUserModifiable == true)
                {
                    Transaction t1 = new Transaction(doc);
                    t1.Start("ChangeColor");
                    ElementId elId = Material.Create(doc, name);
                    material = doc.GetElement(elId) as Material;
                    material.Transparency = Transparency;

                    // The solid fill pattern is looked up first, then a pattern by its Russian
                    // name, then by "Solid fill", and finally ElementId(19) is used as given.
                    FillPatternElement FillPatternElement = CaltatraParameterFilterElement.GetFillPatternSolidElement(doc);
                    if (FillPatternElement == null)
                    {
                        FillPatternElement = CaltatraParameterFilterElement.GetFillPatternElement(doc, "Сплошная заливка");
                    }
                    if (FillPatternElement == null)
                    {
                        FillPatternElement = CaltatraParameterFilterElement.GetFillPatternElement(doc, "Solid fill");
                    }

                    ElementId FillPatternId = null;
                    if (FillPatternElement == null)
                    {
                        FillPatternId = new ElementId(19);
                    }
                    else
                    {
                        FillPatternId = FillPatternElement.Id;
                    }

                    // Surface and cut foreground both get the chosen pattern and color, and Color
                    // sets the material's shading color.
                    material.SurfaceForegroundPatternId = FillPatternId;
                    material.CutForegroundPatternId = FillPatternId;

                    material.SurfaceForegroundPatternColor = color;
                    material.CutForegroundPatternColor = color;
                    material.Color = color;
                    t1.Commit();
                }
                else
                {
                    // Same steps as above, without a transaction of its own.
                    ElementId elId = Material.Create(doc, name);
                    material = doc.GetElement(elId) as Material;
                    material.Transparency = Transparency;

                    FillPatternElement FillPatternElement = CaltatraParameterFilterElement.GetFillPatternSolidElement(doc);
                    if (FillPatternElement == null)
                    {
                        FillPatternElement = CaltatraParameterFilterElement.GetFillPatternElement(doc, "Сплошная заливка");
                    }
                    if (FillPatternElement == null)
                    {
                        FillPatternElement = CaltatraParameterFilterElement.GetFillPatternElement(doc, "Solid fill");
                    }

                    ElementId FillPatternId = null;
                    if (FillPatternElement == null)
                    {
                        FillPatternId = new ElementId(19);
                    }else
                    {
                        FillPatternId = FillPatternElement.Id;
                    }

                    material.SurfaceForegroundPatternId = FillPatternId;
                    material.CutForegroundPatternId = FillPatternId;

                    material.SurfaceForegroundPatternColor = color;
                    material.CutForegroundPatternColor = color;
                    material.Color = color;
                }
            }

            return material;
        }
    }
}
