/*
 * Copies a level, material, phase or image reference from a source element onto a target element
 * according to an McParameterDependent rule. SetValue reads the source parameter named by the rule
 * and treats its value as an ElementId. It then fetches that element from the source element's
 * document and hands it to the rule's typed Set together with the target.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Runtime.CompilerServices;

namespace Quavevia.Revit.DB
{
    public static class McParameterDependentUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static McParameterDependent GetParametersDependent(McRow row)
        {
return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetValue(Element el_write, McElement mcel_read, McParameterDependent pardep)
        {
// Type decides which subclass the rule is cast to. If Type and the real subclass differ, the
// as-cast gives null and the call throws NullReferenceException.
switch (pardep.Type)
{
    // If the fetched element is not of the expected class, the as-cast passes null to Set.
    case McParameterDependentType.Level_Variable:
        (pardep as McParameterDependent_Level).Set(el_write, mcel_read.Document.GetElement((ElementId)mcel_read.GetParameterValue(pardep.Source_ParameterName)) as Level);
        break;
    case McParameterDependentType.Material_Variable:
        (pardep as McParameterDependent_Material).Set(el_write, mcel_read.Document.GetElement((ElementId)mcel_read.GetParameterValue(pardep.Source_ParameterName)) as Material);
        break;
    case McParameterDependentType.Phase_Variable:
        (pardep as McParameterDependent_Phase).Set(el_write, mcel_read.Document.GetElement((ElementId)mcel_read.GetParameterValue(pardep.Source_ParameterName)) as Phase);
        break;
    case McParameterDependentType.RenderApp_Variable:
        (pardep as McParameterDependent_ImageType).Set(el_write, mcel_read.Document.GetElement((ElementId)mcel_read.GetParameterValue(pardep.Source_ParameterName)) as ImageType);
        break;
    // Any other Type leaves the target unchanged.
    default:
        break;
}
        }
    }
}
