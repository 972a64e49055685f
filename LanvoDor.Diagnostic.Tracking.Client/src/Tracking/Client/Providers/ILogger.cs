using LanvoDor.Diagnostic.Tracking.Common;
namespace Tracking.Client.Providers
{
    /// <summary>
    /// Writting log interface.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Log the message.
        /// </summary>
        /// <param name="code">Code of the message.</param>
        /// <param name="title">Title of the message.</param>
        /// <param name="message">Message to log.</param>
        /// <param name="extendedObject">Extended message used for debugging information.</param>
        /// <param name="transactionKey">Key that identifies the operation.</param> 
        /// <param name="identityID">Id de identidad del usuario.</param>
        /// <param name="severity">Severity of the message, used on filtering process.</param>
        void Log(string code, string title, string message, string extendedObject, string transactionKey, string identityID, TraceEventType severity);

        /// <summary>
        /// Log the exception, this method is used in exception cases.
        /// </summary>
        /// <param name="ex">Exception to be logged.</param> 
        /// <param name="extendedObject">Extended message used for debugging information.</param>
        /// <param name="transactionKey">Key that identifies the operation.</param>
        /// <param name="identityID">Id de identidad del usuario.</param>
        void Log(System.Exception ex, string extendedObject, string transactionKey, string identityID);

        /// <summary>
        /// Send all logged events.
        /// </summary>
        void Flush();
    }
}
