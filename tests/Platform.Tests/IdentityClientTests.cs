using System;
using System.Collections.Generic;
using System.Linq;
using LanvoDor.Common.Library.Public;
using LanvoDor.Identity.Client;
using LanvoDor.Identity.Client.Schema;
using LanvoDor.Identity.ManageException;
using LanvoDor.Identity.Schema;
using Serialize.Linq.Nodes;

namespace Platform.Tests
{
    public class IdentityClientTests
    {
        [Fact]
        public void ACompanyIsCreatedWithTheTypeItsRfcLengthGives()
        {
            var id = Guid.NewGuid();
            using var server = new LocalServer(r => (200, JsonSerializer.SerializeObject(id)));
            var client = new IdentityClient(server.Url, "Bearer u");

            Guid created = client.CreateCompany("ABC-010101-XY1");
            // This code is refused with error code 920010 before any request; Single below shows
            // that only the first call was sent.
            var wrong = Assert.Throws<IdentityException>(() => client.CreateCompany("ABC0101"));

            // The body wraps the Company JSON in SerializedIdentity and names its full type in
            // IdentityType.
            var sent = JsonSerializer.DeserializeObject<IdentityParams>(server.Requests.Single().Body);
            var company = JsonSerializer.DeserializeObject<Company>(sent.SerializedIdentity);
            Assert.Equal(id, created);
            Assert.Equal(("/api/Identity/Create", typeof(Company).FullName), (server.Requests.Single().Path, sent.IdentityType));
            // A code of this length gives CompanyTypeID 2.
            Assert.Equal(("ABC-010101-XY1", 2), (company.Code, company.CompanyTypeID));
            Assert.Equal(920010, wrong.ErrorCode);
        }

        [Fact]
        public void CompaniesAreFoundByTheirCodesThroughASerializedQuery()
        {
            var stored = new List<Company> { new Company { Code = "AAA010101AAA" }, new Company { Code = "BBB010101BBB" } };
            // The fake service compiles the sent expression and applies it to the stored list, so
            // the filter is really tested.
            using var server = new LocalServer(r =>
            {
                var search = JsonSerializer.DeserializeObject<GetIdentitiesByExpressionParams>(r.Body);
                var query = JsonSerializer.DeserializeObjectNewtonsoft<ExpressionNode>(search.SerializedExpression).ToBooleanExpression<Company>().Compile();
                return (200, JsonSerializer.SerializeObject(new IdentitiesSearchResult { ResultIdentities = JsonSerializer.SerializeObject(stored.Where(query)) }));
            });

            // The lowercase code still matches, so the comparison ignores case. An unknown code
            // adds nothing.
            var found = new IdentityClient(server.Url, "Bearer u").GetByCode(new List<string> { "bbb010101bbb", "CCC010101CCC" });

            Assert.Equal("BBB010101BBB", found.Single().Code);
            // This route's casing differs from the Create route, and paths are compared exactly.
            Assert.Equal("/api/identity/Get", server.Requests.Single().Path);
        }

        [Fact]
        public void RelationshipsServiceIdentitiesAndEmailsGoToTheirRoutes()
        {
            var (source, target, service) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            // Any other route answers with an empty body.
            using var server = new LocalServer(r => (200, r.Path.EndsWith("GetRelatedIdentities") ? JsonSerializer.SerializeObject(new[] { new RelationshipResult { IdentityID = target } })
                : r.Path.EndsWith("CreateServiceIdentity") ? JsonSerializer.SerializeObject(new ServiceIdentityResult { IdentityID = service }) : ""));
            var client = new IdentityClient(server.Url, "Bearer u");

            client.AddRelationship(source, new List<Guid> { target });
            var related = client.GetRelatedIdentities(source, 1, 1, null);
            var created = client.CreateServiceIdentity("respaldos", "Servicio de respaldos", "clave");
            client.UpdateEmail(source, "ana@example.com");

            Assert.Equal((target, service), (related.Single().IdentityID, created.IdentityID));
            Assert.Equal(target, JsonSerializer.DeserializeObject<RelationshipParams>(server.Requests.First().Body).TargetIdentities.Single());
            Assert.Equal(new[] { "/api/identity/AddRelationship", "/api/identity/GetRelatedIdentities", "/api/identity/CreateServiceIdentity", "/api/identity/UpdateEmail" }, server.Requests.Select(r => r.Path));
        }

        [Fact]
        public void InstancesAndTheirUsersAreReachedAtTheHostsRoot()
        {
            var (id, user) = (Guid.NewGuid(), Guid.NewGuid());
            using var server = new LocalServer(r => (200, r.Method == "POST" && r.Path == "/api/Instances/" ? JsonSerializer.SerializeObject(id)
                : r.Method == "GET" && r.Path.Contains("/Users/") ? JsonSerializer.SerializeObject(new UserInstance { InstanceID = id, UserID = user, Alias = "Norte" }) : ""));
            // The client is given a sub path, yet the requests below go to /api/Instances at the
            // host's root.
            var client = new InstanceClient(server.Url + "identity/", "Bearer u");

            var created = client.Create("Matriz", Guid.NewGuid(), Guid.NewGuid());
            // An empty body reads back as null.
            var missing = client.Get(id);
            client.Associate(id, user);
            var association = client.GetAssociation(id, user);
            client.Disable(id);

            Assert.Equal((id, null, "Norte"), (created, missing, association.Alias));
            // Disable sends the ids in the body of PUT /api/Instances/Disable.
            Assert.Equal(id, JsonSerializer.DeserializeObject<InstancesIDsParams>(server.Requests.Last().Body).InstancesIDs.Single());
            Assert.Equal(new[] { "POST /api/Instances/", $"GET /api/Instances/{id}", $"POST /api/Instances/{id}/Users/{user}", $"GET /api/Instances/{id}/Users/{user}", "PUT /api/Instances/Disable" },
                server.Requests.Select(r => $"{r.Method} {r.Path}"));
        }
    }
}
