/*
 * Extension that maps the tracking library's TraceEventType to the Application Insights
 * SeverityLevel, used by AppInsightsLogger when it tracks a trace.
 */
using LanvoDor.Diagnostic.Tracking.Common;

public static class LogTypeParser
{
   public static Microsoft.ApplicationInsights.DataContracts.SeverityLevel ParseToLogLevel(this TraceEventType traceType)
        {
            switch (traceType)
            {
                case TraceEventType.Critical: return Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Critical;
                case TraceEventType.Error: return Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Error;
                case TraceEventType.Information: return Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Information;
                case TraceEventType.Verbose: return Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Verbose;
                case TraceEventType.Warning: return Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Warning;
                // Any other value, including one cast from an unexpected int, is reported at Error
                // level.
                default:return Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Error;
            }
        }
}
