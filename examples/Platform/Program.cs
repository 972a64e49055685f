// The platform libraries' examples, one a library, picked by the first argument. They call the
// platform's services at the addresses of the libraries' own settings (appsettings.json beside the
// program), which point at stubs/PlatformServices on 127.0.0.1:5070; start it first.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using LanvoDor.ApiUtils.Client;
using LanvoDor.ApiUtils.Client.Exceptions;
using LanvoDor.ApiUtils.RFC7807Standard;
using LanvoDor.ApiUtils.Schema;
using LanvoDor.ApiUtils.Schema.Attribute;
using LanvoDor.Common.Config;
using LanvoDor.Common.Library.Public;
using LanvoDor.Diagnostic.Tracking.Client;
using LanvoDor.Identity.Client;
using LanvoDor.Layer2.Users.Client;
using LanvoDor.Security.ACS.Client;
using LanvoDor.Security.ACS.Client.Schema.Entities;
using LanvoDor.Security.Permission.Client;
using LanvoDor.Security.Permission.Schema;
using LanvoDor.Security.Policy.Client;
using LanvoDor.Security.Policy.ManageException;
using LanvoDor.Security.Policy.Schema;
using LanvoDor.Security.Token.Schema;
using LanvoDor.Session.Client;
using Microsoft.WindowsAzure.Storage;
using Newtonsoft.Json.Linq;
using Company = LanvoDor.Identity.Schema.Company;
using Instance = LanvoDor.Identity.Schema.Instance;
using Layer2InstanceClient = LanvoDor.Layer2.Company.Client.InstanceClient;
using PermissionEntity = LanvoDor.Security.Permission.Schema.Permission;

namespace Platform.Examples
{
    public static class Program
    {
        static readonly Dictionary<string, Action> Examples = new Dictionary<string, Action>
        {
            ["acs"] = Acs, ["layer2"] = Layer2, ["identity"] = Identity, ["policy"] = Policy,
            ["permission"] = Permission, ["apiutils"] = ApiUtils, ["validation"] = Validation, ["tracking"] = Tracking
        };

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !Examples.TryGetValue(args[0], out var example))
            {
                Console.WriteLine("usage: Platform.Examples " + string.Join("|", Examples.Keys));
                return 2;
            }
            example();
            return 0;
        }

        // The app (licence service) whose instances the Layer2 example creates.
        static readonly Guid BackupApp = new Guid("5b0c3a7e-2f41-4d8e-9a6b-1c2d3e4f5a6b");

        // The user every example signs in as; the stand-in keeps the password of a name's first sign-in.
        static AccessToken SignIn() => new ACSClient().Login("ana@example.com", "clave", LoginType.LoginTypeEnum.UserCredential).AccessToken;

        static string FirstLine(Exception e) => (e.InnerException ?? e).Message.Split('\n')[0];

        // 002: sign in, validate the token, the session's attributes, sign out.
        static void Acs()
        {
            var acs = new ACSClient();
            var token = SignIn();
            Console.WriteLine($"signed in: identity {token.IdentityID}, header {token.AuthorizationHeader}, expires {token.ExpiresOn:u}");
            var validated = acs.ValidateToken(token.AuthorizationHeader);
            Console.WriteLine($"validated: session {validated.Id}, token type {validated.TokenType}");
            var session = new SessionClient(token.AuthorizationHeader);
            session.SetAttributes(new Dictionary<string, string> { ["empresa"] = "AAA010101AAA", ["sucursal"] = "Matriz" });
            Console.WriteLine("session attributes: " + string.Join(", ", session.GetAttributes().Select(a => $"{a.Key}={a.Value}")));
            acs.LogOut(token);
            try { acs.ValidateToken(token.AuthorizationHeader); }
            catch (Exception e) { Console.WriteLine("after log out, validation refused: " + FirstLine(e)); }
        }

        // 004: a company's instance created once, renamed, given an alias and favourite, listed, deleted; the user's licences and apps.
        static void Layer2()
        {
            string header = SignIn().AuthorizationHeader, host = ConfigManager.GetValue("Layer2Service");
            var instances = new Layer2InstanceClient(host);
            var app = BackupApp;
            instances.BeforeCreate(header, app, "AAA010101AAA", "Matriz");
            var created = instances.CreateInstanceIfNotExists(header, app, "AAA010101AAA", "Matriz");
            Console.WriteLine($"created: instance {created.InstanceID}, company {created.CompanyID}, licence {created.LicenseID}, new {created.IsNewInstance}");
            var again = instances.CreateInstanceIfNotExists(header, app, "AAA010101AAA", "Matriz");
            Console.WriteLine($"asked again: instance {again.InstanceID}, new {again.IsNewInstance}");
            try { instances.BeforeCreate(header, app, "AAA010101AAA", "Matriz"); }
            catch (AggregateException e) { Console.WriteLine("before creating it a second time: " + FirstLine(e)); }
            instances.UpdateInstance(header, created.InstanceID, "Matriz Norte");
            var listed = instances.GetInstances(header, app).Single();
            instances.UpdateAlias(header, listed.UserInstanceID, "Norte");
            instances.UpdateFavorite(header, listed.UserInstanceID, true);
            listed = instances.GetInstances(header, app).Single();
            Console.WriteLine($"listed for the app: {listed.InstanceName} ({listed.RFC}), alias {listed.Alias}, favourite {listed.IsFavorite}");
            var licensing = new UserLicensingClient(host);
            foreach (var licence in licensing.GetLicenses(header))
                Console.WriteLine($"licence {licence.Code}: owner {licence.OwnerEmail}, apps {string.Join(", ", licence.Apps.Select(a => a.ServiceID))}");
            Console.WriteLine("apps: " + string.Join(", ", licensing.GetApps(header).Select(a => $"{a.ServiceID} {a.Status}")));
            instances.DeleteInstance(header, created.InstanceID);
            try { instances.GetInstance(header, created.InstanceID); }
            catch (AggregateException e) { Console.WriteLine("after deleting it: " + FirstLine(e)); }
        }

        // 005: a company identity created, found and changed; an instance of it created, renamed, found, deleted.
        static void Identity()
        {
            string header = SignIn().AuthorizationHeader, host = ConfigManager.GetValue("IdentityService");
            var identities = new IdentityClient(host, header);
            Guid companyID = identities.CreateCompany("AAA-010101-AAA");
            var company = identities.GetByID<Company>(new List<Guid> { companyID }).Single();
            Console.WriteLine($"company {company.ID}: code {company.Code}, type {company.CompanyTypeID}, name {company.BusinessName}");
            company.BusinessName = "Abarrotes Anaya";
            identities.Update(company);
            Console.WriteLine("found by code: " + identities.GetByCode(new List<string> { "aaa-010101-aaa" }).Single().BusinessName);
            var instances = new InstanceClient(host, header);
            Guid instanceID = instances.Create("Matriz", companyID, Guid.NewGuid());
            instances.Update(instanceID, "Matriz Norte");
            Console.WriteLine($"instance {instanceID}: {instances.Get(instanceID).Name}");
            Console.WriteLine("instances of the company: " + string.Join(", ", instances.Get((Instance i) => i.CompanyID == companyID).Select(i => i.Name)));
            instances.Delete(instanceID);
            Console.WriteLine("after deleting it: " + (instances.Get(instanceID)?.Name ?? "no instance"));
        }

        // 013: a policy stored as a blob in the policies' container, then evaluated against values.
        static void Policy()
        {
            var policy = new Policy { ID = Guid.NewGuid(), Name = "monto mínimo", CategoryID = 6, ExpressionTypeID = 1, Expression = "@Int32 > 100", StatusID = 1 };
            CloudStorageAccount.Parse(ConfigManager.GetValue("PolicyConnectionString")).CreateCloudBlobClient()
                .GetContainerReference(ConfigManager.GetValue("PolicyComponent")).GetBlockBlobReference($"{policy.ID}.xml")
                .UploadTextAsync(SerializerXml.SerializeObject(new List<Policy> { policy })).Wait();
            var stored = PoliciesEvaluator.GetPolicy(policy.ID);
            Console.WriteLine($"policy {stored.ID}: {stored.Name}, expression {stored.Expression}");
            foreach (int amount in new[] { 150, 50 })
            {
                try
                {
                    PoliciesEvaluator.ValidatePolicy(new List<ValidateRequiredObjects> { new ValidateRequiredObjects { Object = amount } }, policy.ID);
                    Console.WriteLine($"{amount}: accepted");
                }
                catch (PolicyException e) { Console.WriteLine($"{amount}: rejected by policy {e.policyExpressionExceptionList.Single().PolicyID}"); }
            }
        }

        // 014: a service and its permissions created, found, changed; a role given a permission and an identity; a permission deleted.
        static void Permission()
        {
            var token = SignIn();
            var work = Guid.NewGuid();
            var catalog = new ServicePermissionClient(token.AuthorizationHeader);
            var service = new Service { ID = Guid.NewGuid(), Name = "Respaldos", StatusID = 1 };
            var read = new PermissionEntity { ID = Guid.NewGuid(), Name = "respaldos.leer", PermissionTypeID = 2, StatusID = 1 };
            var erase = new PermissionEntity { ID = Guid.NewGuid(), Name = "respaldos.borrar", PermissionTypeID = 2, StatusID = 1 };
            catalog.CreateServices(new List<Service> { service }, work);
            catalog.CreatePermissions(new List<PermissionEntity> { read, erase }, work);
            catalog.UpdatePermissions(new List<UpdatePermissionAttributes> { new UpdatePermissionAttributes { ID = erase.ID, Name = "respaldos.eliminar", StatusID = 1, PermissionTypeID = 2 } }, work);
            Console.WriteLine("permissions: " + string.Join(", ", catalog.GetPermissionsByName("respaldos", work).Select(p => p.Name)));
            var active = PermissionEnums.Status.Active;
            catalog.AddServicePermission(service.ID, new List<PermissionToRelateParams> { new PermissionToRelateParams { PermissionID = read.ID, StatusID = active }, new PermissionToRelateParams { PermissionID = erase.ID, StatusID = active } }, work);
            Console.WriteLine($"permissions of {service.Name}: " + string.Join(", ", catalog.GetPermissionsFromService(service.ID, work).Select(sp => sp.Permission.Name)));

            var roles = new RoleClient(token.AuthorizationHeader);
            var role = Guid.NewGuid();
            roles.AddPermissionToRole(role, token.IdentityID, service.ID, new List<PermissionToRelateParams> { new PermissionToRelateParams { PermissionID = read.ID, StatusID = active } }, work);
            Console.WriteLine($"role {role}: {roles.GetRoleServicePermissionsByRoleID(role, work).Count} permission(s)");
            var toRelate = new List<RoleToRelate> { new RoleToRelate { RoleID = role, StatusID = active } };
            roles.AddRoleToIdentity(token.IdentityID, work, toRelate);
            Console.WriteLine("identities with the role: " + string.Join(", ", roles.GetIdentityRolesByRoleID(role, work).Select(r => $"{r.IdentityID} status {r.StatusID}")));
            roles.DisableRoleToIdentity(token.IdentityID, work, toRelate);
            Console.WriteLine("after disabling it: " + string.Join(", ", roles.GetIdentityRolesByRoleID(role, work).Select(r => $"{r.IdentityID} status {r.StatusID}")));
            catalog.DeletePermission(new List<Guid> { erase.ID }, work);
            Console.WriteLine("permissions after deleting one: " + string.Join(", ", catalog.GetPermissionsByName("respaldos", work).Select(p => p.Name)));
        }

        // 025 and 026: the HTTP caller's answers, and an error answer read as RFC 7807 problem details.
        static void ApiUtils()
        {
            var caller = new HttpClientCaller(ConfigManager.GetValue("Layer2Service"));
            string header = SignIn().AuthorizationHeader;
            var apps = caller.GetAsync("api/UserApps", header).Result;
            Console.WriteLine($"GET api/UserApps: {(int)apps.StatusCode} {apps.Content.ReadAsStringAsync().Result}");
            var missing = caller.GetAsync("api/Unknown", header).Result;
            var error = new ApiCallException(missing.Content.ReadAsStringAsync().Result, (int)missing.StatusCode);
            var problem = error.GetProblemDetails();
            Console.WriteLine($"GET api/Unknown: {error.StatusCode}, problem: status {problem.Status}, title {problem.Title}, type {problem.Type}");
        }

        class Upload
        {
            [IsBase64String] public string Content { get; set; }
            [IsEnumInRange] public DayOfWeek Day { get; set; }
        }

        // 001: the validation attributes on a request's parameters, refused as invalid parameters.
        static void Validation()
        {
            foreach (var upload in new[] { new Upload { Content = "aG9sYQ==", Day = DayOfWeek.Monday }, new Upload { Content = "no es base 64", Day = (DayOfWeek)9 } })
            {
                var results = new List<ValidationResult>();
                try
                {
                    if (!Validator.TryValidateObject(upload, new ValidationContext(upload), results, true))
                        throw new InvalidParametersException(nameof(Upload), results);
                    Console.WriteLine($"{upload.Content} / {upload.Day}: valid");
                }
                catch (InvalidParametersException e)
                {
                    var problem = new ParametersValidationProblemDetails("invalid-parameters", 400, e.Message, e.ValidationResult);
                    Console.WriteLine($"{upload.Content} / {upload.Day}: {problem.Title}: " + string.Join("; ", problem.InvalidParams.Select(p => $"{p.Name}: {p.Reason}")));
                }
            }
        }

        // 028: log entries sent to Application Insights (APPLICATIONINSIGHTS_CONNECTION_STRING), then the items that arrived.
        static void Tracking()
        {
            string connection = Environment.GetEnvironmentVariable("APPLICATIONINSIGHTS_CONNECTION_STRING");
            if (connection == null)
            {
                Console.WriteLine("set APPLICATIONINSIGHTS_CONNECTION_STRING=InstrumentationKey=00000000-0000-0000-0000-000000000000;IngestionEndpoint=http://127.0.0.1:5070/");
                return;
            }
            var logger = new Logger();
            logger.SetBusinessValues(Guid.NewGuid(), "Platform.Examples");
            logger.Information("I1", "Respaldo", "Respaldo iniciado");
            logger.Warning("W1", "Espacio", "Queda poco espacio");
            logger.Error("E1", "Respaldo", "Falló el respaldo");
            logger.Flush();
            string endpoint = connection.Split(';').Select(p => p.Split('=', 2)).First(p => p[0] == "IngestionEndpoint")[1];
            var kept = JArray.Parse(new HttpClientCaller(endpoint).GetAsync("v2/track").Result.Content.ReadAsStringAsync().Result);
            foreach (var item in kept)
            {
                var data = item["data"]["baseData"];
                Console.WriteLine($"{item["name"]}: {data["message"] ?? data["exceptions"]?[0]?["message"]} {data["severityLevel"]} code {data["properties"]?["Code"]}");
            }
        }
    }
}
