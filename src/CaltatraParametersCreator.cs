/*
 * Removes parameter bindings from a document and sets whether parameter values may vary between
 * group instances. The erase methods walk the binding map, find the first definition with a given
 * name and parameter type, and remove its binding. SetAllowVaryBetweenGroups finds the
 * definitions, either through the binding map or through an element's parameter lookup. It changes
 * only internal definitions whose current setting differs, and it swallows any exception, so a
 * failure for one name does not stop the rest.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Параметры и проекта и общие 
    /// </summary>
    internal static class CaltatraParametersCreator
    {
        /// <summary>
        /// Removes from the active UI document the first binding whose definition has the given
        /// name and parameter type. Returns true only if a binding was found and Remove was called.
        /// </summary>
        public static bool EraseSharedParameterBinding1(Autodesk.Revit.ApplicationServices.Application app, string name, ParameterType type)
        {
            BindingMap _Bmap = McDocument.ActiveUIDocument.Document.ParameterBindings;
            DefinitionBindingMapIterator _iterator = ((DefinitionBindingMap)_Bmap).ForwardIterator();
            _iterator.Reset();
            Definition definition = null;
            while (_iterator.MoveNext())
            {
                // Name matching is exact and case-sensitive; the type check keeps same-named
                // parameters of another type in place.
                if (_iterator.Key != null && _iterator.Key.Name == name && type == _iterator.Key.ParameterType)
                {
                    definition = _iterator.Key;
                    break;
                }
            }

            if (definition != null)
            {
                _Bmap.Remove(definition);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same search and removal as the method above, but on the document passed in rather than
        /// the active one.
        /// </summary>
        internal static bool EraseProjectParameter(Document doc, string name, ParameterType type)
        {
            BindingMap _Bmap = doc.ParameterBindings;
            DefinitionBindingMapIterator _iterator = ((DefinitionBindingMap)_Bmap).ForwardIterator();
            _iterator.Reset();
            Definition definition = null;
            while (_iterator.MoveNext())
            {
                if (_iterator.Key != null && _iterator.Key.Name == name && type == _iterator.Key.ParameterType)
                {
                    definition = _iterator.Key;
                    break;
                }
            }

            if (definition != null)
            {

                _Bmap.Remove(definition);
                return true;

            }
            return false;
        }

        /// <summary>
        /// Returns the first bound definition with the given name, whatever its type or binding
        /// kind, or null when none matches.
        /// </summary>
        static Definition ParameterDefinition(Document doc, string name)
        {
            DefinitionBindingMapIterator iterator = doc.ParameterBindings.ForwardIterator();
            iterator.Reset();
            Definition definition;
            while (iterator.MoveNext())
            {
                definition = iterator.Key as Definition;
                if (definition != null && definition.Name.Equals(name))
                {
                    return definition;
                }
            }
            return null;
        }
        /// <summary>
        /// Applies isGroupVary to every parameter in pars, looked up by name among the active
        /// document's bindings.
        /// </summary>
        public static void SetAllowVaryBetweenGroups(List<McParameter> pars, bool isGroupVary)
        {
            Document doc = McDocument.ActiveDocument;

            foreach (var item in pars)
            {
                Definition definition = ParameterDefinition(doc, item.Name);
                if (definition != null)
                {
                    // Only internal definitions have a setting for varying across groups, so other
                    // definition kinds are skipped.
                    Autodesk.Revit.DB.InternalDefinition idDefinition = definition as Autodesk.Revit.DB.InternalDefinition;
                    if (idDefinition != null)
                    {
                        // Calls the setter only when the value really changes, which avoids a
                        // needless document change.
                        if (idDefinition.VariesAcrossGroups != isGroupVary)
                        {
                            try
                            {
                                idDefinition.SetAllowVaryBetweenGroups(doc, isGroupVary);
                            }
                            catch { }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Looks each name up on the element. A missing parameter makes LookupParameter give null
        /// and the property access throw, and the catch then skips that name.
        /// </summary>
        public static void SetAllowVaryBetweenGroups(Element el, IList<string> lststrParam, bool isGroupVary)
        {
            foreach (string parname in lststrParam)
            {
                try
                {
                    Autodesk.Revit.DB.InternalDefinition idDefinition = el.LookupParameter(parname).Definition as Autodesk.Revit.DB.InternalDefinition;
                    if (idDefinition != null)
                    {
                        if (idDefinition.VariesAcrossGroups != isGroupVary)
                        {
                            idDefinition.SetAllowVaryBetweenGroups(el.Document, isGroupVary);
                        }
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Single-name form; a missing parameter or a failed setter is ignored in the same way.
        /// </summary>
        public static void SetAllowVaryBetweenGroups(Element el, string str, bool isGroupVary)
        {
            try
            {
                Autodesk.Revit.DB.InternalDefinition idDefinition = el.LookupParameter(str).Definition as Autodesk.Revit.DB.InternalDefinition;
                if (idDefinition != null)
                {
                    if (idDefinition.VariesAcrossGroups != isGroupVary)
                    {
                        idDefinition.SetAllowVaryBetweenGroups(el.Document, isGroupVary);
                    }
                }
            }
            catch { }
        }
    }
}
