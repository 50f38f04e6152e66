/*
 * Describes a shared project parameter bound to one element category, and creates or removes such
 * bindings in the active document. Every constructor fills the same properties, taking the GUID
 * from the caller or from McString.GetGuid, and builds a one-category CategorySet through the
 * active document's application, so a document must be open before any instance is made. Create
 * binds the list through CaltatraParamHelper and then allows variation between groups through
 * CaltatraParametersCreator. Delete turns that flag off first and then erases each binding by name and
 * type. Both either open their own transactions or run inside the caller's.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;

namespace Quavevia.Revit.DB
{
    public class McParameter
    {

        #region Поля

        /// <summary>
        /// Identity of the parameter; constructors without a Guid argument get it from
        /// McString.GetGuid using the name, the type and an instance flag.
        /// </summary>
        public Guid _Guid { get; set; }

        public String ToolTip { get; set; }

        public String Name { get; set; }

        public Boolean Visible { get; set; }

        /// <summary>
        /// Constructors without an instance argument fix this to true and also pass true to
        /// McString.GetGuid.
        /// </summary>
        public Boolean isInstance { get; set; }

        /// <summary>
        /// INVALID unless a group is passed to the constructor.
        /// </summary>
        public BuiltInParameterGroup Group { get; set; }

        public Boolean UserModifiable { get; set; }

        /// <summary>
        /// Set only by the constructors that take hideWhenNoValue; every other constructor leaves
        /// it false.
        /// </summary>
        public Boolean HideWhenNoValue { get; set; }

        /// <summary>
        /// Every constructor sets this to true; Create and Delete switch the matching document
        /// setting through CaltatraParametersCreator.
        /// </summary>
        public Boolean VariesAcrossGroups { get; set; }

        public ParameterType TypeParam { get; set; }

        /// <summary>
        /// A new set holding only the category of BuiltInCategory, made through the active
        /// document's application.
        /// </summary>
        public CategorySet Cats { get; set; }

        /// <summary>
        /// Same category as the one inside Cats; Delete turns it back into a BuiltInCategory, so it
        /// must be set before Delete runs.
        /// </summary>
        public Category Cat { get; set; }

        public BuiltInCategory BuiltInCategory { get; set; }
        #endregion
        #region КОНСТРУКТОРЫ
        /// <summary>
        /// Defaults shared by all overloads: VariesAcrossGroups and Visible true, empty ToolTip,
        /// Group INVALID, UserModifiable false, isInstance true, HideWhenNoValue false, and here a
        /// Text type with the GUID from McString.GetGuid(name, Text, true).
        /// </summary>
        public McParameter(String name, BuiltInCategory bic)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = McString.GetGuid(name, ParameterType.Text, true);
            ToolTip = "";
            Name = name;
            Visible = true;
            Group = BuiltInParameterGroup.INVALID;
            UserModifiable = false;
            TypeParam = ParameterType.Text;
            // Reading McDocument.ActiveDocument here means construction needs an open document;
            // ToCategory is called twice, once for Cats and once for Cat.
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = true;
        }

        /// <summary>
        /// The chosen type is stored and is also fed into the GUID derivation.
        /// </summary>
        public McParameter(String name, BuiltInCategory bic, ParameterType partype)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = McString.GetGuid(name, partype, true);
            ToolTip = "";
            Name = name;
            Visible = true;
            Group = BuiltInParameterGroup.INVALID;
            UserModifiable = false;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = true;
        }

        /// <summary>
        /// Takes the caller's GUID unchanged instead of deriving one.
        /// </summary>
        public McParameter(String name, Guid guid, BuiltInCategory bic, ParameterType partype)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = guid;
            ToolTip = "";
            Name = name;
            Visible = true;
            Group = BuiltInParameterGroup.INVALID;
            UserModifiable = false;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = true;
        }

        /// <summary>
        /// Adds the UserModifiable flag; the GUID is still derived with the instance flag fixed at
        /// true.
        /// </summary>
        public McParameter(String name, BuiltInCategory bic, ParameterType partype, Boolean userModifiable)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = McString.GetGuid(name, partype, true);
            ToolTip = "";
            Name = name;
            Visible = true;
            Group = BuiltInParameterGroup.INVALID;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = true;
        }

        public McParameter(String name, Guid guid, BuiltInCategory bic, ParameterType partype, Boolean userModifiable)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = guid;
            ToolTip = "";
            Name = name;
            Visible = true;
            Group = BuiltInParameterGroup.INVALID;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = true;
        }

        /// <summary>
        /// Adds the parameter group; all other values keep their defaults.
        /// </summary>
        public McParameter(String name, BuiltInCategory bic, ParameterType partype, BuiltInParameterGroup group, Boolean userModifiable)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = McString.GetGuid(name, partype, true);
            ToolTip = "";
            Name = name;
            Visible = true;
            Group = group;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = true;
        }

        /// <summary>
        /// Same as the group overload above but with the caller's GUID.
        /// </summary>
        public McParameter(String name, Guid guid, BuiltInCategory bic, ParameterType partype, BuiltInParameterGroup group, Boolean userModifiable)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = guid;
            ToolTip = "";
            Name = name;
            Visible = true;
            Group = group;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = true;
        }

        /// <summary>
        /// The instance flag is stored and also passed to GetGuid, so a type parameter (false) gets
        /// its GUID from GetGuid(name, partype, false) rather than with true.
        /// </summary>
        public McParameter(String name, BuiltInCategory bic, ParameterType partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable)
            : this(name, bic, partype, _isInstance, group, userModifiable, "")
        {
        }
        public McParameter(String name, BuiltInCategory bic, ParameterType partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, String toolTip)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = McString.GetGuid(name, partype, _isInstance);
            ToolTip = toolTip;
            Name = name;
            Visible = true;
            Group = group;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = _isInstance;
        }

        public McParameter(String name, Guid guid, BuiltInCategory bic, ParameterType partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, String toolTip)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = guid;
            ToolTip = toolTip;
            Name = name;
            Visible = true;
            Group = group;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = _isInstance;
        }

        /// <summary>
        /// Adds Visible; HideWhenNoValue stays false.
        /// </summary>
        public McParameter(String name, BuiltInCategory bic, ParameterType partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, String toolTip, Boolean visible)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = McString.GetGuid(name, partype, _isInstance);
            ToolTip = toolTip;
            Name = name;
            Visible = visible;
            Group = group;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = _isInstance;
        }

        public McParameter(String name, Guid guid, BuiltInCategory bic, ParameterType partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, String toolTip, Boolean visible)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = guid;
            ToolTip = toolTip;
            Name = name;
            Visible = visible;
            Group = group;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = _isInstance;
        }

        /// <summary>
        /// Sets HideWhenNoValue, which comes before toolTip in the argument order, unlike the
        /// overloads above; Visible stays true.
        /// </summary>
        public McParameter(String name, BuiltInCategory bic, ParameterType partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, Boolean hideWhenNoValue, String toolTip)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = McString.GetGuid(name, partype, _isInstance);
            ToolTip = toolTip;
            Name = name;
            Visible = true;
            Group = group;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = _isInstance;
            HideWhenNoValue = hideWhenNoValue;
        }

        public McParameter(String name, Guid guid, BuiltInCategory bic, ParameterType partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, Boolean hideWhenNoValue, String toolTip)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = guid;
            ToolTip = toolTip;
            Name = name;
            Visible = true;
            Group = group;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = _isInstance;
            HideWhenNoValue = hideWhenNoValue;
        }

        /// <summary>
        /// Sets every flag the class has; only the GUID is derived.
        /// </summary>
        public McParameter(String name, BuiltInCategory bic, ParameterType partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, Boolean hideWhenNoValue, String toolTip, Boolean visible)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = McString.GetGuid(name, partype, _isInstance);
            ToolTip = toolTip;
            Name = name;
            Visible = visible;
            Group = group;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = _isInstance;
            HideWhenNoValue = hideWhenNoValue;
        }

        /// <summary>
        /// Sets every property from its arguments, including the GUID.
        /// </summary>
        public McParameter(String name, Guid guid, BuiltInCategory bic, ParameterType partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, Boolean hideWhenNoValue, String toolTip, Boolean visible)
        {
            VariesAcrossGroups = true;
            BuiltInCategory = bic;
            _Guid = guid;
            ToolTip = toolTip;
            Name = name;
            Visible = visible;
            Group = group;
            UserModifiable = userModifiable;
            TypeParam = partype;
            CategorySet cats = McDocument.ActiveDocument.Application.Create.NewCategorySet();
            cats.Insert(CaltatraBuiltInCategory.ToCategory(bic));
            Cats = cats;
            Cat = CaltatraBuiltInCategory.ToCategory(bic);
            isInstance = _isInstance;
            HideWhenNoValue = hideWhenNoValue;
        }
        #endregion
        /// <summary>
        /// Binds each parameter, regenerates the document, then allows values to vary between
        /// groups. With isUsedTransaction the work runs in a transaction named Create; otherwise
        /// the caller must already hold an open transaction, as the Revit API needs one for these
        /// changes.
        /// </summary>
        public static void Create(List<McParameter> lst_pars, Boolean isUsedTransaction)
        {
            Document doc = McDocument.ActiveDocument;
            if (isUsedTransaction)
            {
                using (Transaction t = new Transaction(doc, "Create"))
                {
                    t.Start();

                    // Any exception from binding or from the group flag rolls the transaction
                    // back and is passed on to the caller.
                    try
                    {
                        CaltatraParamHelper.BindSharedParam(lst_pars);
                        // Regeneration runs between binding and setting the group flag; the branch
                        // without a transaction skips it.
                        doc.Regenerate();
                        CaltatraParametersCreator.SetAllowVaryBetweenGroups(lst_pars, true);
                    }
                    catch
                    {
                        t.RollBack();
                        throw;
                    }


                    t.Commit();
                }
            }
            else
            {
                // In this branch exceptions reach the caller and the document is not regenerated.
                CaltatraParamHelper.BindSharedParam(lst_pars);
                CaltatraParametersCreator.SetAllowVaryBetweenGroups(lst_pars, true);
            }
        }
        /// <summary>
        /// Same sequence as the overload above, but passes the explicit category list to
        /// BindSharedParam together with the parameters.
        /// </summary>
        public static void Create(List<McParameter> lst_pars, List<Category> cats, Boolean isUsedTransaction)
        {
            Document doc = McDocument.ActiveDocument;
            if (isUsedTransaction)
            {
                using (Transaction t = new Transaction(doc, "Create"))
                {
                    t.Start();
                    try
                    {
                        CaltatraParamHelper.BindSharedParam(lst_pars, cats);
                        doc.Regenerate();
                        CaltatraParametersCreator.SetAllowVaryBetweenGroups(lst_pars, true);
                    }
                    catch
                    {
                        t.RollBack();
                        throw;
                    }

                    t.Commit();
                }
            }
            else
            {
                CaltatraParamHelper.BindSharedParam(lst_pars, cats);
                CaltatraParametersCreator.SetAllowVaryBetweenGroups(lst_pars, true);
            }
        }
        /// <summary>
        /// Turns off variation between groups for the given parameters, then erases their shared
        /// bindings one by one, using either two transactions of its own or the caller's open one.
        /// </summary>
        public static void Delete(List<McParameter> parameters, Boolean isUsedTransaction)
        {
            List<McParameter> nonSharedParameters = new List<McParameter>();


            // Each parameter is rebuilt through the eight-argument constructor: the category comes
            // from converting Cat with BuiltCategory, the GUID is derived again by
            // McString.GetGuid from name, type and instance flag instead of being copied, and
            // HideWhenNoValue is not carried over. These copies are used only to reset the group
            // flag.
            foreach (McParameter param in parameters)
            {
                McParameter newParam = new McParameter(param.Name, CaltatraBuiltInCategory.BuiltCategory(param.Cat),
                    param.TypeParam, param.isInstance, param.Group, param.UserModifiable, param.ToolTip, param.Visible);
                nonSharedParameters.Add(newParam);
            }
            if (isUsedTransaction)
            {
                // The group flag is cleared and committed in its own transaction before any
                // binding is erased, so that change stays even if erasing fails later.
                using (Transaction tNoneShared = new Transaction(McDocument.ActiveDocument, "ParamsSetAllowVaryBetweenGroupsFalse"))
                {
                    tNoneShared.Start();

                    try
                    {
                        CaltatraParametersCreator.SetAllowVaryBetweenGroups(nonSharedParameters, false);
                    }
                    catch
                    {

                    }


                    tNoneShared.Commit();
                }
                using (Transaction t = new Transaction(McDocument.ActiveDocument, "ParamsDelete"))
                {
                    t.Start();

                    // Bindings are found by name and type, not by GUID; the catch inside the loop
                    // lets one failing parameter be skipped while the rest are still erased.
                    foreach (McParameter param in parameters)
                    {

                        try
                        {
                            CaltatraParametersCreator.EraseSharedParameterBinding1(McDocument.ActiveDocument.Application, param.Name, param.TypeParam);
                        }
                        catch { }


                    }

                    t.Commit();
                }
            }
            else
            {

                // Here the caller's transaction is used, the document is regenerated between
                // clearing the flag and erasing, and the first exception stops the loop and
                // reaches the caller.
                CaltatraParametersCreator.SetAllowVaryBetweenGroups(nonSharedParameters, false);
                McDocument.ActiveDocument.Regenerate();
                foreach (McParameter param in parameters)
                {
                    CaltatraParametersCreator.EraseSharedParameterBinding1(McDocument.ActiveDocument.Application, param.Name, param.TypeParam);
                }
            }
        }
    }
}
