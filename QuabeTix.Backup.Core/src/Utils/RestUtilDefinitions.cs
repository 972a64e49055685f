namespace QuabeTix.Backup.Core.Utils
{
    public enum TypeRequestOutput
    {
        TXT, FILE
    }

    public enum MessageType
    {
        /// <summary>
        /// Result kinds for messages shown to the user.
        /// </summary>
        Success, Fail, warring
    }

    public enum RestMethod
    {
        GET, PUT, POST, DELETE,
        // The spelling of the callers written for the common library's proxy.
        Get = GET
    }

    public enum Format
    {
        JSON, XML,
        Json = JSON
    }

    public enum RequestMethods
    {
        /// <summary>
        /// Unlike RestMethod, this also has POSTDIRECT.
        /// </summary>
        GET, POST, POSTDIRECT
    }

    public enum HttpServerResponses
    {
        Success, Listening, Inicial
    }
}
