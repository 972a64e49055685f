/*
 * Supplies Policy objects by ID, optionally with a component, or by parsing supplied file content.
 */
using LanvoDor.Security.Policy.Schema;
using System;

namespace LanvoDor.Security.Policy.Manager
{
    public interface IPolicyManager
    {
        Schema.Policy GetPolicy(Guid policyID, string component = null);
        Schema.Policy GetPolicy(string policyFile);
    }
}
