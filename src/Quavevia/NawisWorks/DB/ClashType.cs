/*
 * Names the row kinds a clash listing can hold, from groups to viewpoints.
 */
namespace Quavevia.NawisWorks.DB
{
    public enum ClashType
    {
        Group,
        Content,
        ChildRow,
        GroupOnly,
        ViewPoint,
    }
}
