/*
 * Subscription status values numbered from 1, so default 0 has no name.
 */
namespace LanvoDor.Storage.Schema.Parameters.Subscriptions
{
    public enum ConstSubscriptionsStatus
    {
        NAME_NONE = 1,
    }
}
