using System;

namespace LanvoDor.Security.Policy.ManageException
{
    /// <summary>
    /// Not an exception type: it is a plain record pairing a policy ID with its message.
    /// </summary>
    public class PolicyExpressionException
    {
        public Guid PolicyID { get; set; }
        public string Message { get; set; }
    }
}
