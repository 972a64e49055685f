/*
 * Provider that sends log calls to Application Insights through one TelemetryClient, either
 * created here or supplied by the caller.
 */
using LanvoDor.Diagnostic.Tracking.Common;
using Microsoft.ApplicationInsights;
using System;
using System.Collections.Generic;

namespace Tracking.Client.Providers
{
    public class AppInsightsLogger : ILogger
    {
        TelemetryClient _client;
      
        public AppInsightsLogger()
        {
            _client = new TelemetryClient();
        }

        public AppInsightsLogger(string insKey)
        {
            _client = new TelemetryClient();
            _client.InstrumentationKey = insKey;
        }

        public AppInsightsLogger(TelemetryClient client)
        {
            _client = client;
        }

        public void Log(string code, string title, string message, string extendedObject, string transactionKey, string identityID, TraceEventType severity)
        {
            // Each call attaches code, the extended object under the key SendData, message,
            // transaction key and identity as custom properties.
            var props = new Dictionary<string, string>{
                    { "Code", code },
                    { "SendData", extendedObject},
                    { "Message", message},
                    { "TransactionKey", transactionKey},
                    { "Identity", identityID},
                };

            switch (severity)
            {
                // Error and Critical become exceptions built from message alone, so title is not
                // sent; other severities become traces whose text is title.
                case TraceEventType.Error:
                case TraceEventType.Critical:
                    this._client.TrackException(new Exception(message), props);
                    break;

                default:
                    this._client.TrackTrace(title, severity.ParseToLogLevel(), props);
                break;
            }
        }

        public void Log(Exception ex, string extendedObject, string transactionKey, string identityID)
        {
            // Only SendData and TransactionKey are attached here; identityID is accepted but not
            // added.
            this._client.TrackException(ex, new Dictionary<string, string> {
                    { "SendData", extendedObject },
                    { "TransactionKey", transactionKey},
                });
        }

        public void Flush()
        {
            // Sends the client's buffered telemetry; with a client supplied by the caller this
            // also flushes the caller's own telemetry.
            this._client.Flush();
        }
    }
}
