using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using LanvoDor.Auth.Schema.Session.Exception;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.Proxy;
using LanvoDor.LocalStorage.ManageException;
using LanvoDor.Platform.Layer2.Company.Schema.Input;
using LanvoDor.Session.ManageException;
using LanvoDor.Storage.Schema.Parameters.Entities.Manager;
using LanvoDor.Storage.Schema.Tags;
using Serialize.Linq.Extensions;
using Serialize.Linq.Nodes;

namespace Platform.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// This test's own method is passed as the caller to Throw.
        /// </summary>
        static readonly MethodBase Method = typeof(CommonTests).GetMethod(nameof(ThrowRaisesTheCallersTypeWithTheMethodsCodeAndTheGivenCode));

        [Fact]
        public void ThrowRaisesTheCallersTypeWithTheMethodsCodeAndTheGivenCode()
        {
            var ex = Assert.Throws<SessionException>(() => ManagerException.Throw<SessionException>(Method, "El token es de tipo servicio", 7000));

            // Code is a hash of the given method, so a different method gives a different code.
            Assert.Equal(HashUtils.getHash(Method), ex.Code);
            Assert.NotEqual(ex.Code, HashUtils.getHash(typeof(CommonTests).GetMethod(nameof(ThrowWrapsACauseWithTheDefaultMessageAndKeepsTheDetail))));
            Assert.Equal(7000, ex.ErrorCode);
            Assert.Equal("El token es de tipo servicio", ex.Message);

            // This exception uses 403 and the plain method name as Code instead of the hash.
            var limit = new SessionLimitExceedException(Method, Guid.Empty, 3);
            Assert.Equal((403, Method.Name), (limit.ErrorCode, limit.Code));
            Assert.Contains("MaxAllowedSessions: 3", limit.Message);
        }

        [Fact]
        public void ThrowWrapsACauseWithTheDefaultMessageAndKeepsTheDetail()
        {
            var cause = new InvalidOperationException("db");

            // The wrapper takes LocalStorageException's base message, not the cause's message, and
            // stores the detail in Data under DetailKey.
            var ex = Assert.Throws<LocalStorageException>(() => ManagerException.Throw<Exception, LocalStorageException>(Method, cause, 208, "detalle"));

            Assert.Same(cause, ex.InnerException);
            Assert.Equal(208, ex.ErrorCode);
            Assert.Equal(new LocalStorageException().baseMessage, ex.Message);
            Assert.Equal("detalle", ex.Data[ManagerException.DetailKey]);
        }

        [Fact]
        public void SecureDeleteParamsTravelWithThePasswordEncrypted()
        {
            var id = Guid.NewGuid();
            var parameters = new SecureDeleteParams(id, "secreto", true);

            string json = JsonSerializer.SerializeObject(parameters);
            var back = JsonSerializer.DeserializeObject<SecureDeleteParams>(json);

            // The JSON never holds the plain password. Two serializations differ, while the object
            // keeps the plain value.
            Assert.DoesNotContain("secreto", json);
            Assert.NotEqual(json, JsonSerializer.SerializeObject(parameters));
            Assert.Equal("secreto", parameters.UserPassword);
            Assert.Equal(("secreto", id, true), (back.UserPassword, back.InstanceID, back.KeepInfo));
            // A plain password in the JSON cannot be read back.
            Assert.ThrowsAny<Exception>(() => JsonSerializer.DeserializeObject<SecureDeleteParams>("{\"UserPassword\":\"plano\"}"));
        }

        [Fact]
        public void ASerializedPredicateBecomesTheTypedQuery()
        {
            var owners = new List<Guid> { Guid.NewGuid(), Guid.NewGuid() };
            string name = "facturas";
            Expression<Func<Tag, bool>> predicate = t => owners.Contains(t.OwnerID) && t.Name.ToUpper() == name.ToUpper();
            string json = JsonSerializer.SerializeObjectNewtonsoft(predicate.ToExpressionNode());
            var owner = owners[0];
            // Clearing the list after serializing shows that the captured values were taken into
            // the JSON at that point.
            owners.Clear();

            var query = new GetEntityGenericParams2<Tag>(JsonSerializer.DeserializeObjectNewtonsoft<ExpressionNode>(json), nameof(Tag), Guid.Empty)
                .ExpresionLambda.Compile();

            var tags = new[] { new Tag { OwnerID = owner, Name = "Facturas" }, new Tag { OwnerID = Guid.NewGuid(), Name = "Facturas" }, new Tag { OwnerID = owner, Name = "Notas" } };
            // The ToUpper comparison matches "Facturas" to "facturas", but only for an owner that
            // was in the list.
            Assert.Equal(new[] { true, false, false }, tags.Select(query));
        }
    }
}
