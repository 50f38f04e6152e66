/*
 * Says where a parameter value lives: instance, type, either, or extensible storage.
 */
using Autodesk.Revit.DB.Structure;
using System;

namespace Quavevia.Revit.DB
{
    public enum ParameterHost
    {
        Instance,
        Type,
        InstanceOrType,
        ExtensibleStorage
    }
}
