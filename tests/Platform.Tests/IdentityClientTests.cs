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
            var wrong = Assert.Throws<IdentityException>(() => client.CreateCompany("ABC0101"));

            var sent = JsonSerializer.DeserializeObject<IdentityParams>(server.Requests.Single().Body);
            var company = JsonSerializer.DeserializeObject<Company>(sent.SerializedIdentity);
            Assert.Equal(id, created);
            Assert.Equal(("/api/Identity/Create", typeof(Company).FullName), (server.Requests.Single().Path, sent.IdentityType));
            Assert.Equal(("ABC-010101-XY1", 2), (company.Code, company.CompanyTypeID));
            Assert.Equal(920010, wrong.ErrorCode);
        }

        [Fact]
        public void CompaniesAreFoundByTheirCodesThroughASerializedQuery()
        {
            var stored = new List<Company> { new Company { Code = "AAA010101AAA" }, new Company { Code = "BBB010101BBB" } };
            using var server = new LocalServer(r =>
            {
                var search = JsonSerializer.DeserializeObject<GetIdentitiesByExpressionParams>(r.Body);
                var query = JsonSerializer.DeserializeObjectNewtonsoft<ExpressionNode>(search.SerializedExpression).ToBooleanExpression<Company>().Compile();
                return (200, JsonSerializer.SerializeObject(new IdentitiesSearchResult { ResultIdentities = JsonSerializer.SerializeObject(stored.Where(query)) }));
            });

            var found = new IdentityClient(server.Url, "Bearer u").GetByCode(new List<string> { "bbb010101bbb", "CCC010101CCC" });

            Assert.Equal("BBB010101BBB", found.Single().Code);
            Assert.Equal("/api/identity/Get", server.Requests.Single().Path);
        }
    }
}
