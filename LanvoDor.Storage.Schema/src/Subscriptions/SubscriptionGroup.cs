/*
 * Plain holder that pairs a Subscription with an int group number. It has no serialization
 * attributes, and its two-argument constructor stores the subscription reference as given.
 */
namespace LanvoDor.Storage.Schema.Subscriptions
{
    using LanvoDor.Common.Base.Schema;
    using System.Text.RegularExpressions;

    public class SubscriptionGroup
    {
        public SubscriptionGroup()
        {

        }

        public SubscriptionGroup(Subscription subscription, int group)
        {
            this.Subscription = subscription;
            this.Group = group;
        }

        public Subscription Subscription { get; set; }
        public int Group { get; set; }
    }
}
