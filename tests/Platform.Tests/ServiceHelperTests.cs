using System;
using System.Linq;
using LanvoDor.Common.Proxy;
using CallRestException = QuabeTix.Backup.Core.Utils.CallRestException;
using Format = QuabeTix.Backup.Core.Utils.Format;
using RestMethod = QuabeTix.Backup.Core.Utils.RestMethod;

namespace Platform.Tests
{
    public class ServiceHelperTests
    {
        [Fact]
        public void PostsTheParametersWithTheHeadersAndReturnsTheAnswer()
        {
            // The body is a JSON string literal; the caller gets it back raw, quotes included.
            using var server = new LocalServer(r => (200, "\"hecho\""));
            var key = Guid.NewGuid();

            // The anonymous object becomes the JSON body, and the key travels in the
            // TransactionKey header.
            string answer = ServiceHelper.CallRestService(new CallServiceParams("Bearer abc", new Uri(server.Url + "api/Login"), key, new { Name = "svc" }));

            var request = server.Requests.Single();
            Assert.Equal("\"hecho\"", answer);
            Assert.Equal(("POST", "/api/Login", "{\"Name\":\"svc\"}"), (request.Method, request.Path, request.Body));
            Assert.Equal(("Bearer abc", key.ToString()), (request.Headers["Authorization"], request.Headers["TransactionKey"]));
        }

        [Fact]
        public void AFailedCallThrowsWhatTheServiceSaid()
        {
            // The 500 body nests the service error as a JSON string inside JSON; any other path
            // answers 404 with plain text.
            using var server = new LocalServer(r => r.Path == "/json"
                ? (500, "{\"Message\":\"No existe\",\"TransactionID\":\"t1\",\"ServiceException\":\"{\\\"ErrorCode\\\":12}\"}")
                : (404, "no encontrado"));

            // The structured body yields the error code and transaction ID, and its message is
            // kept in the exception message.
            var ex = Assert.Throws<CallRestException>(() => ServiceHelper.CallRestServiceTransactions(Format.JSON, RestMethod.GET, "", new Uri(server.Url + "json"), Guid.Empty, null));
            // A body that is not the structured error becomes the exception message unchanged.
            var plain = Assert.Throws<CallRestException>(() => ServiceHelper.CallRestService(Format.Json, RestMethod.Get, "", new Uri(server.Url + "plain")));

            Assert.Equal((12, "t1"), (ex.ServiceExceptionDetail.ErrorCode, ex.TransactionID));
            Assert.Contains("No existe", ex.Message);
            Assert.Equal("no encontrado", plain.Message);
            // Both overloads send GET.
            Assert.All(server.Requests, r => Assert.Equal("GET", r.Method));
        }

        [Fact]
        public void AServiceIsFoundThroughItsHelpPageOrTheStatusItAnswers()
        {
            // The help page exists only for Login; /creado answers 201 so the status check can be
            // seen to miss.
            using var server = new LocalServer(r => (r.Path == "/help/operations/Login" ? 200 : r.Path == "/creado" ? 201 : 404, ""));

            ServiceHelper.VerifyService(server.Url, "Login");
            // Login's help page answers 404 here, which raises a plain Exception.
            var missing = Assert.Throws<Exception>(() => ServiceHelper.VerifyService(server.Url, "Otro"));

            Assert.StartsWith("No existe el servicio", missing.Message);
            // The status must equal the one asked for: 201 is not OK, so the second check is
            // false.
            Assert.Equal((true, false), (ServiceHelper.VerifyService(server.Url + "help/operations/Login", System.Net.HttpStatusCode.OK), ServiceHelper.VerifyService(server.Url + "creado", System.Net.HttpStatusCode.OK)));
        }
    }
}
