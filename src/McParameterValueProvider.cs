/*
 * Holds one parameter condition as three strings: a parameter name, a comparison symbol and a
 * value, which the element collector applies in turn.
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public class McParameterValueProvider
    {
        #region Properties
        public string ParameterName { get; set; }
        public string MathSymbol { get; set; }
        public string Value { get; set; }
        #endregion

        #region constructor
        public McParameterValueProvider() { }
        #endregion
    }
}
