/*
 * Declares a schedule type holding nothing but a parameterless constructor.
 */
namespace Quavevia.Revit.DB
{
    public class McSchedule
    {
        #region Constructor

        public McSchedule()
        {

        }
        #endregion   
    }
}
