/*
 * Lists the review states a clash result can hold, implicitly numbered 0 to 5 in declared order.
 */
namespace Quavevia.NawisWorks.DB
{
    public enum ClashResultStatus
    {
        Approved,
        Active,
        New,
        Resolved,
        Reviewed,
        Resolve,
    }
}
