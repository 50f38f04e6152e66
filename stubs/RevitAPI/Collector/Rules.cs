// Stand-in for the Revit 2022 host API: parameter filter rules, their value provider and evaluators. A rule reads
// the parameter from the element (or else from its type). Written for this project; not the host's code.
using System;
using System.Linq;

namespace Autodesk.Revit.DB;

public abstract partial class FilterableValueProvider
{
    internal abstract Parameter Find(Element e);
}

public partial class ParameterValueProvider : FilterableValueProvider
{
    readonly ElementId parameter;
    public ParameterValueProvider(ElementId parameter) { this.parameter = parameter; }
    internal override Parameter Find(Element e) =>
        e.AllParameters.FirstOrDefault(p => p.Id == parameter)
        ?? e.Document?.GetElement(e.GetTypeId())?.AllParameters.FirstOrDefault(p => p.Id == parameter);
}

public abstract partial class FilterRule
{
    internal abstract bool Passes(Element e);
}

public partial class FilterStringRule : FilterRule
{
    readonly FilterableValueProvider provider;
    readonly FilterStringRuleEvaluator evaluator;
    readonly string ruleString;
    readonly bool caseSensitive;
    public FilterStringRule(FilterableValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString) : this(valueProvider, evaluator, ruleString, false) { }
    public FilterStringRule(FilterableValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString, bool caseSensitive)
    {
        provider = valueProvider; this.evaluator = evaluator; this.ruleString = ruleString ?? ""; this.caseSensitive = caseSensitive;
    }
    internal override bool Passes(Element e)
    {
        var p = provider.Find(e);
        if (p == null) return false;
        var value = (p.StorageType == StorageType.String ? p.AsString() : p.AsValueString()) ?? "";
        return evaluator.Evaluate(value, ruleString, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
    }
}

public abstract partial class FilterStringRuleEvaluator { internal abstract bool Evaluate(string value, string rule, StringComparison how); }
public partial class FilterStringEquals : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r, StringComparison how) => string.Equals(v, r, how); }
public partial class FilterStringContains : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r, StringComparison how) => v.IndexOf(r, how) >= 0; }
public partial class FilterStringBeginsWith : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r, StringComparison how) => v.StartsWith(r, how); }
public partial class FilterStringEndsWith : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r, StringComparison how) => v.EndsWith(r, how); }
public partial class FilterStringGreater : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r, StringComparison how) => string.Compare(v, r, how) > 0; }
public partial class FilterStringGreaterOrEqual : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r, StringComparison how) => string.Compare(v, r, how) >= 0; }
public partial class FilterStringLess : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r, StringComparison how) => string.Compare(v, r, how) < 0; }
public partial class FilterStringLessOrEqual : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r, StringComparison how) => string.Compare(v, r, how) <= 0; }

// A numeric evaluator judges the sign of (parameter value - rule value).
public abstract partial class FilterNumericRuleEvaluator { internal abstract bool Evaluate(int sign); }
public partial class FilterNumericEquals : FilterNumericRuleEvaluator { internal override bool Evaluate(int sign) => sign == 0; }
public partial class FilterNumericGreater : FilterNumericRuleEvaluator { internal override bool Evaluate(int sign) => sign > 0; }
public partial class FilterNumericGreaterOrEqual : FilterNumericRuleEvaluator { internal override bool Evaluate(int sign) => sign >= 0; }
public partial class FilterNumericLess : FilterNumericRuleEvaluator { internal override bool Evaluate(int sign) => sign < 0; }
public partial class FilterNumericLessOrEqual : FilterNumericRuleEvaluator { internal override bool Evaluate(int sign) => sign <= 0; }

public abstract partial class FilterNumericValueRule : FilterRule
{
    readonly FilterableValueProvider provider;
    readonly FilterNumericRuleEvaluator evaluator;
    readonly StorageType storage;
    internal FilterNumericValueRule(FilterableValueProvider provider, FilterNumericRuleEvaluator evaluator, StorageType storage) { this.provider = provider; this.evaluator = evaluator; this.storage = storage; }
    internal override bool Passes(Element e) => provider.Find(e) is Parameter p && p.StorageType == storage && evaluator.Evaluate(Compare(p));
    internal abstract int Compare(Parameter p);
}

public partial class FilterDoubleRule : FilterNumericValueRule
{
    readonly double value, epsilon;
    public FilterDoubleRule(FilterableValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, double ruleValue, double epsilon)
        : base(valueProvider, evaluator, StorageType.Double) { value = ruleValue; this.epsilon = epsilon; }
    internal override int Compare(Parameter p) { var d = p.AsDouble() - value; return Math.Abs(d) <= epsilon ? 0 : Math.Sign(d); }
}

public partial class FilterIntegerRule : FilterNumericValueRule
{
    readonly int value;
    public FilterIntegerRule(FilterableValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, int ruleValue)
        : base(valueProvider, evaluator, StorageType.Integer) { value = ruleValue; }
    internal override int Compare(Parameter p) => p.AsInteger().CompareTo(value);
}

public partial class FilterElementIdRule : FilterNumericValueRule
{
    readonly ElementId value;
    public FilterElementIdRule(FilterableValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, ElementId ruleValue)
        : base(valueProvider, evaluator, StorageType.ElementId) { value = ruleValue; }
    internal override int Compare(Parameter p) => p.AsElementId().IntegerValue.CompareTo(value.IntegerValue);
}

public partial class HasValueFilterRule : FilterRule
{
    readonly ParameterValueProvider provider;
    public HasValueFilterRule(ElementId parameter) { provider = new ParameterValueProvider(parameter); }
    internal override bool Passes(Element e) => provider.Find(e) is Parameter p && p.HasValue;
}

public partial class HasNoValueFilterRule : FilterRule
{
    readonly ParameterValueProvider provider;
    public HasNoValueFilterRule(ElementId parameter) { provider = new ParameterValueProvider(parameter); }
    internal override bool Passes(Element e) => provider.Find(e) is Parameter p && !p.HasValue;
}
