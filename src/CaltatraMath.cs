/*
 * Number, angle and text helpers shared by the geometry code: tolerant comparison, plan angles,
 * rounding to a step, and the text forms of points and lists ('•' separates list items, as in
 * element id lists).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB;

public static class CaltatraMath
{
    public const double TolPointOnPlane = 1.0e-9;
    const double Tolerance = 1.0e-9;
    const string ListSeparator = "•";

    public static double DegreesToRadians(double degrees) => degrees * Math.PI / 180;
    public static int Sign(this double value) => Math.Sign(value);

    public static bool IsEquals(this double a, double b) => IsEquals(a, b, Tolerance);
    public static bool IsEquals(this double a, double b, double tolerance) => Math.Abs(a - b) <= tolerance;

    /// <summary>
    /// Plan angle of the direction from one point to another, in radians from the X axis, as
    /// CaltatraTransform.TransformXY with AnglePlus.Ang0 takes it.
    /// </summary>
    public static double GetAngle(this XYZ from, XYZ to) => Math.Atan2(to.Y - from.Y, to.X - from.X);

    /// <summary>
    /// Angle of the vector (x, y) from the X axis, in degrees between -180 and 180.
    /// </summary>
    public static double GetAngle(this double x, double y) => Math.Atan2(y, x) * 180 / Math.PI;

    public static bool IsVertical(this XYZ direction) => Math.Abs(direction.X) < 1.0e-6 && Math.Abs(direction.Y) < 1.0e-6;
    public static bool IsHorizontal(this XYZ direction) => Math.Abs(direction.Z) < 1.0e-6;
    public static bool IsTop(this XYZ normal) => normal.IsVertical() && normal.Z > 0;
    public static bool IsBottom(this XYZ normal) => normal.IsVertical() && normal.Z < 0;

    /// <summary>
    /// -1 when a lies below b in both X and Y, 0 when they coincide in plan, else 1.
    /// </summary>
    public static int Compare(XYZ a, XYZ b)
    {
        if (a.X < b.X && a.Y < b.Y) return -1;
        return a.X.IsEquals(b.X) && a.Y.IsEquals(b.Y) ? 0 : 1;
    }

    /// <summary>
    /// Rounds to the nearest multiple of step.
    /// </summary>
    public static decimal RoundCust(double value, double step) =>
        Math.Round((decimal)value / (decimal)step, MidpointRounding.AwayFromZero) * (decimal)step;

    public static string ToCommaString(double value) => value.ToString(CultureInfo.InvariantCulture).Replace('.', ',');

    public static string PointTo(this XYZ point) => point.PointTo(';');
    public static string PointTo(this XYZ point, char separator) =>
        string.Join(separator.ToString(), new[] { point.X, point.Y, point.Z }.Select(v => Math.Round(v, 6).ToString(CultureInfo.InvariantCulture)));

    public static string Join(this List<string> items, string separator) => string.Join(separator, items);
    public static string JoinList(IEnumerable<string> items) => string.Join(ListSeparator, items);
    public static List<string> ToListText(this string text) =>
        (text ?? "").Split(new[] { ListSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();
}
