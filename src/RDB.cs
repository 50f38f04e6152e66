/*
 * Declares option enums for the Quavevia.Revit.DB namespace. Each is a plain value set with no
 * methods, and each member has an explicit integer counting up from 0. Because the numbers are
 * written out, reordering members leaves every cast or stored value unchanged, but renumbering a
 * member changes what existing integers mean. Some enums line up by number, such as ParType and
 * ParameterHost, whose first three members share names and values.
 */
using System;
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Quavevia.Revit.DB
{
    public enum BuiltInParameterType
    {
        Mark = 0,
        MarkType = 1,
        Comments = 2,
        CommentsType = 3,
        DescriptionType = 4,
        ModelGroup = 5,
        WorkSet = 6,
        Description = 7
    }

    public enum CalculateType
    {
        Low = 0,
        Middle = 1,
        High = 2
    }

    public enum CurveLoopOrientation
    {
        XY = 0,
        Z = 1,
        Var = 2
    }

    public enum CurveLoopType
    {
        Base = 0,
        Opening = 1
    }

    public enum FaceType
    {
        Bottom = 0,
        Top = 1,
        Left = 2,
        Right = 3,
        Front = 4,
        Back = 5
    }

    public enum GeometryVisibility
    {
        Visible = 0,
        Invisible = 1
    }

    public enum LeaderTypeOffset
    {
        Left = 0,
        Right = 1,
        LeftTop = 2,
        RightTop = 3,
        LeftBottom = 4,
        RightBottom = 5,
        /// <summary>
        /// None is last at 6, so a default LeaderTypeOffset, which is 0, is Left rather than None.
        /// </summary>
        None = 6
    }

    public enum LoopType
    {
        Internal = 0,
        External = 1
    }

    public enum McDiscipline
    {
        Architecture = 0,
        Architecture_Structure = 1,
        Structure = 2,
        Piping = 3,
        Duct = 4,
        Electrical = 5,
        MassingSite = 6,
        Annotate = 7,
        Other = 8,
        Analyze = 9
    }

    public enum McExportType
    {
        Excel = 0,
        KeySchedule = 1,
        Json = 2,
        Text = 3
    }

    public enum McFileExt
    {
        Excel = 0,
        Html = 1,
        Revit = 2,
        Text = 3,
        Json = 4
    }

    public enum McHubType
    {
        Curve = 0,
        Point = 1,
        Face = 2,
        Solid = 3,
        Other = 4
    }

    public enum MoveType
    {
        X = 0,
        Y = 1,
        Z = 2,
        Normal = 3,
        NormalNegate = 4
    }

    public enum ParType
    {
        Instance = 0,
        Type = 1,
        InstanceOrType = 2
    }

    /// <summary>
    /// Repeats ParType's three members with the same numbers and adds ExtensibleStorage as 3, so
    /// casting a ParType value to this type keeps its name.
    /// </summary>
    public enum ParameterHost
    {
        Instance = 0,
        Type = 1,
        InstanceOrType = 2,
        ExtensibleStorage = 3
    }

    public enum ProjectStandard
    {
        Braravik = 0,
        ADSK = 1
    }

    public enum ScaleType
    {
        Centroid = 0,
        BoundingBox = 1
    }

    public enum ScheduleType
    {
        Base = 0,
        Key = 1
    }

    public enum TargetSelectBy
    {
        Family = 0,
        Type = 1,
        Name = 2,
        /// <summary>
        /// None is again last, at 3, so a default TargetSelectBy is Family.
        /// </summary>
        None = 3
    }

    public enum XYZType
    {
        StartPoint = 0,
        EndPoint = 1,
        MidPoint = 2
    }

    public enum ZType
    {
        Add = 0,
        MoveTo = 1
    }
}
