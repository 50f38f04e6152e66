/*
 * Names the actions or states a comment tag can mark, such as check, edit, move, lock or refresh.
 */
using Autodesk.Revit.DB;
using Quavevia.Revit.DB;
using System.Windows.Threading;

namespace Quavevia.Revit.DB
{
    public enum CommentTagType
    {
        Check,
        Uncheck,
        Edit,
        Move,
        Delete,
        Cut,
        Rotate,
        Lock,
        UnLock,
        Parameter,
        INTERSECT,
        Question,
        Null,
        Refresh,
        Building, Coordination, Design, Field, Information, Missing, Note, Request, Resolved,
    }
}
