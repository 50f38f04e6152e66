/*
 * Declares the static class McExternal, which holds no members.
 */
using Autodesk.Revit.UI;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Quavevia.Revit.DB
{
    public static class McExternal
    {
    }
}
