/*
 * Batch of Subscription objects to create or update.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using LanvoDor.Storage.Schema.Subscriptions;

namespace LanvoDor.Storage.Schema.Parameters.Subscriptions
{
    [DataContract]
    public class CreateUpdateSubsParams
    {
        public CreateUpdateSubsParams() { }

        /// <summary>
        /// ToList copies the arguments into a new list; a call with no arguments binds to the
        /// parameterless constructor and leaves the list null.
        /// </summary>
        public CreateUpdateSubsParams(params Subscription[] subscriptions)
        {
            this.subscriptionsObjects = subscriptions.ToList();
        }

        [DataMember]
        public List<Subscription> subscriptionsObjects { get; set; }
    }
}
