/*
 * Tells a plain schedule apart from a key schedule.
 */
namespace Quavevia.Revit.DB
{
    public enum ScheduleType
    {
        Base,
        Key
    }
}
