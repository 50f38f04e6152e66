/*
 * Reads parameters from elements of a category and binds shared parameters to categories in a
 * document. GetParametersBy finds one element for each element type of a category and gathers its
 * instance and/or type parameters, dropping duplicates by parameter id. Each full BindSharedParam
 * overload walks the document's binding map looking for a binding with the same name, binding kind
 * and parameter type. Depending on what it finds, it merges categories through ReInsert, skips the
 * parameter, or creates a definition in a temporary shared parameter file and inserts a new
 * binding. For the length of the call, the temporary file replaces the application's
 * SharedParametersFilename. Each of those overloads restores the original name and deletes the
 * temporary file on both its normal and its catch path.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Quavevia.Revit.DB
{
    internal static class CaltatraParamHelper
    {
        /// <summary>
        /// Collects the parameters of an element, its type, or both, according to InsOrType. With
        /// InstanceOrType the element's own parameters come first and its type's parameters follow.
        /// The list can therefore hold two parameters with the same name, one from each source.
        /// </summary>
        public static List<Parameter> GetParameters(this Element e, ParType InsOrType)
        {
            List<Parameter> listparam = new List<Parameter>();
            if (InsOrType == ParType.Instance || InsOrType == ParType.InstanceOrType)
            {
                foreach (Parameter par in e.Parameters)
                {
                    listparam.Add(par);
                }
            }
            if (InsOrType == ParType.Type || InsOrType == ParType.InstanceOrType)
            {
                // An element with no type has InvalidElementId as its type id, so in that case
                // only instance parameters can be returned.
                if (e.GetTypeId() != ElementId.InvalidElementId)
                {
                    foreach (Parameter par in CaltatraElementType.GetTypeElement(e).Parameters)
                    {
                        listparam.Add(par);
                    }
                }
            }
            return listparam;
        }

        /// <summary>
        /// Returns the first parameter named equalparname found on any element of the category, or
        /// null when there is none. The isFirst flag makes the search stop at the first match.
        /// </summary>
        public static Parameter GetParameterBy(this Document doc, BuiltInCategory bic, ParType parhost, string equalparname)
        {
            return doc.GetParametersBy(null, bic, equalparname, parhost, true).FirstOrDefault();
        }

        /// <summary>
        /// Returns every distinct parameter named equalparname, taken from one representative
        /// element per element type of the category.
        /// </summary>
        public static List<Parameter> GetParametersBy(this Document doc, BuiltInCategory bic, ParType parhost, string equalparname)
        {
            return doc.GetParametersBy(null, bic, equalparname, parhost, false);
        }

        public static List<Parameter> GetParametersBy(this Document doc, Type type, BuiltInCategory bic, ParType parhost, string equalparname)
        {
            return doc.GetParametersBy(type, bic, equalparname, parhost, false);
        }

        /// <summary>
        /// Passing String.Empty as the name switches off name filtering, so all distinct parameters
        /// of the chosen kind are returned.
        /// </summary>
        public static List<Parameter> GetParametersBy(this Document doc, BuiltInCategory bic, ParType parhost)
        {
            return doc.GetParametersBy(null, bic, String.Empty, parhost, false);
        }

        /// <summary>
        /// Same as the previous overload, except that the element search is also limited to the
        /// given class when type is not null.
        /// </summary>
        public static List<Parameter> GetParametersBy(this Document doc, Type type, BuiltInCategory bic, ParType parhost)
        {
            return doc.GetParametersBy(type, bic, String.Empty, parhost, false);
        }

        /// <summary>
        /// Shared worker for the public overloads. For each element type in the category, it takes
        /// the first element whose type parameter equals that type's id and reads its parameters
        /// through GetParameters. If the category has no element types, it reads the first element
        /// of the category instead. Results are unique by parameter id, and their order follows the
        /// order in which types and parameters are visited.
        /// </summary>
        private static List<Parameter> GetParametersBy(this Document doc, Type type, BuiltInCategory bic, string equalparname, ParType parhost, bool isFirst)
        {
            List<Parameter> listparam = new List<Parameter>();
            // Holds the integer ids already added, so that a parameter shared by several types,
            // such as a shared or project parameter, appears only once.
            List<int> listIDpar = new List<int>();
            List<ElementType> elst = doc.GetElementTypesBy(type, bic).ToList();
            if (elst.Count > 0)
            {
                foreach (ElementType elt in elst)
                {
                    // Types with no placed element give null and add nothing. Type parameters are
                    // therefore only read through an element that uses the type.
                    Element e = GetFirstElementOfTypeWithBipString(doc, type, bic, BuiltInParameter.SYMBOL_ID_PARAM, elt.Id);
                    if (e != null)
                    {
                        foreach (Parameter par in e.GetParameters(parhost))
                        {
                            // An empty name means no filtering. The isFirst shortcut is only
                            // checked inside the named branch, so with an empty name the whole
                            // list is always built.
                            if (equalparname != String.Empty)
                            {
                                if (par.Definition.Name.Equals(equalparname))
                                {
                                    // Returns at once with a one-item list. Later types are not
                                    // visited, and the duplicate list is not needed.
                                    if (isFirst)
                                    {
                                        return new List<Parameter>() { par };
                                    }
                                    if (!listIDpar.Contains(par.Id.IntegerValue))
                                    {
                                        listIDpar.Add(par.Id.IntegerValue);
                                        listparam.Add(par);
                                    }
                                }
                            }
                            else if (!listIDpar.Contains(par.Id.IntegerValue))
                            {
                                listIDpar.Add(par.Id.IntegerValue);
                                listparam.Add(par);
                            }
                        }
                    }
                }
            }
            else
            {
                // Fallback for categories without element types, for example categories whose
                // elements carry no type. Only the first element found is examined.
                Element e = doc.GetElementsBy(type, bic).FirstOrDefault();

                // Type parameters are not read here, because the category offered no element type
                // to read them from. A request for ParType.Type therefore returns an empty list.
                if (e != null && parhost != ParType.Type)
                {
                    foreach (Parameter par in e.GetParameters(parhost))
                    {
                        if (equalparname != String.Empty)
                        {
                            if (par.Definition.Name.Equals(equalparname))
                            {
                                if (isFirst)
                                {
                                    return new List<Parameter>() { par };
                                }
                                if (!listIDpar.Contains(par.Id.IntegerValue))
                                {
                                    listIDpar.Add(par.Id.IntegerValue);
                                    listparam.Add(par);
                                }
                            }
                        }
                        else if (!listIDpar.Contains(par.Id.IntegerValue))
                        {
                            listIDpar.Add(par.Id.IntegerValue);
                            listparam.Add(par);
                        }
                    }
                }
            }
            return listparam;
        }

        /// <summary>
        /// Builds a collector for one category. When type is null, element types are excluded, so
        /// only placed elements match.
        /// </summary>
        private static FilteredElementCollector GetElementsOfType(Document doc, Type type, BuiltInCategory bic)
        {
            FilteredElementCollector elements = new FilteredElementCollector(doc);
            elements.OfCategory(bic);
            if (type != null)
            {
                elements.OfClass(type);
            }
            else
            {
                // Without this step the collector would also return ElementType objects of the
                // category, whose own SYMBOL_ID_PARAM does not hold the type id of an instance.
                elements.WhereElementIsNotElementType();
            }
            return elements;
        }
        /// <summary>
        /// Same as the category version, but with no category filter; used when the target category
        /// is null.
        /// </summary>
        private static FilteredElementCollector GetElementsOfType(Document doc, Type type)
        {
            FilteredElementCollector elements = new FilteredElementCollector(doc);
            if (type != null) elements.OfClass(type);
            else elements.WhereElementIsNotElementType();
            return elements;
        }

        /// <summary>
        /// Returns the first element whose value for the parameter bip is the element id typeId, or
        /// null when no element matches. It is used with SYMBOL_ID_PARAM to find an instance of a
        /// given type.
        /// </summary>
        private static Element GetFirstElementOfTypeWithBipString(Document doc, Type type, BuiltInCategory? targetCategory, BuiltInParameter bip, ElementId typeId)
        {
            FilteredElementCollector temp;
            if (targetCategory != null)
            {
                temp = GetElementsOfType(doc, type, (BuiltInCategory)targetCategory);
            }
            else
            {
                temp = GetElementsOfType(doc, type);
            }
            
            // Reads the built-in parameter's value from each candidate element; ElementId has a
            // constructor that takes a BuiltInParameter.
            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(bip));

            FilterNumericRuleEvaluator evaluator = new FilterNumericEquals();

            // FilterElementIdRule with FilterNumericEquals keeps only elements whose parameter
            // value is exactly typeId.
            ElementParameterFilter filter = new ElementParameterFilter(new FilterElementIdRule(provider, evaluator, typeId));

            return temp.WherePasses(filter).FirstElement();
        }
        
        /// <summary>
        /// Opens the named group in a definition file, creating the group if it is missing. When an
        /// exception is thrown, it shows two messages and returns null. A later call that uses a
        /// null group throws, and the BindSharedParam callers catch that.
        /// </summary>
        public static DefinitionGroup GetOrCreateSharedParamsGroup(DefinitionFile defFile, string grpName)
        {
            DefinitionGroup defGrp;

            // try to get the def group first
            try
            {
                // The Groups indexer gives null for an unknown name, which is what leads into the
                // create branch below.
                defGrp = defFile.Groups[grpName];

                if (defGrp == null)
                {
                    defGrp = defFile.Groups.Create(grpName);
                }
                return defGrp;
            }
            catch (System.Exception e)
            {
                // The message includes the group name, the file name and the group count, so the
                // failure can be traced to the file that was in use.
                CaltatraWindow.ErrorMsg(grpName + ":" + defFile.Filename + "\n\r" + defFile.Groups.Size.ToString(), "");
                
                MessageBox.Show(string.Format("ERROR: Failed to get or create Shared Params Group: {0}", e.Message));
                return null;
            } 
        }

        //создание Definition
        static private Definition CreateDF(this Definitions defs, string name, ParameterType type, bool isInstance, bool visible, ref Guid _guid, bool UserModifiable, string _toolTip, bool HideWhenNoValue)
        {
            // Builds an external definition from the given options; the GUID passed in becomes the
            // GUID of the shared parameter.
            ExternalDefinitionCreationOptions options =
                new ExternalDefinitionCreationOptions(name, type);
            options.Visible = visible;
            options.UserModifiable = UserModifiable;
            options.Description = _toolTip;
            options.GUID = _guid;
            // Any exception from setting HideWhenNoValue is swallowed, so the definition is still
            // created without that option.
            try
            {
                if (HideWhenNoValue)
                {
                    options.HideWhenNoValue = true;
                }
            }
            catch 
            { }
            return (Definition)defs.Create(options);
        }
        // создание ParameterDefinition
        static internal Definition GetOrCreateSharedParamDefinition(DefinitionGroup defGrp, ParameterType parType, bool isInstance, string parName, string GuidStr, bool visible, bool UserModifiable, string tooltip, bool HideWhenNoValue)
        {
            // Looks for an existing definition by name in this group. Callers pass a group from a
            // temporary file created during the same call, so only definitions made earlier in
            // that call can be found.
            Definition defFile = (Definition)defGrp.Definitions[parName];
            if (defFile != null)
            {
                // A definition with the right name but a different ParameterType is not reused,
                // and a new definition is requested instead.
                if (defFile.ParameterType != parType)
                {
                    defFile = null;
                }
            }
            //сюда входим если не нашли существуюший DEFFILE AND PARAMETER TYPE EQUALTIES
            if ((defFile == null))
            {
                Guid _guid = new Guid();
                Guid _guidtemp;
                // Callers here pass Guid.ToString(), which always parses, so the GUID from
                // McParameter is kept. Other strings fall through to McString.GetGuid.
                if (Guid.TryParse(GuidStr, out _guidtemp))
                {
                    _guid = _guidtemp;
                }
                else
                {
                    _guid = McString.GetGuid(GuidStr, parType, isInstance);
                }

                defFile = defGrp.Definitions.CreateDF(parName, parType, isInstance, visible, ref _guid, UserModifiable, tooltip, HideWhenNoValue);
            }
            return defFile;
        }

        /// <summary>
        /// Static text for the last failure of the BindSharedParam overloads that fill it: the
        /// exception message, the parameter name and the last step reached, joined by ":::". Those
        /// overloads reset it to empty on entry.
        /// </summary>
        static public string _string_error_create_parameter = "";

        /// <summary>
        /// Outcome codes. The full overloads return only eSuccessfullyBound or eFailed, while
        /// eAlreadyBound and eWrongParamType serve as per-parameter states inside the loop.
        /// </summary>
        public enum BindSharedParamResult
        {
            eAlreadyBound,
            eSuccessfullyBound,
            eWrongParamType,
            eWrongBindingType,
            eFailed
        }

        /// <summary>
        /// Single-parameter form that uses the active document.
        /// </summary>
        public static BindSharedParamResult BindSharedParam(McParameter par)
        {
            return BindSharedParam(new List<McParameter>() { par });
        }

        public static BindSharedParamResult BindSharedParam(Document doc, McParameter par)
        {
            return BindSharedParam(doc, new List<McParameter>() { par });
        }

        /// <summary>
        /// Same as the out overload, but the list of definitions is dropped.
        /// </summary>
        public static BindSharedParamResult BindSharedParam(List<McParameter> pars)
        {
            List<Definition> Pars_ID;
            return BindSharedParam(pars ,out Pars_ID);
        }

        /// <summary>
        /// Binds each McParameter to its own category in the active document and reports, through
        /// Pars_ID, the definition used or found for each handled parameter. Parameters are handled
        /// one at a time. A failure stops the loop, but bindings already made for earlier
        /// parameters are not undone here.
        /// </summary>
        public static BindSharedParamResult BindSharedParam(List<McParameter> pars, out List<Definition> Pars_ID)
        {
            _string_error_create_parameter = "";
            Pars_ID = new List<Definition>();

            // Always true, so error_in_proc is updated at each step and names the last step
            // reached in _string_error_create_parameter.
            bool test_Script = true;
            Document doc = McDocument.ActiveDocument;
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;

            // Saved so that the project's own shared parameter file setting can be put back after
            // the temporary file takes its place.
            string originalSharedParametersFileName = app.SharedParametersFilename;
            string SharedParametersFileName = "";

            string parname_string = "";

            string error_in_proc = "";
            try
            {

                DefinitionGroup defGroup = null;

                // Example: a parameter already bound as an instance parameter to Walls is
                // requested for Doors. Walls is copied into the new set, Doors is added, and
                // ReInsert leaves it bound to both. Requesting Walls again makes no change.
                foreach (McParameter parItem in pars)
                {
                    parname_string = parItem.Name;
                    Definition existDefin = null;

                    Category cat = parItem.Cat;
                    string parName = parItem.Name;
                    Guid parGuid = parItem._Guid;
                    Autodesk.Revit.DB.ParameterType parType = parItem.TypeParam;
                    bool visibleOrNoVis = parItem.Visible;
                    bool isInstanceOrType = parItem.isInstance;
                    bool UserModifiable = parItem.UserModifiable;
                    string tooltip =  parItem.ToolTip;
                    bool HideWhenNoValue = parItem.HideWhenNoValue;
                    BuiltInParameterGroup parGroup = parItem.Group;

                    BindSharedParamResult bind_result = BindSharedParamResult.eSuccessfullyBound;
                    // A new set for each parameter, so categories from one parameter's existing
                    // binding do not carry over to the next.
                    CategorySet sharedParameterBindingCatSet = app.Create.NewCategorySet();
                    //проверка существования привязки 
                    DefinitionBindingMapIterator iter = doc.ParameterBindings.ForwardIterator();
                    // Visits every binding in the document until the first one with the same name,
                    // binding kind and parameter type is found.
                    while (iter.MoveNext())
                    {
                        Definition _existDefinition = iter.Key;
                        ElementBinding curBinding = (ElementBinding)iter.Current;

                        // The == operators associate to the left, so the binding's kind is
                        // compared first, giving true for an InstanceBinding, and that result is
                        // then compared with isInstance. A type binding therefore matches only
                        // when isInstance is false.
                        if (parName.Equals(_existDefinition.Name) && curBinding.GetType() == typeof(InstanceBinding) == isInstanceOrType && parType == _existDefinition.ParameterType)
                        {
                            if (test_Script)
                            {
                                error_in_proc = "TYT1";
                            }
                            //проверка существования категории 
                            if (!curBinding.Categories.Contains(cat))
                            {
                                if (test_Script)
                                {
                                    error_in_proc = "TYT2";
                                }
                                //добавление новой категории
                                foreach (Category cat_ in curBinding.Categories)
                                {
                                    // Keeps all categories already bound, because ReInsert
                                    // replaces the binding with exactly the set built here.
                                    sharedParameterBindingCatSet.Insert(cat_);
                                }
                                existDefin = _existDefinition;
                                bind_result = BindSharedParamResult.eAlreadyBound;
                                break;
                            }
                            else
                            {
                                if (test_Script)
                                {
                                    error_in_proc = "IsOK";
                                }
                                // The category is already bound, so the parameter is skipped: no
                                // file, no definition and no binding change. The existing
                                // definition is still reported in Pars_ID.
                                bind_result = BindSharedParamResult.eWrongParamType;
                                Pars_ID.Add(_existDefinition);
                                break;
                            }
                        }
                    }

                    // Reached when no matching binding exists, or when one exists that lacks the
                    // category.
                    if (bind_result != BindSharedParamResult.eWrongParamType)
                    {
                        // The temporary file and its group are made only once per call, on the
                        // first parameter that needs them. The out argument fills
                        // SharedParametersFileName, and that stops later repeats.
                        if (SharedParametersFileName == "")
                        {

                            if (test_Script)
                            {
                                error_in_proc = "GetOrCreateSharedParamsFile";
                            }
                            DefinitionFile defFile =
                                GetOrCreateSharedParamsFile(app, out SharedParametersFileName);

                            if (test_Script)
                            {
                                error_in_proc = "GetOrCreateSharedParamsGroup";
                            }
                            defGroup =
                                GetOrCreateSharedParamsGroup(defFile, "QuaveviaDefinitionGroup");
                        }

                        if (test_Script)
                        {
                            error_in_proc = "isOk1";
                        }
                        // A binding that was found reuses its definition as it is. Otherwise a
                        // definition is taken from, or created in, the temporary group.
                        Definition definition = null;

                        if (existDefin == null)
                        {
                            // IF WE DIDND FIND EXISTING PARAMETERS
                            definition = GetOrCreateSharedParamDefinition(
                                defGroup, parType, isInstanceOrType, parName, parGuid.ToString(), visibleOrNoVis, UserModifiable, tooltip, HideWhenNoValue);
                        }
                        else
                        {
                            definition = existDefin;
                        }

                        if (test_Script)
                        {
                            error_in_proc = "isOk2";
                        }
                        // Adds the requested category after any copied ones; for a new binding
                        // this is the only category.
                        sharedParameterBindingCatSet.Insert(cat);

                        Autodesk.Revit.DB.Binding binding = null;
                        // The isInstance flag chooses the binding kind, and this must match the
                        // kind used in the search above for later calls to find the binding again.
                        if (isInstanceOrType)
                        {
                            binding = app.Create.NewInstanceBinding(sharedParameterBindingCatSet);
                        }
                        else
                        {
                            binding = app.Create.NewTypeBinding(sharedParameterBindingCatSet);
                        }
                        if (test_Script)
                        {
                            error_in_proc = "isOk3";
                        }
                        if (bind_result == BindSharedParamResult.eAlreadyBound)
                        {
                            if (test_Script)
                            {
                                error_in_proc = "isOk4";
                            }
                            // A failed ReInsert only shows a message, and the loop goes on to the
                            // next parameter.
                            if (!doc.ParameterBindings.ReInsert(definition, binding, parGroup))
                            {
                                CaltatraWindow.ErrorMsg(McLanguage.Get(ResLApp.Не_удалось_добавить_категорию_в_параметр) + ": " + definition.Name, "");
                            }
                        }
                        else
                        {
                            // A failed Insert throws, which sends control to the catch below and
                            // ends the whole call with eFailed.
                            if (!doc.ParameterBindings.Insert(definition, binding, parGroup))
                            {
                                throw new InvalidOperationException("Binding was not inserted: " + definition.Name);
                            }
                        }

                        if (test_Script)
                        {
                            error_in_proc = "isOk5";
                        }
                        // Holds the bound definition in the same order the parameters were
                        // handled.
                        Pars_ID.Add(definition);
                    }
                }
                //обратное возвращение ту которая была для проекта
                app.SharedParametersFilename = originalSharedParametersFileName;
                // DeleteTempFile ignores an empty name, which covers calls in which every
                // parameter was skipped and no file was made.
                DeleteTempFile(SharedParametersFileName);
                // Returned whenever no exception occurred, even if parameters were skipped or a
                // ReInsert failed.
                return BindSharedParamResult.eSuccessfullyBound;
            }
            catch (Exception e)
            {
                //обратное возвращение ту которая была для проекта
                app.SharedParametersFilename = originalSharedParametersFileName;
                DeleteTempFile(SharedParametersFileName);

                // parname_string and error_in_proc show which parameter and which step were active
                // when the exception was thrown.
                _string_error_create_parameter = (e.Message + ":::" + parname_string + ":::" + error_in_proc);
                return BindSharedParamResult.eFailed;
            }
        }

        /// <summary>
        /// Binds every parameter in pars to the same list of categories in the active document.
        /// Unlike the other overloads, categories already in an existing binding are not merged.
        /// </summary>
        public static BindSharedParamResult BindSharedParam(List<McParameter> pars, List<Category> cats)
        {
            _string_error_create_parameter = "";
            bool test_Script = true;
            Document doc = McDocument.ActiveDocument;
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;

            string originalSharedParametersFileName = app.SharedParametersFilename;
            string SharedParametersFileName = "";

            string parname_string = "";

            string error_in_proc = "";
            try
            {
                DefinitionGroup defGroup = null;
                // Built once and shared by every parameter in the call, since all of them get the
                // same categories.
                CategorySet sharedParameterBindingCatSet = app.Create.NewCategorySet();
                foreach (Category cat in cats)
                {
                    sharedParameterBindingCatSet.Insert(cat);
                }

                foreach (McParameter parItem in pars)
                {
                    parname_string = parItem.Name;
                    Definition existDefin = null;

                    string parName = parItem.Name;
                    Guid parGuid = parItem._Guid;
                    Autodesk.Revit.DB.ParameterType parType = parItem.TypeParam;
                    bool visibleOrNoVis = parItem.Visible;
                    bool isInstanceOrType = parItem.isInstance;
                    bool UserModifiable = parItem.UserModifiable;
                    string tooltip = parItem.ToolTip;
                    bool HideWhenNoValue = parItem.HideWhenNoValue;
                    BuiltInParameterGroup parGroup = parItem.Group;

                    BindSharedParamResult bind_result = BindSharedParamResult.eSuccessfullyBound;
                    //проверка существования привязки 
                    DefinitionBindingMapIterator iter = doc.ParameterBindings.ForwardIterator();
                    while (iter.MoveNext())
                    {
                        Definition _existDefinition = iter.Key;
                        ElementBinding curBinding = (ElementBinding)iter.Current;

                        // Uses the same name, binding kind and parameter type match as the
                        // single-category overloads.
                        if (parName.Equals(_existDefinition.Name) && curBinding.GetType() == typeof(InstanceBinding) == isInstanceOrType && parType == _existDefinition.ParameterType)
                        {
                            if (test_Script)
                            {
                                error_in_proc = "TYT1";
                            }
                            // In this overload a match only leads to a ReInsert; there is no
                            // category check and no skip.
                            existDefin = _existDefinition;
                            bind_result = BindSharedParamResult.eAlreadyBound;
                            break;
                        }
                    }

                    // Only eAlreadyBound or eSuccessfullyBound can be set above, so every
                    // parameter goes on to binding.
                    if (bind_result != BindSharedParamResult.eWrongParamType)
                    {
                        if (SharedParametersFileName == "")
                        {

                            if (test_Script)
                            {
                                error_in_proc = "GetOrCreateSharedParamsFile";
                            }
                            DefinitionFile defFile =
                                GetOrCreateSharedParamsFile(app, out SharedParametersFileName);

                            if (test_Script)
                            {
                                error_in_proc = "GetOrCreateSharedParamsGroup";
                            }
                            defGroup =
                                GetOrCreateSharedParamsGroup(defFile, "QuaveviaDefinitionGroup");
                        }

                        if (test_Script)
                        {
                            error_in_proc = "isOk1";
                        }
                        Definition definition = null;

                        if (existDefin == null)
                        {
                            // IF WE DIDND FIND EXISTING PARAMETERS
                            definition = GetOrCreateSharedParamDefinition(
                                defGroup, parType, isInstanceOrType, parName, parGuid.ToString(), visibleOrNoVis, UserModifiable, tooltip, HideWhenNoValue);
                        }
                        else
                        {
                            definition = existDefin;
                        }

                        if (test_Script)
                        {
                            error_in_proc = "isOk2";
                        }

                        // The binding holds only the categories in cats, so a ReInsert below drops
                        // any category the existing binding had that is not in cats.
                        Autodesk.Revit.DB.Binding binding = null;
                        if (isInstanceOrType)
                        {
                            binding = app.Create.NewInstanceBinding(sharedParameterBindingCatSet);
                        }
                        else
                        {
                            binding = app.Create.NewTypeBinding(sharedParameterBindingCatSet);
                        }
                        if (test_Script)
                        {
                            error_in_proc = "isOk3";
                        }
                        if (bind_result == BindSharedParamResult.eAlreadyBound)
                        {
                            if (test_Script)
                            {
                                error_in_proc = "isOk4";
                            }
                            // A failed ReInsert is reported with a message, and processing goes
                            // on.
                            if (!doc.ParameterBindings.ReInsert(definition, binding, parGroup))
                            {
                                CaltatraWindow.ErrorMsg(McLanguage.Get(ResLApp.Не_удалось_добавить_категорию_в_параметр) + ": " + definition.Name, "");
                            }
                        }
                        else
                        {
                            // A failed Insert throws, and the catch turns it into eFailed with the
                            // error text recorded.
                            if (!doc.ParameterBindings.Insert(definition, binding, parGroup))
                            {
                                throw new InvalidOperationException("Binding was not inserted: " + definition.Name);
                            }
                        }

                        if (test_Script)
                        {
                            error_in_proc = "isOk5";
                        }
                    }
                }
                //обратное возвращение ту которая была для проекта
                app.SharedParametersFilename = originalSharedParametersFileName;
                DeleteTempFile(SharedParametersFileName);
                // This overload returns no definitions and does not fill a Pars_ID list.
                return BindSharedParamResult.eSuccessfullyBound;
            }
            catch (Exception e)
            {
                //обратное возвращение ту которая была для проекта
                app.SharedParametersFilename = originalSharedParametersFileName;
                DeleteTempFile(SharedParametersFileName);

                _string_error_create_parameter = (e.Message + ":::" + parname_string + ":::" + error_in_proc);
                return BindSharedParamResult.eFailed;
            }
        }

        /// <summary>
        /// Returns the id of the first SharedParameterElement whose name equals sharedParamName, or
        /// InvalidElementId when none does. String.CompareTo is a culture-sensitive comparison.
        /// </summary>
        public static Autodesk.Revit.DB.ElementId GetSharedParameterElement(Document doc, string sharedParamName)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(SharedParameterElement));

            foreach (SharedParameterElement spe in collector.Cast<SharedParameterElement>())
            {
                // A result of 0 from CompareTo means the names are equal under the current
                // culture.
                if (spe.Name.CompareTo(sharedParamName) == 0)
                {
                    return spe.Id;
                }
            }
            return Autodesk.Revit.DB.ElementId.InvalidElementId;
        }

        /// <summary>
        /// Finds a SharedParameterElement by the definition's name alone, so two shared parameters
        /// with the same name give the first one the collector returns. Returns null when none
        /// matches.
        /// </summary>
        public static SharedParameterElement GetSharedParameterElement(this Definition definition, Document doc)
        {
            string sharedParamName = definition.Name;
            // сюда заходим только для общих параметров (Shared Parameters)
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(SharedParameterElement));

            foreach (SharedParameterElement spe in collector.Cast<SharedParameterElement>())
            {
                if (spe.Name.CompareTo(sharedParamName) == 0)
                {
                    return spe;
                }
            }
            return null;
        }

        /// <summary>
        /// Points the application at a new, empty temporary shared parameter file and opens it.
        /// Callers must later restore SharedParametersFilename and delete the file, as the
        /// BindSharedParam overloads do in both their normal and their catch paths.
        /// </summary>
        public static DefinitionFile GetOrCreateSharedParamsFile(Autodesk.Revit.ApplicationServices.Application app, out string fileName)
        {
            // чтобы не менять исходный файл shared params, который был прикреплен к проекту
            fileName = Path.GetTempFileName();
            // GetTempFileName creates a zero-byte file. It is removed here, so that only the .txt
            // file made next is left.
            System.IO.File.Delete(fileName);
            fileName += ".txt";
            // The file must exist before OpenSharedParameterFile can open it; the using block
            // closes it straight away.
            using (System.IO.File.Create(fileName)) { }

            app.SharedParametersFilename = fileName;
            return app.OpenSharedParameterFile();
        }

        /// <summary>
        /// Deletes the file, ignoring an empty name and any exception, so cleanup can never fail
        /// the caller.
        /// </summary>
        private static void DeleteTempFile(string fileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(fileName)) System.IO.File.Delete(fileName);
            }
            catch
            { }
        }

        /// <summary>
        /// Создание общего параметра для внесения данных
        /// </summary>
        public static BindSharedParamResult BindSharedParam(Document doc, List<McParameter> pars)
        {
            // Same per-category merge logic as the active-document overload, but on the given
            // document. It keeps no step tracking and returns no definitions. On failure it shows
            // a localized message box instead of filling the error text.
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;
            string originalSharedParametersFileName = app.SharedParametersFilename;
            string tempSharedParametersFilename = "";
            try
            {
                DefinitionGroup defGroup = null;
                foreach (McParameter parItem in pars)
                {
                    Definition existDefin = null;

                    Category cat = parItem.Cat;
                    string parName = parItem.Name;
                    Guid parGuid = parItem._Guid;
                    Autodesk.Revit.DB.ParameterType parType = parItem.TypeParam;
                    bool visibleOrNoVis = parItem.Visible;
                    bool isInstanceOrType = parItem.isInstance;
                    bool UserModifiable = parItem.UserModifiable;
                    string tooltip = parItem.ToolTip;
                    bool HideWhenNoValue = parItem.HideWhenNoValue;
                    BuiltInParameterGroup parGroup = parItem.Group;

                    BindSharedParamResult bind_result = BindSharedParamResult.eSuccessfullyBound;
                    // A new set for each parameter, so categories from one parameter's existing
                    // binding are not carried into the next.
                    CategorySet sharedParameterBindingCatSet = app.Create.NewCategorySet();
                    //проверка существования привязки 
                    DefinitionBindingMapIterator iter = doc.ParameterBindings.ForwardIterator();
                    while (iter.MoveNext())
                    {
                        Definition _existDefinition = iter.Key;
                        ElementBinding curBinding = (ElementBinding)iter.Current;

                        // Matches the first binding with the same name, binding kind and parameter
                        // type. Here too the == chain compares the binding kind with isInstance.
                        if (parName.Equals(_existDefinition.Name) && curBinding.GetType() == typeof(InstanceBinding) == isInstanceOrType && parType == _existDefinition.ParameterType)
                        {
                            //проверка существования категории 
                            if (!curBinding.Categories.Contains(cat))
                            {
                                //добавление новой категории
                                foreach (Category cat_ in curBinding.Categories)
                                {
                                    sharedParameterBindingCatSet.Insert(cat_);
                                }
                                existDefin = _existDefinition;
                                bind_result = BindSharedParamResult.eAlreadyBound;
                                break;
                            }
                            else
                            {
                                // The category is already bound, so this parameter is left
                                // unchanged.
                                bind_result = BindSharedParamResult.eWrongParamType;
                                break;
                            }
                        }
                    }

                    if (bind_result != BindSharedParamResult.eWrongParamType)
                    {
                        // The temporary file and group are created lazily on the first parameter
                        // that needs binding. The out name then blocks any repeat.
                        if (tempSharedParametersFilename == "")
                        {
                            defGroup =
                                GetOrCreateSharedParamsGroup(GetOrCreateSharedParamsFile(app, out tempSharedParametersFilename), "QuaveviaDefinitionGroup");
                        }
                        Definition definition = null;

                        if (existDefin == null)
                        {
                            // IF WE DIDND FIND EXISTING PARAMETERS
                            definition = GetOrCreateSharedParamDefinition(
                                defGroup, parType, isInstanceOrType, parName, parGuid.ToString(), visibleOrNoVis, UserModifiable, tooltip, HideWhenNoValue);
                        }
                        else
                        {
                            definition = existDefin;
                        }


                        // Added after the copied categories, so a ReInsert keeps the old
                        // categories and gains this one.
                        sharedParameterBindingCatSet.Insert(cat);

                        Autodesk.Revit.DB.Binding binding = null;
                        if (isInstanceOrType)
                        {
                            binding = app.Create.NewInstanceBinding(sharedParameterBindingCatSet);
                        }
                        else
                        {
                            binding = app.Create.NewTypeBinding(sharedParameterBindingCatSet);
                        }
                        // ReInsert replaces an existing binding, and Insert adds a new one; using
                        // Insert for an existing definition would not merge categories.
                        if (bind_result == BindSharedParamResult.eAlreadyBound)
                        {
                            if (!doc.ParameterBindings.ReInsert(definition, binding, parGroup))
                            {
                                CaltatraWindow.ErrorMsg(McLanguage.Get(ResLApp.Не_удалось_добавить_категорию_в_параметр) + ": " + definition.Name, "");
                            }
                        }
                        else
                        {
                            if (!doc.ParameterBindings.Insert(definition, binding, parGroup))
                            {
                                throw new InvalidOperationException("Binding was not inserted: " + definition.Name);
                            }
                        }
                    }
                }
                //обратное возвращение ту которая была для проекта


                app.SharedParametersFilename = originalSharedParametersFileName;
                DeleteTempFile(tempSharedParametersFilename);
                return BindSharedParamResult.eSuccessfullyBound;
            }
            catch
            {
                //обратное возвращение ту которая была для проекта
                app.SharedParametersFilename = originalSharedParametersFileName;
                DeleteTempFile(tempSharedParametersFilename);
                // Cleanup has already run above, so the message box is the only trace of the
                // failure, and the exception detail is not kept.
                MessageBox.Show(McLanguage.Get(ResLApp.Ошибка_при_попытке_создать_общий_параметр));
                return BindSharedParamResult.eFailed;
            }
        }
    }
}
