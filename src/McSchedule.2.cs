/*
 * Declares a class with only an empty parameterless constructor and no state.
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public class McSchedule
    {
        public McSchedule()
        {

        }

    }
}
