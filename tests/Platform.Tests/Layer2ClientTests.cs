using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanvoDor.ApiUtils.Client;
using LanvoDor.Common.Library.Public;
using LanvoDor.CommonComponents.Client.Utils;
using LanvoDor.Layer2.Company.Client;
using LanvoDor.Layer2.Users.Client;
using LanvoDor.Layer2.Users.Schema.DTO;
using LanvoDor.Platform.Layer2.Company.Schema;
using LanvoDor.Platform.Layer2.Company.Schema.Results;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

namespace Platform.Tests
{
    // HttpClientCaller keeps one static HttpClient, so these run one at a time.
    public class Layer2ClientTests
    {
        /// <summary>
        /// Records each request as "METHOD path?query" and answers with the given status and the
        /// body serialized as JSON.
        /// </summary>
        sealed class Handler(Func<HttpRequestMessage, (HttpStatusCode, object)> answer) : HttpMessageHandler
        {
            public List<string> Requests { get; } = new List<string>();

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add($"{request.Method} {request.RequestUri.PathAndQuery}");
                var (status, body) = answer(request);
                return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(JsonSerializer.SerializeObject(body)) });
            }
        }

        /// <summary>
        /// The base address lets the clients' relative paths resolve.
        /// </summary>
        static IAPICaller Caller(Handler handler) => new HttpClientCaller(new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1/") });
        /// <summary>
        /// A new in-memory cache for each test, so no test sees another's entries.
        /// </summary>
        static IDistributedCache Cache() => new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));

        [Fact]
        public void AnInstanceIsCreatedOnlyWhenNoneMatches()
        {
            var (company, granted, instance) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            InstanceResult existing = null;
            // The lambda captures existing, so every GET returns its current value; null means no
            // instance matches.
            var handler = new Handler(r => r.Method == HttpMethod.Get ? (HttpStatusCode.OK, existing)
                : r.RequestUri.AbsolutePath.EndsWith("Companies") ? (HttpStatusCode.OK, new CompanyCreationResult(company, granted, Guid.Empty))
                : (HttpStatusCode.OK, (object)instance));
            var client = new InstanceClient(Cache(), Caller(handler));

            var created = client.CreateInstanceIfNotExists("Bearer u", Guid.NewGuid(), "AAA010101AAA", "Matriz");
            existing = new InstanceResult { ID = Guid.NewGuid(), CompanyID = company };
            var found = client.CreateInstanceIfNotExists("Bearer u", Guid.NewGuid(), "AAA010101AAA", "Matriz");

            Assert.Equal((true, instance, company), (created.IsNewInstance, created.InstanceID, created.CompanyID));
            Assert.Equal((false, existing.ID), (found.IsNewInstance, found.InstanceID));
            // GETs are collapsed because their query varies. The first call looks up, creates the
            // company and creates the instance; the second only looks up.
            Assert.Equal(new[] { "GET", "POST /api/Companies", "POST /api/Instances", "GET" }, handler.Requests.Select(r => r.StartsWith("GET") ? "GET" : r));
        }

        [Fact]
        public void ARenameClearsTheCachedInstanceListAndARefusedCreationCarriesItsCode()
        {
            var (app, id, name) = (Guid.NewGuid(), Guid.NewGuid(), "Matriz");
            var handler = new Handler(r => r.RequestUri.AbsolutePath.EndsWith("BeforeCreation")
                ? (HttpStatusCode.Conflict, new { ServiceException = new { ExceptionMessage = "Ya existe", ErrorCode = 409, Code = "D1", ExceptionType = "Instance" } })
                : (HttpStatusCode.OK, r.Method == HttpMethod.Get ? new List<UserCompaniesResult> { new UserCompaniesResult { InstanceID = id, InstanceName = name } } : null));
            var client = new InstanceClient(Cache(), Caller(handler));

            client.GetInstances("Bearer u", app, TimeSpan.FromMinutes(1));
            // The second listing is served from the cache, so only one GET comes before the PUT.
            client.GetInstances("Bearer u", app, TimeSpan.FromMinutes(1));
            name = "Matriz Norte";
            client.UpdateInstance("Bearer u", id, name);
            // The update cleared the cached list, so this listing goes out again and sees the new
            // name.
            var renamed = client.GetInstances("Bearer u", app, TimeSpan.FromMinutes(1)).Single();
            client.DeleteInstance("Bearer u", id);
            // The ApiException arrives wrapped in an AggregateException, with ErrorCode taken from
            // the body's ServiceException.
            var refused = Assert.Throws<AggregateException>(() => client.BeforeCreate("Bearer u", app, "AAA010101AAA", "Matriz")).InnerException;

            Assert.Equal("Matriz Norte", renamed.InstanceName);
            Assert.Equal(409, Assert.IsType<ApiException>(refused).ErrorCode);
            Assert.Equal(new[] { $"GET /api/Instances/Apps/{app}", $"PUT /api/Instances/{id}", $"GET /api/Instances/Apps/{app}", $"DELETE /api/Instances/{id}", "POST /api/Instances/BeforeCreation" }, handler.Requests);
        }

        [Fact]
        public void InstancesListedForOneAppAreNotReturnedForAnother()
        {
            var (first, second) = (Guid.NewGuid(), Guid.NewGuid());
            var handler = new Handler(r => (HttpStatusCode.OK, new List<UserCompaniesResult> { new UserCompaniesResult { InstanceName = r.RequestUri.AbsolutePath.EndsWith(first.ToString()) ? "Matriz" : "Sucursal" } }));
            var client = new InstanceClient(Cache(), Caller(handler));

            client.GetInstances("Bearer u", first, TimeSpan.FromMinutes(1));
            // The cache is kept per app; a shared entry would return "Matriz" here.
            var listed = client.GetInstances("Bearer u", second, TimeSpan.FromMinutes(1)).Single();

            Assert.Equal("Sucursal", listed.InstanceName);
            Assert.Equal(new[] { $"GET /api/Instances/Apps/{first}", $"GET /api/Instances/Apps/{second}" }, handler.Requests);
        }

        [Fact]
        public async Task ACallerGivenItsOwnClientKeepsItWhenAnotherIsGivenOne()
        {
            var (first, second) = (new Handler(r => (HttpStatusCode.OK, (object)null)), new Handler(r => (HttpStatusCode.OK, (object)null)));
            var caller = Caller(first);
            // Creating a second caller must not replace the client the first one was given.
            Caller(second);

            await caller.GetAsync("api/UserApps");

            Assert.Equal(new[] { "GET /api/UserApps" }, first.Requests);
            Assert.Empty(second.Requests);
        }

        [Fact]
        public void AppsAreCachedOnlyWhenOneIsActiveAndServiceErrorsCarryTheirCode()
        {
            var status = AppStatusEnum.Expired;
            var handler = new Handler(r => r.Headers.Authorization?.Parameter == "roto"
                ? (HttpStatusCode.BadRequest, new { ServiceException = new { ExceptionMessage = "Token inválido", ErrorCode = 401, Code = "T1", ExceptionType = "Auth" } })
                : (HttpStatusCode.OK, new List<UserAppDTO> { new UserAppDTO { ServiceID = Guid.NewGuid(), Status = status } }));
            var client = new UserLicensingClient(Cache(), Caller(handler));

            // Expired apps are not cached, so both calls go out.
            client.GetApps("Bearer u", TimeSpan.FromMinutes(1));
            client.GetApps("Bearer u", TimeSpan.FromMinutes(1));
            status = AppStatusEnum.Active;
            client.GetApps("Bearer u", TimeSpan.FromMinutes(1));
            // The call before this one cached the active app, so this one is served from the
            // cache. That makes four requests in all, counting the failing call.
            var apps = client.GetApps("Bearer u", TimeSpan.FromMinutes(1));
            // The status is 400, but ErrorCode comes from the body, so it is 401.
            var error = Assert.Throws<AggregateException>(() => client.GetApps("Bearer roto")).InnerException;

            Assert.Equal(AppStatusEnum.Active, apps.Single().Status);
            Assert.Equal(4, handler.Requests.Count);
            Assert.Equal(401, Assert.IsType<ApiException>(error).ErrorCode);
        }
    }
}
