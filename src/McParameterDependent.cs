/*
 * Rules for parameters that depend on another element's reference: the source parameter (read on the
 * source element as an element id) and the target parameter that receives the referenced level,
 * material, phase or image on the element written.
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Rules that copy a reference onto an element: each pairs a kind with a source parameter name
    /// and a target parameter name. Its typed Set writes the id of the given level, material, phase
    /// or image type into the element's target parameter. The four subclasses differ only in the
    /// kind they pass to the base constructor and the element type their Set takes. All of them
    /// write through the one shared base method.
    /// </summary>
    public enum McParameterDependentType
    {
        Level_Variable,
        Material_Variable,
        Phase_Variable,
        /// <summary>
        /// The kind given by McParameterDependent_ImageType, the rule whose reference is an
        /// ImageType.
        /// </summary>
        RenderApp_Variable,
    }

    public abstract class McParameterDependent
    {
        public McParameterDependentType Type { get; }
        public string Source_ParameterName { get; }
        public string Target_ParameterName { get; }

        protected McParameterDependent(McParameterDependentType type, string source_ParameterName, string target_ParameterName)
        {
            Type = type;
            Source_ParameterName = source_ParameterName;
            Target_ParameterName = target_ParameterName;
        }

        /// <summary>
        /// Sets the parameter named Target_ParameterName on el_write to reference's id. A null
        /// reference writes InvalidElementId, which clears it. If el_write has no parameter of that
        /// name, nothing is written. If several parameters share the name, LookupParameter gives
        /// only one of them.
        /// </summary>
        protected void Write(Element el_write, Element reference)
        {
            el_write.LookupParameter(Target_ParameterName)?.Set(reference?.Id ?? ElementId.InvalidElementId);
        }
    }

    public class McParameterDependent_Level : McParameterDependent
    {
        public McParameterDependent_Level(string source, string target) : base(McParameterDependentType.Level_Variable, source, target) { }
        public void Set(Element el_write, Level level) => Write(el_write, level);
    }

    public class McParameterDependent_Material : McParameterDependent
    {
        public McParameterDependent_Material(string source, string target) : base(McParameterDependentType.Material_Variable, source, target) { }
        public void Set(Element el_write, Material material) => Write(el_write, material);
    }

    public class McParameterDependent_Phase : McParameterDependent
    {
        public McParameterDependent_Phase(string source, string target) : base(McParameterDependentType.Phase_Variable, source, target) { }
        public void Set(Element el_write, Phase phase) => Write(el_write, phase);
    }

    public class McParameterDependent_ImageType : McParameterDependent
    {
        public McParameterDependent_ImageType(string source, string target) : base(McParameterDependentType.RenderApp_Variable, source, target) { }
        public void Set(Element el_write, ImageType image) => Write(el_write, image);
    }
}
