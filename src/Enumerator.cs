/*
 * Holds option sets for reading parameters by instance or type, moving along an axis or a normal,
 * choosing targets, picking a curve point, and how Z is applied.
 */
using System;

namespace Quavevia.Revit.DB
{
    public enum ParType
    {
        Instance,
        Type,
        InstanceOrType,
    }
    public enum MoveType
    {
        X,
        Y,
        Z,
        Normal,
        NormalNegate,
    }
    public enum TargetSelectBy
    {
        Family,
        Type,
        Name,
        None,
    }
    public enum XYZType
    {
        StartPoint,
        EndPoint,
        MidPoint,
    }
    public enum ZType
    {
        Add,
        MoveTo,
    }
}
