/*
 * Batch of subscription IDs to delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Subscriptions
{
    [DataContract]
    public class DeleteSubsParamas
    {
        public DeleteSubsParamas() { }

        public DeleteSubsParamas(params Guid[] ids)
        {
            // Copies the arguments into a new list, so later changes to the caller's array do not
            // show here.
            this.suscriptionsToDelete = ids.ToList();
        }

        [DataMember]
        public List<Guid> suscriptionsToDelete { get; set; }
    }
}
