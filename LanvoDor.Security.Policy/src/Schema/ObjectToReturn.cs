using System;

namespace LanvoDor.Security.Policy.Schema
{
    /// <summary>
    /// Pairs a policy identifier with the value its evaluation produced.
    /// </summary>
    public class ObjectToReturn
    {
        public Guid PolicyID { get; set; }

        public object ResultToReturn { get; set; }

        public ObjectToReturn() { }
    }
}
