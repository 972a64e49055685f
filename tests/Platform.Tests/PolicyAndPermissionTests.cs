using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Common.Library.Public;
using LanvoDor.Security.Permission.Client;
using LanvoDor.Security.Permission.ManageException;
using LanvoDor.Security.Permission.Schema;
using LanvoDor.Security.Policy.Cache;
using LanvoDor.Security.Policy.Client;
using LanvoDor.Security.Policy.Manager;
using LanvoDor.Security.Policy.ManageException;
using LanvoDor.Security.Policy.Repository;
using LanvoDor.Security.Policy.Schema;
using Serialize.Linq.Nodes;

namespace Platform.Tests
{
    public class PolicyAndPermissionTests
    {
        sealed class FolderRepository(string root) : IPolicyRepository
        {
            public string Get(string fileName, string component) => File.ReadAllText(Path.Combine(root, component, fileName));
        }

        [Fact]
        public void APolicyReadFromTheRepositoryAcceptsOrRejectsTheObjects()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var policy = new Policy { ID = Guid.NewGuid(), Name = "monto", CategoryID = 6, ExpressionTypeID = 1, Expression = "@Int32 > 100", StatusID = 1 };
            Directory.CreateDirectory(Path.Combine(root, "ventas"));
            File.WriteAllText(Path.Combine(root, "ventas", policy.ID + ".xml"), SerializerXml.SerializeObject(new List<Policy> { policy }));
            PoliciesEvaluator.SetManager(new XMLPolicyManager(new MemoryPolicyCache(), new FolderRepository(root)));

            PoliciesEvaluator.ValidatePolicy(new List<ValidateRequiredObjects> { new ValidateRequiredObjects { Object = 150 } }, policy.ID, "ventas");
            var rejected = Assert.Throws<PolicyException>(() => PoliciesEvaluator.ValidatePolicy(new List<ValidateRequiredObjects> { new ValidateRequiredObjects { Object = 50 } }, policy.ID, "ventas"));
            var missing = Assert.Throws<PolicyException>(() => PoliciesEvaluator.GetPolicy(Guid.Empty, "ventas"));

            Assert.Equal(policy.ID, rejected.policyExpressionExceptionList.Single().PolicyID);
            Assert.Equal(LanvoDor.Security.Policy.ManageException.ExceptionConstants.POLICYERRORCODE, missing.ErrorCode);
        }

        [Fact]
        public void PermissionsAreFoundByNameAndDeletesAreCheckedBeforeSending()
        {
            var stored = new List<Permission> { new Permission { ID = Guid.NewGuid(), Name = "leer facturas" }, new Permission { ID = Guid.NewGuid(), Name = "borrar" } };
            using var server = new LocalServer(r =>
            {
                var query = JsonSerializer.DeserializeObject<QueryParams>(r.Body);
                var filter = JsonSerializer.DeserializeObjectNewtonsoft<ExpressionNode>(query.Query).ToBooleanExpression<Permission>().Compile();
                return (200, JsonSerializer.SerializeObject(new GetPermissionListResult { Permissions = stored.Where(filter).ToList() }));
            });
            var client = new ServicePermissionClient(server.Url, "Bearer u");
            var work = Guid.NewGuid();

            var found = client.GetPermissionsByName("leer", work);
            var refused = Assert.Throws<ServiceException>(() => client.DeleteService(new List<Guid> { Guid.NewGuid(), Guid.Empty }, work));

            Assert.Equal(stored[0].ID, found.Single().ID);
            Assert.Equal(ServicePermissionClient.DELETEELEMENTLIST, refused.Message);
            Assert.Equal(("/api/Permission/Find", work), (server.Requests.Single().Path, JsonSerializer.DeserializeObject<QueryParams>(server.Requests.Single().Body).IdentityWorkID));
        }

        [Fact]
        public void APolicyGivenAsXmlIsExecutedForItsResultAndRefusedWhenInactive()
        {
            var policy = new Policy { ID = Guid.NewGuid(), Name = "doble", CategoryID = 6, ExpressionTypeID = 1, Expression = "@Int32 * 2", StatusID = 1 };
            string xml = SerializerXml.SerializeObject(new List<Policy> { policy });

            var result = PoliciesEvaluator.ExecutePolicy(new List<ValidateRequiredObjects> { new ValidateRequiredObjects { Object = 21 } }, xml).Single();
            policy.StatusID = 2;
            var inactive = Assert.Throws<PolicyException>(() => PoliciesEvaluator.GetPolicy(SerializerXml.SerializeObject(new List<Policy> { policy })));

            Assert.Equal((policy.ID, (object)42), (result.PolicyID, result.ResultToReturn));
            Assert.Equal(300, inactive.ErrorCode);
        }

        [Fact]
        public void APolicyThatStopsAtTheFirstErrorReportsItInAPolicyException()
        {
            var policy = new Policy { ID = Guid.NewGuid(), Name = "monto", CategoryID = 6, ExpressionTypeID = 1, Expression = "@Int32 > 100", StatusID = 1 };
            string xml = SerializerXml.SerializeObject(new List<Policy> { policy });

            var rejected = Assert.Throws<PolicyException>(() => PoliciesEvaluator.ValidatePolicy(new List<ValidateRequiredObjects> { new ValidateRequiredObjects { Object = 50 } }, xml, false));

            Assert.Equal(policy.ID, rejected.policyExpressionExceptionList.Single().PolicyID);
        }

        [Fact]
        public void AnObjectToValidateCrossesTheDataContractSerializer()
        {
            var serializer = new DataContractSerializer(typeof(ValidateRequiredObjects));
            var stream = new MemoryStream();

            serializer.WriteObject(stream, new ValidateRequiredObjects { Object = 150, TypeNameOptional = "@monto" });
            stream.Position = 0;
            var copy = (ValidateRequiredObjects)serializer.ReadObject(stream);

            Assert.Equal(((object)150, "@monto"), (copy.ConvertedObject, copy.TypeName));
        }

        [Fact]
        public void RolesAreFoundByNameAndGivenToAnIdentity()
        {
            var roles = new List<Role> { new Role { ID = Guid.NewGuid(), Name = "Administrador" }, new Role { ID = Guid.NewGuid(), Name = "Consulta" } };
            using var server = new LocalServer(r =>
            {
                if (r.Path != "/api/Role/Find") return (200, "");
                var filter = JsonSerializer.DeserializeObjectNewtonsoft<ExpressionNode>(JsonSerializer.DeserializeObject<QueryParams>(r.Body).Query).ToBooleanExpression<Role>().Compile();
                return (200, JsonSerializer.SerializeObject(roles.Where(filter)));
            });
            var client = new RoleClient(server.Url, "Bearer u");
            var (identity, work) = (Guid.NewGuid(), Guid.NewGuid());

            var found = client.GetRolesByName("Admin", work).Single();
            client.AddRoleToIdentity(identity, work, new List<RoleToRelate> { new RoleToRelate { RoleID = found.ID, StatusID = PermissionEnums.Status.Active } });

            var sent = JsonSerializer.DeserializeObject<IdentityRoleParams>(server.Requests.Last().Body);
            Assert.Equal(roles[0].ID, found.ID);
            Assert.Equal(("/api/IdentityRole/Add", identity, work, found.ID), (server.Requests.Last().Path, sent.IdentityID, sent.IdentityWorkID, sent.RolesToRelate.Single().RoleID));
        }
    }
}
