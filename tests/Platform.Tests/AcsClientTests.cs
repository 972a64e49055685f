using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LanvoDor.Common.Library.Public;
using LanvoDor.Security.ACS.Client;
using LanvoDor.Security.ACS.Client.Schema.Entities;
using LanvoDor.Security.ACS.ManageException;
using LanvoDor.Security.Token.Schema;
using LanvoDor.Session.Client;
using LanvoDor.Session.ManageException;
using LanvoDor.Session.Schema;

namespace Platform.Tests
{
    // The ACS address is static and shared by every client, so these run one at a time.
    public class AcsClientTests
    {
        /// <summary>
        /// Builds the LoginResult JSON that the fake ACS returns for any login.
        /// </summary>
        static string Token(TokenTypeCollection.TokenType type, DateTime expiresOn, string header) =>
            JsonSerializer.SerializeObject(new LoginResult { AccessToken = new AccessToken { Id = Guid.NewGuid().ToString(), TokenType = type, ExpiresOn = expiresOn, AuthorizationHeader = header } });

        [Fact]
        public void AServiceTokenIsReusedUntilItExpiresThenRequestedAgain()
        {
            int logins = 0;
            // Each login returns the next numbered header, so the header shows which login
            // produced it. Each token expires 1 s after it is issued.
            using var server = new LocalServer(r => (200, Token(TokenTypeCollection.TokenType.Service, DateTime.UtcNow.AddSeconds(1), "svc-" + Interlocked.Increment(ref logins))));
            var client = new ACSClient(server.Url);
            string name = Guid.NewGuid().ToString();

            string first = client.GetAuthorizationHeader(name, "clave", LoginType.LoginTypeEnum.ServiceCredential);
            string second = client.GetAuthorizationHeader(name, "clave", LoginType.LoginTypeEnum.ServiceCredential);
            // 1.5 s is past the 1 s expiry, so the third call has to log in again.
            Thread.Sleep(1500);
            string third = client.GetAuthorizationHeader(name, "clave", LoginType.LoginTypeEnum.ServiceCredential);

            // svc-1 twice proves the token was reused; svc-2 proves a second login happened after
            // expiry.
            Assert.Equal(("svc-1", "svc-1", "svc-2"), (first, second, third));
            Assert.All(server.Requests, r => Assert.Equal("/LoginService", r.Path));
            Assert.Contains(name, server.Requests.First().Body);
        }

        [Fact]
        public void AUserLogsInWithoutATokenAndLogsOutItsTokensSession()
        {
            using var server = new LocalServer(r => (200, Token(TokenTypeCollection.TokenType.Identity, DateTime.UtcNow.AddHours(1), "Bearer usuario")));
            var client = new ACSClient(server.Url);

            var token = client.Login("ana", "clave", LoginType.LoginTypeEnum.UserCredential).AccessToken;
            client.LogOut(token);
            // An Id that is not a Guid throws, and the request count below shows that nothing was
            // sent.
            Assert.Throws<ACSAuthenticationException>(() => client.LogOut(new AccessToken { Id = "sin-guid" }));

            var (login, release) = (server.Requests.First(), server.Requests.Last());
            Assert.Equal(2, server.Requests.Count);
            // A user login carries no Authorization header; the indexer gives null for an absent
            // header, hence the ?? "".
            Assert.Equal(("/LoginUser", "", "ana"), (login.Path, login.Headers["Authorization"] ?? "", JsonSerializer.DeserializeObject<LoginUserParams>(login.Body).UserCredential.Name));
            // Logout goes to Session/Release with the token's own header and with its Id parsed as
            // the session Guid.
            Assert.Equal(("/Session/Release", "Bearer usuario", Guid.Parse(token.Id)), (release.Path, release.Headers["Authorization"], JsonSerializer.DeserializeObject<ReleaseSessionParams>(release.Body).SessionID));
        }

        [Fact]
        public void TheSessionClientReadsTheSessionsAttributesAndRefusesServiceTokens()
        {
            var type = TokenTypeCollection.TokenType.Identity;
            // The lambda captures type, so changing it later makes /ValidateToken report a service
            // token.
            using var server = new LocalServer(r => r.Path == "/ValidateToken"
                ? (200, JsonSerializer.SerializeObject(new AccessToken { Id = Guid.NewGuid().ToString(), TokenType = type, AuthorizationHeader = r.Headers["Authorization"] }))
                : (200, JsonSerializer.SerializeObject(new GetSessionResult { Session = new Session { Attributes = new Dictionary<string, string> { ["empresa"] = "A1" } } })));

            var attributes = new SessionClient("Bearer usuario", server.Url).GetAttributes();
            type = TokenTypeCollection.TokenType.Service;
            // The constructor itself validates the token and refuses a service token with error
            // code 7000.
            var refused = Assert.Throws<SessionException>(() => new SessionClient("Bearer servicio", server.Url));

            Assert.Equal("A1", attributes["empresa"]);
            Assert.Equal(7000, refused.ErrorCode);
            // The accepted client calls Session/Validate twice; the refused one stops after
            // /ValidateToken.
            Assert.Equal(new[] { "/ValidateToken", "/Session/Validate", "/Session/Validate", "/ValidateToken" }, server.Requests.Select(r => r.Path));
        }

        [Fact]
        public void AFilteredReadFindsNoAttributesWhenTheServiceReturnsNoSession()
        {
            using var server = new LocalServer(r => r.Path == "/ValidateToken"
                ? (200, JsonSerializer.SerializeObject(new AccessToken { Id = Guid.NewGuid().ToString(), TokenType = TokenTypeCollection.TokenType.Identity, AuthorizationHeader = r.Headers["Authorization"] }))
                : (200, JsonSerializer.SerializeObject(new GetSessionResult())));

            // A GetSessionResult with no Session yields an empty result rather than an exception.
            var attributes = new SessionClient("Bearer usuario", server.Url).GetAttributes(a => a.Key == "empresa");

            Assert.Empty(attributes);
        }
    }
}
