/*
 * Contract for storing a policy and retrieving one by its ID.
 */
using LanvoDor.Security.Policy.Schema;
using System;

namespace LanvoDor.Security.Policy.Cache
{
    public interface IPolicyCache
    {
        void Add(Schema.Policy policy);
        Schema.Policy Get(Guid policyID);
    }
}
