// Stand-in for the Revit 2022 host API: ForgeTypeId with the spec, unit and group identifiers, the older
// ParameterType, Units/FormatOptions and unit conversion. Written for this project; not the host's code.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB;

public partial class ForgeTypeId : IEquatable<ForgeTypeId>
{
    public ForgeTypeId() : this("") { }
    public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }
    public string TypeId { get; }
    public bool Empty() => TypeId.Length == 0;
    public bool Equals(ForgeTypeId other) => other is not null && other.TypeId == TypeId;
    public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
    public override int GetHashCode() => TypeId.GetHashCode();
    public override string ToString() => TypeId;
    public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
}

public static partial class SpecTypeId
{
    static ForgeTypeId Spec(string name) => new ForgeTypeId("autodesk.spec.aec:" + name + "-2.0.0");
    public static ForgeTypeId Length => Spec("length");
    public static ForgeTypeId Area => Spec("area");
    public static ForgeTypeId Volume => Spec("volume");
    public static ForgeTypeId Angle => Spec("angle");
    public static ForgeTypeId Number => Spec("number");
    public static ForgeTypeId Currency => Spec("currency");
    public static ForgeTypeId Custom => Spec("custom");
    public static ForgeTypeId ReinforcementLength => Spec("reinforcementLength");
    public static ForgeTypeId ThermalGradientCoefficientForMoistureCapacity => Spec("thermalGradientCoefficientForMoistureCapacity");
    public static partial class String
    {
        public static ForgeTypeId Text => new ForgeTypeId("autodesk.spec:spec.string-2.0.0");
        public static ForgeTypeId MultilineText => new ForgeTypeId("autodesk.spec.string:multilineText-2.0.0");
        public static ForgeTypeId Url => new ForgeTypeId("autodesk.spec.string:url-2.0.0");
    }
    public static partial class Boolean { public static ForgeTypeId YesNo => new ForgeTypeId("autodesk.spec:spec.bool-1.0.0"); }
    public static partial class Int { public static ForgeTypeId Integer => new ForgeTypeId("autodesk.spec:spec.int64-2.0.0"); }
    public static partial class Reference
    {
        public static ForgeTypeId Material => new ForgeTypeId("autodesk.spec.reference:material-2.0.0");
        public static ForgeTypeId Image => new ForgeTypeId("autodesk.spec.reference:image-2.0.0");
    }
}

public static partial class UnitTypeId
{
    static ForgeTypeId Unit(string name) => new ForgeTypeId("autodesk.unit.unit:" + name + "-1.0.1");
    public static ForgeTypeId Feet => Unit("feet");
    public static ForgeTypeId Inches => Unit("inches");
    public static ForgeTypeId Meters => Unit("meters");
    public static ForgeTypeId Centimeters => Unit("centimeters");
    public static ForgeTypeId Millimeters => Unit("millimeters");
    public static ForgeTypeId MetersCentimeters => Unit("metersCentimeters");
    public static ForgeTypeId SquareFeet => Unit("squareFeet");
    public static ForgeTypeId SquareInches => Unit("squareInches");
    public static ForgeTypeId SquareMeters => Unit("squareMeters");
    public static ForgeTypeId SquareCentimeters => Unit("squareCentimeters");
    public static ForgeTypeId SquareMillimeters => Unit("squareMillimeters");
    public static ForgeTypeId Acres => Unit("acres");
    public static ForgeTypeId Hectares => Unit("hectares");
    public static ForgeTypeId CubicFeet => Unit("cubicFeet");
    public static ForgeTypeId CubicInches => Unit("cubicInches");
    public static ForgeTypeId CubicMeters => Unit("cubicMeters");
    public static ForgeTypeId CubicCentimeters => Unit("cubicCentimeters");
    public static ForgeTypeId CubicMillimeters => Unit("cubicMillimeters");
    public static ForgeTypeId Degrees => Unit("degrees");
    public static ForgeTypeId Radians => Unit("radians");
    public static ForgeTypeId Percentage => Unit("percentage");
    public static ForgeTypeId General => Unit("general");
    public static ForgeTypeId Currency => Unit("currency");
}

// The pre-2022 parameter kinds, still accepted by the 2022 API beside ForgeTypeId.
public enum ParameterType
{
    Invalid = 0, Text, Integer, Number, Length, Area, Volume, Angle, URL, Material, YesNo, MultilineText, Currency,
    Image, ReinforcementLength, FamilyType,
}

public enum StorageType { None = 0, Integer = 1, Double = 2, String = 3, ElementId = 4 }
public enum UnitSystem { Imperial = 0, Metric = 1 }
public enum DecimalSymbol { Dot = 0, Comma = 1 }

internal static class Specs
{
    static readonly Dictionary<ParameterType, ForgeTypeId> map = new Dictionary<ParameterType, ForgeTypeId>
    {
        [ParameterType.Text] = SpecTypeId.String.Text, [ParameterType.Integer] = SpecTypeId.Int.Integer, [ParameterType.Number] = SpecTypeId.Number,
        [ParameterType.Length] = SpecTypeId.Length, [ParameterType.Area] = SpecTypeId.Area, [ParameterType.Volume] = SpecTypeId.Volume,
        [ParameterType.Angle] = SpecTypeId.Angle, [ParameterType.URL] = SpecTypeId.String.Url, [ParameterType.Material] = SpecTypeId.Reference.Material,
        [ParameterType.YesNo] = SpecTypeId.Boolean.YesNo, [ParameterType.MultilineText] = SpecTypeId.String.MultilineText,
        [ParameterType.Currency] = SpecTypeId.Currency, [ParameterType.Image] = SpecTypeId.Reference.Image,
        [ParameterType.ReinforcementLength] = SpecTypeId.ReinforcementLength,
    };
    public static ForgeTypeId ToSpec(ParameterType t) => map.TryGetValue(t, out var s) ? s : new ForgeTypeId();
    public static ParameterType ToParameterType(ForgeTypeId spec)
    {
        foreach (var kv in map) if (kv.Value == spec) return kv.Key;
        return ParameterType.Invalid;
    }
    public static StorageType Storage(ForgeTypeId spec) => ToParameterType(spec) switch
    {
        ParameterType.Text or ParameterType.URL or ParameterType.MultilineText or ParameterType.Invalid => StorageType.String,
        ParameterType.Integer or ParameterType.YesNo => StorageType.Integer,
        ParameterType.Material or ParameterType.Image or ParameterType.FamilyType => StorageType.ElementId,
        _ => StorageType.Double,
    };
}

public partial class Units
{
    readonly Dictionary<ForgeTypeId, FormatOptions> options = new Dictionary<ForgeTypeId, FormatOptions>();
    public Units(UnitSystem system)
    {
        bool metric = system == UnitSystem.Metric;
        // Imperial length defaults to decimal Feet in this stub, whereas Revit's default is feet
        // and fractional inches.
        options[SpecTypeId.Length] = new FormatOptions(metric ? UnitTypeId.Millimeters : UnitTypeId.Feet, metric ? 1 : 1.0 / 256);
        options[SpecTypeId.Area] = new FormatOptions(metric ? UnitTypeId.SquareMeters : UnitTypeId.SquareFeet, 0.01);
        options[SpecTypeId.Volume] = new FormatOptions(metric ? UnitTypeId.CubicMeters : UnitTypeId.CubicFeet, 0.01);
        options[SpecTypeId.Angle] = new FormatOptions(UnitTypeId.Degrees, 0.01);
        options[SpecTypeId.ReinforcementLength] = new FormatOptions(metric ? UnitTypeId.Millimeters : UnitTypeId.Feet, 1);
    }
    public DecimalSymbol DecimalSymbol { get; set; } = DecimalSymbol.Dot;
    /// <summary>
    /// Any spec without stored options gets a new General format with accuracy 0.01 here, including
    /// non-measurable specs such as SpecTypeId.String.Text, for which Revit throws an
    /// ArgumentException.
    /// </summary>
    public FormatOptions GetFormatOptions(ForgeTypeId spec) => options.TryGetValue(spec, out var f) ? f : new FormatOptions(UnitTypeId.General, 0.01);
    /// <summary>
    /// Stores any format without checking that its unit suits the spec, whereas Revit throws an
    /// ArgumentException for a format that is not valid for the spec.
    /// </summary>
    public void SetFormatOptions(ForgeTypeId spec, FormatOptions format) => options[spec] = format;
}

public partial class FormatOptions
{
    ForgeTypeId unit;
    public FormatOptions(ForgeTypeId unitTypeId, double accuracy) { unit = unitTypeId; Accuracy = accuracy; }
    public FormatOptions(ForgeTypeId unitTypeId) : this(unitTypeId, 0.01) { }
    public double Accuracy { get; set; }
    public bool UseDefault { get; set; }
    public ForgeTypeId GetUnitTypeId() => unit;
    public void SetUnitTypeId(ForgeTypeId unitTypeId) => unit = unitTypeId;
    // The stand-in shows values without a unit symbol.
    public ForgeTypeId GetSymbolTypeId() => new ForgeTypeId();
}

public static partial class UnitUtils
{
    // Internal units are feet, square feet, cubic feet and radians.
    static double Factor(ForgeTypeId unit)
    {
        var f = new Dictionary<ForgeTypeId, double>
        {
            [UnitTypeId.Feet] = 1, [UnitTypeId.Inches] = 12, [UnitTypeId.Meters] = 0.3048, [UnitTypeId.Centimeters] = 30.48, [UnitTypeId.Millimeters] = 304.8,
            [UnitTypeId.MetersCentimeters] = 0.3048, [UnitTypeId.SquareFeet] = 1, [UnitTypeId.SquareInches] = 144, [UnitTypeId.SquareMeters] = 0.09290304,
            [UnitTypeId.SquareCentimeters] = 929.0304, [UnitTypeId.SquareMillimeters] = 92903.04, [UnitTypeId.Acres] = 1 / 43560.0,
            [UnitTypeId.Hectares] = 0.09290304e-4, [UnitTypeId.CubicFeet] = 1, [UnitTypeId.CubicInches] = 1728, [UnitTypeId.CubicMeters] = 0.028316846592,
            [UnitTypeId.CubicCentimeters] = 28316.846592, [UnitTypeId.CubicMillimeters] = 28316846.592, [UnitTypeId.Degrees] = 180 / Math.PI,
            [UnitTypeId.Percentage] = 100,
        };
        return f.TryGetValue(unit, out var v) ? v : 1;
    }
    public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * Factor(unitTypeId);
    public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / Factor(unitTypeId);
    /// <summary>
    /// Units of different kinds are not checked here: Feet to Degrees gives value × 180/π (10
    /// becomes about 572.96), whereas Revit throws an ArgumentException for units that cannot be
    /// converted into each other.
    /// </summary>
    public static double Convert(double value, ForgeTypeId from, ForgeTypeId to) => ConvertFromInternalUnits(ConvertToInternalUnits(value, from), to);
}
