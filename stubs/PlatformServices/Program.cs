// Stand-in for the platform's services that the LanvoDor.* clients call, on 127.0.0.1:5070 (or --urls):
// ACS sign-in, token validation and sessions (002) under /acs/, Layer2 companies, instances,
// licences and apps (004) under /layer2/, Identity (005) under /identity/ and its instances at
// /api/Instances, Permission (014) under /permission/, Azure Blob Storage's put and get of a blob
// (013's policy files) under /blob/, and Application Insights' ingestion /v2/track (028), whose
// items a GET of /v2/track lists. Everything lives in memory: what a call creates is what later
// calls read, change and delete. Every call but sign-in needs a token that sign-in issued.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Security.ACS.Client.Schema.Entities;
using LanvoDor.Security.Permission.Schema;
using LanvoDor.Security.Token.Schema;
using LanvoDor.Session.Schema;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serialize.Linq.Nodes;
using Identity = LanvoDor.Identity.Schema;

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null)
    builder.WebHost.UseUrls("http://127.0.0.1:5070");
builder.Services.AddProblemDetails();
var app = builder.Build();
// Routes nobody serves answer with an RFC 7807 problem body.
app.UseStatusCodePages();

var users = new ConcurrentDictionary<string, (string Password, Guid ID)>();
var tokens = new ConcurrentDictionary<string, AccessToken>();
var sessions = new ConcurrentDictionary<Guid, Session>();

AccessToken Caller(HttpRequest r) => tokens.TryGetValue(r.Headers.Authorization.ToString(), out var t) ? t : null;
IResult Refused() => Results.Text("Token no válido o vencido", statusCode: 401);

// ACS (002): the first sign-in of a name keeps its password; later ones must give it.
app.MapPost("/acs/LoginUser", async (HttpRequest r) =>
{
    var credential = (await Read<LoginUserParams>(r)).UserCredential;
    var user = users.GetOrAdd(credential.Name, _ => (credential.Password, Guid.NewGuid()));
    if (user.Password != credential.Password)
        return Results.Text("Usuario o contraseña incorrectos", statusCode: 401);
    var token = new AccessToken
    {
        Id = Guid.NewGuid().ToString(), AuthorizationHeader = "Bearer " + Guid.NewGuid().ToString("N"), IdentityID = user.ID,
        TokenType = TokenTypeCollection.TokenType.Identity, Audience = credential.Name, ExpiresOn = DateTime.UtcNow.AddHours(1)
    };
    tokens[token.AuthorizationHeader] = token;
    sessions[Guid.Parse(token.Id)] = new Session { ID = Guid.Parse(token.Id), Status = 1, IdentityID = user.ID, CreationDate = DateTime.UtcNow, ExpirationDate = token.ExpiresOn, Attributes = new Dictionary<string, string>() };
    return Json(new { AccessToken = token, Session = new { IdentityID = user.ID, ID = token.Id } });
});
app.MapPost("/acs/ValidateToken", (HttpRequest r) => Caller(r) is AccessToken t ? Json(t) : Refused());
app.MapPost("/acs/Session/Validate", async (HttpRequest r) =>
{
    var ask = await Read<GetSessionParams>(r);
    return Caller(r) != null && sessions.TryGetValue(ask.SessionID, out var s) && s.IdentityID == ask.IdentityID ? Json(new { Session = s }) : Refused();
});
app.MapPost("/acs/Session/SetAttribute", async (HttpRequest r) =>
{
    var set = await Read<SetAttributeParams>(r);
    if (Caller(r) == null || !sessions.TryGetValue(set.SessionId, out var s) || s.IdentityID != set.IdentityId)
        return Refused();
    foreach (var attribute in set.AttributeList)
        s.Attributes[attribute.Key] = attribute.Value;
    return Results.Ok();
});
app.MapPost("/acs/Session/Release", async (HttpRequest r) =>
{
    var release = await Read<ReleaseSessionParams>(r);
    if (Caller(r) == null)
        return Refused();
    sessions.TryRemove(release.SessionID, out _);
    foreach (var t in tokens.Values.Where(t => t.Id == release.SessionID.ToString()))
        tokens.TryRemove(t.AuthorizationHeader, out _);
    return Results.Ok();
});

// Layer2 (004): a company takes a licence of the licence service asked for (one licence per user
// and service); an instance of it is listed among the user's instances of that app.
var companies = new ConcurrentDictionary<Guid, L2Company>();
var instances = new ConcurrentDictionary<Guid, L2Instance>();
var licences = new ConcurrentDictionary<(Guid, Guid), Guid>();
IResult L2Refused() => Json(new { ServiceException = new { ExceptionMessage = "Token no válido o vencido", ErrorCode = 401, Code = "Unauthorized", ExceptionType = "Security" } }, 401);
IResult L2Missing() => Json(new { ServiceException = new { ExceptionMessage = "No existe la instancia", ErrorCode = 404, Code = "NotFound", ExceptionType = "Instance" } }, 404);
object Result(L2Instance i) => new { i.ID, i.Name, companies[i.CompanyID].RFC, i.LicenseServiceID, i.CompanyID, companies[i.CompanyID].LicenseID };

app.MapPost("/layer2/api/Companies", async (HttpRequest r) =>
{
    if (Caller(r) is not AccessToken t) return L2Refused();
    var ask = await Read<JObject>(r);
    var service = (Guid)ask["licenseServiceID"];
    var company = new L2Company(Guid.NewGuid(), (string)ask["rfc"], licences.GetOrAdd((t.IdentityID, service), _ => Guid.NewGuid()));
    companies[company.ID] = company;
    return Json(new { CompanyID = company.ID, GrantedLicenseServiceID = service, company.LicenseID });
});
app.MapPost("/layer2/api/Instances", async (HttpRequest r) =>
{
    if (Caller(r) is not AccessToken t) return L2Refused();
    var ask = await Read<JObject>(r);
    var instance = new L2Instance { ID = Guid.NewGuid(), UserInstanceID = Guid.NewGuid(), OwnerID = t.IdentityID, Name = (string)ask["name"], CompanyID = (Guid)ask["companyID"], LicenseServiceID = (Guid)ask["licenseServiceID"] };
    instances[instance.ID] = instance;
    return Json(instance.ID);
});
app.MapPost("/layer2/api/Instances/BeforeCreation", async (HttpRequest r) =>
{
    if (Caller(r) is not AccessToken t) return L2Refused();
    var ask = await Read<JObject>(r);
    return instances.Values.Any(i => i.OwnerID == t.IdentityID && i.Name == (string)ask["name"] && companies[i.CompanyID].RFC == (string)ask["rfc"])
        ? Json(new { ServiceException = new { ExceptionMessage = "Ya existe una instancia con ese nombre y RFC", ErrorCode = 409, Code = "Duplicated", ExceptionType = "Instance" } }, 409)
        : Results.Ok();
});
app.MapGet("/layer2/api/Instances/ByParameters", (HttpRequest r, Guid licenseserviceid, string name, string rfc) =>
{
    if (Caller(r) is not AccessToken t) return L2Refused();
    var found = instances.Values.FirstOrDefault(i => i.OwnerID == t.IdentityID && i.LicenseServiceID == licenseserviceid && i.Name == name && companies[i.CompanyID].RFC == rfc);
    return Json(found == null ? null : Result(found));
});
app.MapGet("/layer2/api/Instances/Apps/{appID}", (HttpRequest r, Guid appID) =>
{
    if (Caller(r) is not AccessToken t) return L2Refused();
    return Json(instances.Values.Where(i => i.OwnerID == t.IdentityID && i.LicenseServiceID == appID).Select(i => new
    {
        i.UserInstanceID, UserInstanceStatusID = 1, OwnerID = t.IdentityID, OwnerFirstName = t.Audience, InstanceID = i.ID, i.CompanyID, companies[i.CompanyID].RFC,
        InstanceName = i.Name, i.Alias, i.IsFavorite, companies[i.CompanyID].LicenseID, i.LicenseServiceID, GrantedLicenseServiceID = i.LicenseServiceID, IsValid = true, ServiceID = appID, AppID = appID
    }));
});
app.MapGet("/layer2/api/Instances/{id}", (HttpRequest r, Guid id) =>
    Caller(r) is not AccessToken t ? L2Refused() : instances.TryGetValue(id, out var i) && i.OwnerID == t.IdentityID ? Json(Result(i)) : L2Missing());
app.MapPut("/layer2/api/Instances/{id}", async (HttpRequest r, Guid id) =>
{
    if (Caller(r) is not AccessToken t) return L2Refused();
    if (!instances.TryGetValue(id, out var i) || i.OwnerID != t.IdentityID) return L2Missing();
    i.Name = (string)(await Read<JObject>(r))["name"];
    return Results.Ok();
});
app.MapPut("/layer2/api/Instances/Alias/{userInstanceID}", async (HttpRequest r, Guid userInstanceID) =>
{
    if (Caller(r) is not AccessToken t) return L2Refused();
    var i = instances.Values.FirstOrDefault(i => i.UserInstanceID == userInstanceID && i.OwnerID == t.IdentityID);
    if (i == null) return L2Missing();
    i.Alias = (string)(await Read<JObject>(r))["alias"];
    return Results.Ok();
});
app.MapPut("/layer2/api/Instances/Favorite/{userInstanceID}", async (HttpRequest r, Guid userInstanceID) =>
{
    if (Caller(r) is not AccessToken t) return L2Refused();
    var i = instances.Values.FirstOrDefault(i => i.UserInstanceID == userInstanceID && i.OwnerID == t.IdentityID);
    if (i == null) return L2Missing();
    i.IsFavorite = (bool)(await Read<JObject>(r))["isfavorite"];
    return Results.Ok();
});
app.MapDelete("/layer2/api/Instances/{id}", (HttpRequest r, Guid id) =>
    Caller(r) is not AccessToken t ? L2Refused() : instances.TryGetValue(id, out var i) && i.OwnerID == t.IdentityID && instances.TryRemove(id, out _) ? Results.Ok() : L2Missing());
object Licence(Guid service, Guid licence, string email) => new
{
    LicenseID = licence, Code = licence.ToString("N").Substring(0, 8).ToUpper(), IsOwner = true, OwnerEmail = email,
    Apps = new[] { new { ServiceID = service, Features = new string[0], Status = 1 } }
};
app.MapGet("/layer2/api/UserLicenses", (HttpRequest r) => Caller(r) is not AccessToken t ? L2Refused()
    : Json(licences.Where(l => l.Key.Item1 == t.IdentityID).Select(l => Licence(l.Key.Item2, l.Value, t.Audience))));
app.MapGet("/layer2/api/UserApps", (HttpRequest r) => Caller(r) is not AccessToken t ? L2Refused()
    : Json(licences.Keys.Where(k => k.Item1 == t.IdentityID).Select(k => new { ServiceID = k.Item2, Features = new string[0], Status = 1 })));

// Identity (005): identities of the type named, found by the serialized expression; instances.
var identities = new ConcurrentDictionary<Guid, Identity.Identity>();
var identityInstances = new ConcurrentDictionary<Guid, Identity.Instance>();
Type IdentityType(string name) => typeof(Identity.Identity).Assembly.GetType(name, true);

app.MapPost("/identity/api/Identity/Create", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    var ask = await Read<JObject>(r);
    var identity = (Identity.Identity)JsonConvert.DeserializeObject((string)ask["SerializedIdentity"], IdentityType((string)ask["IdentityType"]));
    identity.ID = Guid.NewGuid();
    identities[identity.ID] = identity;
    return Json(identity.ID);
});
app.MapPost("/identity/api/identity/Get", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    var ask = await Read<JObject>(r);
    var type = IdentityType((string)ask["IdentityType"]);
    var filter = Filter((string)ask["SerializedExpression"]);
    var found = identities.Values.Where(i => type.IsInstanceOfType(i) && (bool)filter.DynamicInvoke(i)).ToList();
    return Json(new { ResultIdentities = JsonConvert.SerializeObject(found) });
});
app.MapPost("/identity/api/identity/Update", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    var ask = await Read<JObject>(r);
    var identity = (Identity.Identity)JsonConvert.DeserializeObject((string)ask["SerializedIdentity"], IdentityType((string)ask["IdentityType"]));
    if (!identities.ContainsKey(identity.ID)) return Results.Text("No existe la identidad", statusCode: 404);
    identities[identity.ID] = identity;
    return Results.Ok();
});
app.MapPost("/api/Instances/", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    var instance = await Read<Identity.Instance>(r);
    instance.ID = Guid.NewGuid();
    instance.Active = true;
    identityInstances[instance.ID] = instance;
    return Json(instance.ID);
});
app.MapGet("/api/Instances/{id}", (HttpRequest r, Guid id) =>
    Caller(r) == null ? Refused() : identityInstances.TryGetValue(id, out var i) ? Json(i) : Results.Text(""));
app.MapPut("/api/Instances/{id}", async (HttpRequest r, Guid id) =>
{
    if (Caller(r) == null) return Refused();
    if (!identityInstances.TryGetValue(id, out var i)) return Results.Text("No existe la instancia", statusCode: 404);
    i.Name = (string)(await Read<JObject>(r))["Name"];
    return Results.Ok();
});
app.MapDelete("/api/Instances/{id}", (HttpRequest r, Guid id) =>
    Caller(r) == null ? Refused() : identityInstances.TryRemove(id, out _) ? Results.Ok() : Results.Text("No existe la instancia", statusCode: 404));
app.MapPost("/api/Instances/ByExpression", async (HttpRequest r) =>
    Caller(r) == null ? Refused() : Json(Where(identityInstances.Values, (await Read<QueryParams>(r)).Query)));

// Permission (014): services, permissions (each of the identity work it was created for) and
// their relations with services, roles and identities.
var services = new ConcurrentDictionary<Guid, Service>();
var permissions = new ConcurrentDictionary<Guid, (Guid Work, Permission Permission)>();
var servicePermissions = new ConcurrentBag<ServicePermission>();
var rolePermissions = new ConcurrentBag<RoleServicePermission>();
var identityRoles = new ConcurrentBag<IdentityRole>();

app.MapPost("/permission/api/Service/Create", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    foreach (var s in (await Read<ServiceParams>(r)).ServiceList)
        services[s.ID] = s;
    return Results.Ok();
});
app.MapPost("/permission/api/Permission/Create", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    var create = await Read<PermissionParams>(r);
    foreach (var p in create.PermissionList)
        permissions[p.ID] = (create.IdentityWorkID, p);
    return Results.Ok();
});
app.MapPost("/permission/api/Permission/Find", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    var find = await Read<QueryParams>(r);
    return Json(new { Permissions = Where(permissions.Values.Where(p => p.Work == find.IdentityWorkID).Select(p => p.Permission), find.Query) });
});
app.MapPost("/permission/api/Permission/Update", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    foreach (var change in (await Read<UpdatePermissionParams>(r)).PermissionList)
        if (permissions.TryGetValue(change.ID, out var stored) && stored.Permission is var p)
            (p.Name, p.Description, p.StatusID, p.PermissionTypeID) = (change.Name, change.Description, change.StatusID, change.PermissionTypeID);
    return Results.Ok();
});
app.MapPost("/permission/api/Permission/Delete", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    foreach (var id in (await Read<DeletePermissionParams>(r)).PermissionIDs)
        permissions.TryRemove(id, out _);
    return Results.Ok();
});
app.MapPost("/permission/api/ServicePermission/Add", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    var add = await Read<ServicePermissionParams>(r);
    foreach (var p in add.PermissionsToRelate)
        servicePermissions.Add(new ServicePermission { ID = Guid.NewGuid(), ServiceID = add.ServiceID, PermissionID = p.PermissionID, StatusID = (int)p.StatusID, Active = true });
    return Results.Ok();
});
app.MapPost("/permission/api/ServicePermission/GetPermissionFromService", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    var ask = await Read<ServicePermissionParams>(r);
    return Json(servicePermissions.Where(sp => sp.ServiceID == ask.ServiceID && permissions.ContainsKey(sp.PermissionID))
        .Select(sp => { sp.Permission = permissions[sp.PermissionID].Permission; return sp; }));
});
app.MapPost("/permission/api/RoleServicePermission/Add", async (HttpRequest r) =>
{
    if (Caller(r) == null) return Refused();
    var add = await Read<RoleServicePermissionParams>(r);
    foreach (var p in add.PermissionsToRelate)
    {
        var sp = servicePermissions.FirstOrDefault(sp => sp.ServiceID == add.ServiceID && sp.PermissionID == p.PermissionID);
        if (sp == null) return Results.Text($"El permiso {p.PermissionID} no está relacionado con el servicio", statusCode: 400);
        rolePermissions.Add(new RoleServicePermission { ID = Guid.NewGuid(), RoleID = add.RoleID, ServicePermissionID = sp.ID, OwnerID = add.OwnerIdentityID, Deny = p.isDenied ?? false, CreationDate = DateTime.UtcNow, DueDate = p.DueDate, StatusID = (int)p.StatusID, Active = true });
    }
    return Results.Ok();
});
app.MapPost("/permission/api/RoleServicePermission/GetFromRole", async (HttpRequest r) =>
    Caller(r) == null ? Refused() : Json(Where(rolePermissions, (await Read<QueryParams>(r)).Query)));
app.MapPost("/permission/api/IdentityRole/Add", async (HttpRequest r) =>
{
    if (Caller(r) is not AccessToken t) return Refused();
    var add = await Read<IdentityRoleParams>(r);
    foreach (var role in add.RolesToRelate)
        identityRoles.Add(new IdentityRole { ID = Guid.NewGuid(), IdentityID = add.IdentityID, OwnerID = t.IdentityID, RoleID = role.RoleID, CreationDate = DateTime.UtcNow, DueDate = role.DueDate, StatusID = (int)role.StatusID, Active = true });
    return Results.Ok();
});
foreach (var (verb, status) in new[] { ("Enable", PermissionEnums.Status.Active), ("Disable", PermissionEnums.Status.Inactive) })
    app.MapPost("/permission/api/IdentityRole/" + verb, async (HttpRequest r) =>
    {
        if (Caller(r) == null) return Refused();
        var change = await Read<IdentityRoleParams>(r);
        foreach (var ir in identityRoles.Where(ir => ir.IdentityID == change.IdentityID && change.RolesToRelate.Any(role => role.RoleID == ir.RoleID)))
            ir.StatusID = (int)status;
        return Results.Ok();
    });
app.MapPost("/permission/api/IdentityRole/Get", async (HttpRequest r) =>
    Caller(r) == null ? Refused() : Json(Where(identityRoles, (await Read<QueryParams>(r)).Query)));

// Blob Storage (013's policy files): Put Blob keeps the body, Get Blob answers it as a block blob.
var blobs = new ConcurrentDictionary<string, byte[]>();
app.MapPut("/blob/{container}/{name}", async (HttpRequest r, HttpResponse response, string container, string name) =>
{
    using var body = new MemoryStream();
    await r.Body.CopyToAsync(body);
    blobs[$"{container}/{name}"] = body.ToArray();
    response.Headers.ETag = $"\"{Guid.NewGuid()}\"";
    response.Headers.LastModified = DateTime.UtcNow.ToString("R");
    return Results.StatusCode(201);
});
app.MapGet("/blob/{container}/{name}", (HttpResponse response, string container, string name) =>
{
    if (!blobs.TryGetValue($"{container}/{name}", out var content))
        return Results.NotFound();
    response.Headers["x-ms-blob-type"] = "BlockBlob";
    return Results.Bytes(content, "application/octet-stream");
});

// Application Insights (028): gzip bodies of one JSON item a line, kept as they came.
var telemetry = new ConcurrentQueue<JObject>();
app.MapPost("/v2/track", async (HttpRequest r) =>
{
    using var body = new MemoryStream();
    await r.Body.CopyToAsync(body);
    body.Position = 0;
    Stream text = r.Headers.ContentEncoding == "gzip" ? new GZipStream(body, CompressionMode.Decompress) : body;
    var lines = (await new StreamReader(text).ReadToEndAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries);
    foreach (var line in lines)
        telemetry.Enqueue(JObject.Parse(line));
    return Json(new { itemsReceived = lines.Length, itemsAccepted = lines.Length, errors = new object[0] });
});
app.MapGet("/v2/track", () => Json(telemetry));

app.Run();

static async Task<T> Read<T>(HttpRequest r) => JsonConvert.DeserializeObject<T>(await new StreamReader(r.Body).ReadToEndAsync());
static IResult Json(object value, int status = 200) => Results.Content(JsonConvert.SerializeObject(value), "application/json", null, status);
// A Serialize.Linq expression node, as the clients send it, compiled to a predicate.
static Delegate Filter(string node) => ((LambdaExpression)LanvoDor.Common.Library.Public.JsonSerializer.DeserializeObjectNewtonsoft<ExpressionNode>(node).ToExpression()).Compile();
static List<T> Where<T>(IEnumerable<T> items, string node) => items.Where((Func<T, bool>)Filter(node)).ToList();

record L2Company(Guid ID, string RFC, Guid LicenseID);

class L2Instance
{
    public Guid ID, UserInstanceID, OwnerID, CompanyID, LicenseServiceID;
    public string Name, Alias;
    public bool IsFavorite;
}
