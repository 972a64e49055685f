namespace LanvoDor.Common.Proxy
{
    /// <summary>
    /// HTTP verb of a REST call. Both spellings are in use by the callers.
    /// </summary>
    public enum RestMethod
    {
        GET, PUT, POST, DELETE,
        Get = GET
    }

    /// <summary>
    /// Content type of a REST call's body. Both spellings are in use by the callers.
    /// </summary>
    public enum Format
    {
        JSON, XML,
        Json = JSON
    }
}
