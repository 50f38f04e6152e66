/*
 * Formula ("smart") parameters. A smart value is a text that starts with '='; inside it, [Name] stands
 * for the value of the element's parameter Name (its instance parameter, else its type's). Calculate
 * puts the values in and works the arithmetic out (+ - * / and brackets); a text that is no arithmetic
 * stays as it is. Numbers come out with the project's decimal separator.
 * A global parameter whose text value is a smart value is a smart parameter filter: its name names the
 * parameter that the value is written to, on the elements of the view filter of the same name, or, when
 * no such filter exists, on the elements whose ids the value after '|' calculates to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Quavevia.Revit.DB;

namespace Quavevia.Proc
{
    public class SmartParameter
    {
        public McElement Element { get; }
        public string Value { get; }
        public string ParameterName { get; }
        public bool IsValid => Value != null && Value.StartsWith("=");

        public SmartParameter(McElement element, string value) : this(element, value, "") { }
        public SmartParameter(McElement element, Parameter parameter)
            : this(element, parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString(), parameter.Definition.Name) { }
        internal SmartParameter(McElement element, string value, string parameterName)
        {
            Element = element;
            Value = value ?? "";
            ParameterName = parameterName;
        }

        public Calculate GetCalculate() => new Calculate(this);

        /// <summary>
        /// Writes the calculated value into the element's parameter of that name.
        /// </summary>
        public void SetCalculate(string parameterName)
        {
            var parameter = Element.Element.LookupParameter(parameterName);
            if (parameter == null || parameter.IsReadOnly) return;
            var value = GetCalculate().Value;
            switch (parameter.StorageType)
            {
                case StorageType.String: parameter.Set(value); break;
                case StorageType.Integer: parameter.Set((int)double.Parse(value.ToWin())); break;
                case StorageType.Double: parameter.SetValueString(value); break;
            }
        }
    }

    public class Calculate
    {
        static DataTable processor;

        public static void InitializeProcessor() => processor = new DataTable();

        public string Value { get; }

        public Calculate(SmartParameter parameter)
        {
            var text = parameter.Value.StartsWith("=") ? parameter.Value.Substring(1) : parameter.Value;
            text = Regex.Replace(text, @"\[([^\]]+)\]", m => ValueOf(parameter.Element, m.Groups[1].Value));
            Value = Compute(text);
        }

        static string ValueOf(McElement element, string name)
        {
            var parameter = element?.Element?.LookupParameterTypeOrInst(name);
            return parameter == null ? "" : CaltatraParameter.GetAsValueString(parameter, "");
        }

        static string Compute(string text)
        {
            if (!Regex.IsMatch(text, @"^[\d\s.,+\-*/()]+$")) return text;
            try
            {
                if (processor == null) InitializeProcessor();
                var result = Convert.ToDouble(processor.Compute(text.ToWin().Replace(',', '.'), ""), CultureInfo.InvariantCulture);
                return result.ToString(CultureInfo.InvariantCulture).ToRvt();
            }
            catch (Exception)
            {
                return text;
            }
        }
    }

    public class SmartParameterFilter
    {
        public ParameterFilterElement Filter { get; set; }
        public GlobalParameter Parameter { get; set; }
        public string FormulaCalculateElements { get; set; }
    }

    public static class SmartParameterUtils
    {
        public static SmartParameter Get(GlobalParameter parameter)
        {
            var smart = new SmartParameter(null, Formula(parameter), parameter.Name);
            return smart.IsValid ? smart : null;
        }

        public static IEnumerable<SmartParameterFilter> GetSmartParameterFilters(Document doc) =>
            McDocument.Parameters.GetGlobalParameterElements(doc).Where(x => Get(x) != null).Select(x => new SmartParameterFilter
            {
                Parameter = x,
                Filter = SmartFilterUtils.GetFilters(doc).FirstOrDefault(f => f.Name == x.Name),
                FormulaCalculateElements = "=" + Elements(x),
            }).ToList();

        static string Formula(GlobalParameter parameter) => (parameter.GetValue() as StringParameterValue)?.Value?.Split('|')[0] ?? "";
        static string Elements(GlobalParameter parameter)
        {
            var parts = ((parameter.GetValue() as StringParameterValue)?.Value ?? "").Split('|');
            return parts.Length > 1 ? parts[1] : "";
        }
    }

    public static class SmartFilterUtils
    {
        public static IEnumerable<ParameterFilterElement> GetFilters(Document doc) =>
            new FilteredElementCollector(doc).OfClass(typeof(ParameterFilterElement)).Cast<ParameterFilterElement>();
    }
}
