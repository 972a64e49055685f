namespace LanvoDor.Security.Policy.Schema
{
    /// <summary>
    /// Holds a target URI as a string plus positional arguments for the call.
    /// </summary>
    public class ServiceExecutionParams
    {
        public string UriString { get; set; }

        public object[] parameters { get; set; }
    }
}
