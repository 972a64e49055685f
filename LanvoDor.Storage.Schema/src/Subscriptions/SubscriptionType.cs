/*
 * Empty subclass of SchemaEntity that adds no members of its own.
 */
namespace LanvoDor.Storage.Schema.Subscriptions
{
    using LanvoDor.Common.Base.Schema;

    public class SubscriptionType: SchemaEntity
    {
    }
}
