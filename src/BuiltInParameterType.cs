/*
 * Picks among mark, comment, description, model group and workset parameters, in instance or type
 * form.
 */
namespace Quavevia.Revit.DB
{
    public enum BuiltInParameterType
    {
        Mark,
        MarkType,
        Comments,
        CommentsType,
        DescriptionType,
        ModelGroup,
        WorkSet,
        Description
    }
}
