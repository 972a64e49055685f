using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using LanvoDor.ApiUtils.Client.Exceptions;
using LanvoDor.ApiUtils.RFC7807Standard;
using LanvoDor.ApiUtils.Schema.Attribute;
using LanvoDor.Diagnostic.Tracking.Client;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Newtonsoft.Json;

namespace Platform.Tests
{
    public class ApiUtilsAndTrackingTests
    {
        class Upload
        {
            /// <summary>
            /// AllowEmptyStrings is off here, so "" is invalid.
            /// </summary>
            [IsBase64String] public string Content { get; set; }
            [IsBase64String(AllowEmptyStrings = true)] public string Signature { get; set; }
            /// <summary>
            /// Only values defined in the enum pass; DayOfWeek runs from 0 to 6.
            /// </summary>
            [IsEnumInRange] public DayOfWeek Day { get; set; }
        }

        static string[] Invalid(Upload upload)
        {
            var results = new List<ValidationResult>();
            // The last argument must be true; with false, only [Required] attributes are checked.
            Validator.TryValidateObject(upload, new ValidationContext(upload), results, true);
            // Names are sorted so the assertions do not depend on the order of validation.
            return results.SelectMany(r => r.MemberNames).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void ParametersAreCheckedForBase64AndEnumRange()
        {
            Assert.Empty(Invalid(new Upload { Content = "aG9sYQ==", Signature = "", Day = DayOfWeek.Monday }));
            // Signature is null here and is not reported; 9 is outside DayOfWeek.
            Assert.Equal(new[] { "Content", "Day" }, Invalid(new Upload { Content = "", Day = (DayOfWeek)9 }));
            // "abc" fails even on Signature, where an empty string would be allowed.
            Assert.Equal(new[] { "Content", "Signature" }, Invalid(new Upload { Content = "no es base 64", Signature = "abc" }));
        }

        class Holiday
        {
            /// <summary>
            /// A null optional enum has to validate.
            /// </summary>
            [IsEnumInRange] public DayOfWeek? Day { get; set; }
        }

        [Fact]
        public void AnEmptyOptionalEnumIsValid()
        {
            var (holiday, results) = (new Holiday(), new List<ValidationResult>());

            Assert.True(Validator.TryValidateObject(holiday, new ValidationContext(holiday), results, true));
            Assert.Empty(results);
        }

        [Fact]
        public void AnErrorBodyReadsBackAsProblemDetailsWithEachInvalidParameter()
        {
            var upload = new Upload { Content = "", Day = (DayOfWeek)9 };
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(upload, new ValidationContext(upload), results, true);
            // Builds the error body the way a service returns it, with status 400.
            var error = new ApiCallException(JsonConvert.SerializeObject(new ParametersValidationProblemDetails("invalid-parameters", 400, "Parámetros inválidos", results)), 400);

            var problem = error.GetErrorContent<ParametersValidationProblemDetails>();

            Assert.Equal((400, "Parámetros inválidos"), (error.GetProblemDetails().Status, error.GetProblemDetails().Title));
            Assert.Equal(new[] { "Content", "Day" }, problem.InvalidParams.Select(p => p.Name).OrderBy(n => n));
        }

        /// <summary>
        /// Captures telemetry in memory so the test can inspect what the logger sent.
        /// </summary>
        class Recorder : ITelemetryChannel
        {
            public List<ITelemetry> Sent = new List<ITelemetry>();
            public bool? DeveloperMode { get; set; }
            public string EndpointAddress { get; set; }
            public void Send(ITelemetry item) => Sent.Add(item);
            public void Flush() { }
            public void Dispose() { }
        }

        [Fact]
        public void LoggerSendsTracesWithTheirSeverityAndErrorsAsExceptions()
        {
            var channel = new Recorder();
            var logger = new Logger(new TelemetryClient(new TelemetryConfiguration { TelemetryChannel = channel, InstrumentationKey = Guid.Empty.ToString() }));

            logger.Warning("W1", "Espacio", "Queda poco espacio");
            logger.Error("E1", "Respaldo", "Falló el respaldo");

            var trace = Assert.IsType<TraceTelemetry>(channel.Sent[0]);
            // The second argument becomes the trace message and the first becomes its Code
            // property.
            Assert.Equal(("Espacio", SeverityLevel.Warning, "W1"), (trace.Message, trace.SeverityLevel.Value, trace.Properties["Code"]));
            var error = Assert.IsType<ExceptionTelemetry>(channel.Sent[1]);
            // An error is sent as exception telemetry carrying the third argument as its message.
            Assert.Equal("Falló el respaldo", error.Exception.Message);
        }
    }
}
