// Stand-in for the Revit 2022 host API: global parameters (elements of the document holding a typed value) and
// their ParameterValue kinds, and Parameter.CanBeAssociatedWithGlobalParameters. Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public partial class GlobalParameter : ParameterElement
{
    ParameterValue value;

    /// <summary>
    /// This stub checks only that the name is unique, unlike Revit, which also refuses to create
    /// global parameters in a family document.
    /// </summary>
    public static GlobalParameter Create(Document document, string name, ForgeTypeId spec)
    {
        if (!GlobalParametersManager.IsUniqueName(document, name)) throw new ArgumentException("A global parameter with this name already exists.");
        var gp = document.AddElement(new GlobalParameter());
        gp.Name = name;
        gp.definition = new InternalDefinition(name, spec) { Id = gp.Id };
        gp.value = Specs.Storage(spec) switch
        {
            StorageType.String => new StringParameterValue(""),
            StorageType.Integer => new IntegerParameterValue(0),
            StorageType.ElementId => new ElementIdParameterValue(ElementId.InvalidElementId),
            _ => new DoubleParameterValue(0),
        };
        return gp;
    }
    public static GlobalParameter Create(Document document, string name, ParameterType type) => Create(document, name, Specs.ToSpec(type));

    public ParameterValue GetValue() => value.Copy();
    /// <summary>
    /// This stub checks only the value's class, unlike Revit, which also refuses to set the value
    /// of a reporting global parameter.
    /// </summary>
    public void SetValue(ParameterValue newValue)
    {
        if (newValue == null || newValue.GetType() != value.GetType()) throw new ArgumentException("The value is not of the global parameter's type.");
        Change(() => value, v => value = v, newValue.Copy());
    }
}

public static partial class GlobalParametersManager
{
    public static ISet<ElementId> GetAllGlobalParameters(Document document) => new HashSet<ElementId>(document.AllElements.OfType<GlobalParameter>().Select(g => g.Id));
    public static ElementId FindByName(Document document, string name) => document.AllElements.OfType<GlobalParameter>().FirstOrDefault(g => g.Name == name)?.Id ?? ElementId.InvalidElementId;
    public static bool IsUniqueName(Document document, string name) => FindByName(document, name) == ElementId.InvalidElementId;
}

public abstract partial class ParameterValue
{
    internal ParameterValue Copy() => (ParameterValue)MemberwiseClone();
}

public partial class DoubleParameterValue : ParameterValue
{
    public DoubleParameterValue() { }
    public DoubleParameterValue(double value) { Value = value; }
    public double Value { get; set; }
}

public partial class IntegerParameterValue : ParameterValue
{
    public IntegerParameterValue() { }
    public IntegerParameterValue(int value) { Value = value; }
    public int Value { get; set; }
}

public partial class StringParameterValue : ParameterValue
{
    public StringParameterValue() { }
    public StringParameterValue(string value) { Value = value; }
    public string Value { get; set; } = "";
}

public partial class ElementIdParameterValue : ParameterValue
{
    public ElementIdParameterValue() { }
    public ElementIdParameterValue(ElementId value) { Value = value; }
    public ElementId Value { get; set; } = ElementId.InvalidElementId;
}

public partial class Parameter
{
    // Numbers, integers, yes/no and materials can take a global parameter; text, keys and read-only values can't.
    public bool CanBeAssociatedWithGlobalParameters() => !IsReadOnly && (StorageType is StorageType.Double or StorageType.Integer
        || StorageType == StorageType.ElementId && Definition.GetDataType() == SpecTypeId.Reference.Material);
}
