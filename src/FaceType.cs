/*
 * Names the six sides, bottom to back, that a solid's face can be classed as.
 */
using Quavevia.Revit.DB;

namespace Quavevia.Revit.DB
{
    public enum FaceType
    {
        Bottom,
        Top,
        Left,
        Right,
        Front,
        Back
    }
}
