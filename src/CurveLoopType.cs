/*
 * Tells whether a curve loop is a base outline or an opening.
 */
using Autodesk.Revit.DB;
using Quavevia.Revit.DB;

namespace Quavevia.Revit.DB
{
    public enum CurveLoopType
    {
        Base,
        Opening,
    }
}
