/*
 * Chooses between the Braravik and ADSK project standards.
 */
namespace Quavevia.Revit.DB
{
    public enum ProjectStandard
    {
        Braravik,
        ADSK
    }
}
