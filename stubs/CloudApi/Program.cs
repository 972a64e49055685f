// Stand-in for the product maker's cloud services as the core (024) calls them, on 127.0.0.1:5080,
// the address its settings hold: the cloud API (AWS:* settings: storage keys, the index of the
// user's other files, deletes, reported size, e-mail), the OAuth2 sign-in (Login:*), the licence
// service (INUBE:*; its validator always refuses) and the updater's version (Updater:Url). The
// storage is S3 on moto_server, reached through the AWS SDK's AWS_ENDPOINT_URL_S3 like the core.
// Not served: Certificates:* (company-backup encryption). State other than S3 is kept in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

if (Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3") == null)
{
    throw new InvalidOperationException("AWS_ENDPOINT_URL_S3 must point at the local S3 (moto_server), e.g. http://127.0.0.1:5090.");
}

const string Bucket = "respaldos";
const int StorageLimitMB = 10240;
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
// Field names as the core's classes spell them (the credentials' "SessionToken" is checked as text).
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
// Each mail sent is a file in this folder (--MailFolder <dir>; "mail" beside the program by default).
string mailFolder = app.Configuration["MailFolder"] ?? Path.Combine(AppContext.BaseDirectory, "mail");
var s3 = new AmazonS3Client(new BasicAWSCredentials("cloudapi", "cloudapi"), RegionEndpoint.USEast1);
try
{
    await s3.PutBucketAsync(Bucket);
}
catch (AmazonS3Exception e) when (e.ErrorCode == "BucketAlreadyOwnedByYou" || e.ErrorCode == "BucketAlreadyExists")
{
}

var codes = new ConcurrentDictionary<string, string>();            // authorization code → e-mail
var refreshTokens = new ConcurrentDictionary<string, string>();    // refresh token → e-mail
var owners = new ConcurrentDictionary<string, string>();           // licence → owner's e-mail
var reported = new ConcurrentDictionary<string, float>();          // licence → MB reported
var expirations = new ConcurrentDictionary<string, DateTime>();    // licence → expiry
var index = new ConcurrentDictionary<string, ConcurrentDictionary<string, (string date, float size)>>(); // licence → other file → entry

// A user's identity follows from the e-mail and a licence from the identity, so they outlast a restart.
Guid IdOf(string text) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(text)));
string LicenceOf(Guid identity) => IdOf("licencia:" + identity).ToString();
JsonObject Claims(string authorization)
{
    try
    {
        string payload = authorization.Split(' ')[1].Split('.')[1].Replace('-', '+').Replace('_', '/');
        return JsonNode.Parse(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '='))).AsObject();
    }
    catch (Exception)
    {
        return null;
    }
}
// The licence of the session's user ("Bearer <id_token>"), or null without a session.
string SessionLicence(string authorization)
{
    JsonObject claims = Claims(authorization);
    if (claims == null || !Guid.TryParse((string)(claims["oid"] ?? claims["sub"]), out Guid identity))
    {
        return null;
    }
    string licence = LicenceOf(identity);
    string email = (string)(claims["emails"]?.AsArray().FirstOrDefault() ?? claims["email"]);
    if (email != null)
    {
        owners[licence] = email;
    }
    return licence;
}
bool Owns(string authorization, string licence) => licence != null && SessionLicence(authorization) == licence;
string LicenceOfIdentity(JsonNode identity) => Guid.TryParse((string)identity, out Guid id) ? LicenceOf(id) : null;
async Task<JsonNode> Body(HttpRequest request) => JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()) ?? new JsonObject();
IResult Text(string body) => Results.Text(body, "application/json");
async Task<List<S3Object>> Objects(string prefix)
{
    var objects = new List<S3Object>();
    var request = new ListObjectsV2Request { BucketName = Bucket, Prefix = prefix };
    ListObjectsV2Response response;
    do
    {
        response = await s3.ListObjectsV2Async(request);
        objects.AddRange(response.S3Objects);
        request.ContinuationToken = response.NextContinuationToken;
    }
    while (response.IsTruncated);
    return objects;
}
void Deliver(string to, string subject, string template, string body)
{
    Directory.CreateDirectory(mailFolder);
    File.WriteAllText(Path.Combine(mailFolder, $"{DateTime.Now:yyyyMMddTHHmmssfff}-{Guid.NewGuid():N}.eml"),
        $"To: {to}\r\nSubject: {subject}\r\nX-Template: {template}\r\nContent-Type: text/html; charset=utf-8\r\n\r\n{body}\r\n");
}
ConcurrentDictionary<string, (string date, float size)> Files(string licence) => index.GetOrAdd(licence, _ => new ConcurrentDictionary<string, (string, float)>());
float SizeMB(JsonNode size) => float.TryParse(((string)size)?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float mb) ? mb : 0;

// Storage keys: the storage's sign-in, for a caller with a session; the quota and use of its licence.
app.MapPost("/AWS/CredentialsEndpoint", async (HttpRequest request) =>
{
    JsonNode body = await Body(request);
    string licence = SessionLicence((string)body["authorization"]);
    if (licence == null || licence != LicenceOfIdentity(body["identityID"]))
    {
        return Results.Json(new { error = "La sesión no es válida, es necesario iniciar sesión." });
    }
    return Results.Json(new
    {
        AccessKeyId = "ASIA" + RandomNumberGenerator.GetHexString(16),
        SecretAccessKey = RandomNumberGenerator.GetHexString(40, true),
        SessionToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(48)),
        bucketName = Bucket,
        licenseId = licence,
        storageLimit = StorageLimitMB.ToString(),
        storageUsed = reported.GetValueOrDefault(licence).ToString(CultureInfo.InvariantCulture),
        expirationDate = expirations.GetOrAdd(licence, _ => DateTime.Today.AddYears(1)).ToString("s")
    });
});

// The footer: what the user's licence holds in the cloud.
app.MapPost("/AWS/FooterMsgEndpoint", async (HttpRequest request) =>
{
    JsonNode body = await Body(request);
    string licence = SessionLicence((string)body["token"]);
    if (licence == null)
    {
        return Results.Json(new { error = "La sesión no es válida." });
    }
    List<S3Object> objects = await Objects(licence + "/");
    return Results.Json(new
    {
        message = string.Format(CultureInfo.InvariantCulture, "{0}: {1} archivos en la nube, {2:0.00} MB de {3} MB.",
            (string)body["email"], objects.Count, objects.Sum(o => o.Size) / 1048576.0, StorageLimitMB)
    });
});

// The size the core reports is the difference from the use last handed out with the keys.
app.MapPost("/AWS/ReportSizeEndpoint", async (HttpRequest request) =>
{
    JsonNode body = await Body(request);
    string licence = (string)body["LicenseCode"];
    if (!Owns((string)body["Token1"], licence))
    {
        return Text("{\"status\": \"403\"}");
    }
    reported.AddOrUpdate(licence, body["GbConsumed"].GetValue<float>(), (_, used) => used + body["GbConsumed"].GetValue<float>());
    return Text("{\"status\": \"200\"}");
});

// The index of the user's other files, as the uploads registered them ("data" and "count" under a path).
app.MapPost("/AWS/GetFilesList", async (HttpRequest request) =>
{
    JsonNode body = await Body(request);
    string licence = LicenceOfIdentity(body["identityId"]);
    if (!Owns((string)body["Authorization"], licence))
    {
        return Text("{\"status\": \"403\"}");
    }
    string path = (string)body["filePath"] ?? string.Empty;
    var items = Files(licence).Where(f => path == string.Empty || f.Key == path || f.Key.StartsWith(path + "/")).OrderBy(f => f.Key)
        .Select(f => new { filePath = f.Key, datefile = f.Value.date, size = f.Value.size }).ToList();
    var data = new { Count = items.Count, LastEvaluatedKey = (object)null, Items = (string)body["responseType"] == "count" ? items.Take(0) : items };
    return Text("{\"status\": \"200\", \"data\": " + JsonSerializer.Serialize(data) + "}");
});

app.MapPost("/AWS/InserOtherFile", async (HttpRequest request) =>
{
    JsonNode body = await Body(request);
    string licence = LicenceOfIdentity(body["IdentityID"]);
    if (!Owns((string)body["AuthorizationHeader"], licence))
    {
        return Text("{\"statusCode\": 403}");
    }
    Files(licence)[(string)body["FilePath"]] = ((string)body["date"], SizeMB(body["size"]));
    return Text("{\"statusCode\": 200}");
});

// records: a JSON text holding [{FilePath, Size}].
app.MapPost("/AWS/InserMultipleOtherFile", async (HttpRequest request) =>
{
    JsonNode body = await Body(request);
    string licence = LicenceOfIdentity(body["IdentityID"]);
    if (!Owns((string)body["AuthorizationHeader"], licence))
    {
        return Text("{\"statusCode\": 403}");
    }
    foreach (JsonNode record in JsonNode.Parse((string)body["records"]).AsArray())
    {
        Files(licence)[(string)record["FilePath"]] = ((string)body["date"], SizeMB(record["Size"]));
    }
    return Text("{\"statusCode\": 200}");
});

// An other file, or a folder with everything under it: from S3 and from the index.
app.MapPost("/AWS/DeleteMultipleObjectOtherFileEndpoint", async (HttpRequest request) =>
{
    JsonNode body = await Body(request);
    string licence = (string)body["identityId"], path = (string)body["filePath"];
    if (!Owns((string)body["Authorization"], licence) || string.IsNullOrEmpty(path))
    {
        return Text("{\"status\": \"403\"}");
    }
    foreach (S3Object item in (await Objects(licence + "/" + path)).Where(o => o.Key == licence + "/" + path || o.Key.StartsWith(licence + "/" + path + "/")))
    {
        await s3.DeleteObjectAsync(Bucket, item.Key);
    }
    foreach (string file in Files(licence).Keys.Where(f => f == path || f.StartsWith(path + "/")))
    {
        Files(licence).TryRemove(file, out _);
    }
    return Text("{\"status\": \"200\"}");
});

// A company backup (its file name under the licence).
app.MapPost("/AWS/DeleteObjectEndpoint", async (HttpRequest request) =>
{
    JsonNode body = await Body(request);
    string licence = (string)body["identityId"];
    if (!Owns((string)body["Authorization"], licence))
    {
        return Text("{\"status\": \"403\"}");
    }
    await s3.DeleteObjectAsync(Bucket, licence + "/" + (string)body["filePath"]);
    return Text("{\"status\": \"200\"}");
});

// The backup's password goes to the licence's owner by mail, as kept on the object (wrapped with
// the recovery certificate, whose key is not here).
app.MapPost("/AWS/RequestPWDEndpoint", async (HttpRequest request) =>
{
    JsonNode body = await Body(request);
    string licence = (string)body["licenseId"], file = (string)body["file"];
    GetObjectMetadataResponse metadata;
    try
    {
        metadata = await s3.GetObjectMetadataAsync(Bucket, licence + "/" + file);
    }
    catch (AmazonS3Exception)
    {
        return Text("{\"status\": \"404\"}");
    }
    Deliver(owners.GetValueOrDefault(licence, licence), "Contraseña del respaldo " + file, "MyTemplatePassword",
        "Contraseña cifrada (" + metadata.Metadata["x-amz-meta-padding"] + "): " + metadata.Metadata["x-amz-meta-pwd"]);
    return Text("{\"status\": \"200\"}");
});

app.MapPost("/AWS/SendMail", async (HttpRequest request) =>
{
    JsonNode body = await Body(request);
    if (!Owns((string)body["Token"], (string)body["IdLicencia"]))
    {
        return Text("{\"status\": \"403\"}");
    }
    Deliver((string)body["CorreoElectronico"], (string)body["Asunto"], (string)body["Template"], (string)body["Cuerpo"] + "\r\n<table>" + (string)body["Tabla"] + "</table>");
    return Text("{\"status\": \"200\"}");
});

// The compression to expect for a company's size: the stored backups carry no unpacked size to
// learn it from, so there is no estimate here and the core takes its own default.
app.MapPost("/AWS/GetCompressionPercentage", () => Results.NotFound());

// The licence the signed-in user owns; its app is expired, and the validator refuses it.
app.MapGet("/INUBE/UserLicensing", (HttpRequest request) =>
{
    string licence = SessionLicence(request.Headers.Authorization);
    if (licence == null)
    {
        return Results.Json(new { Message = "No autorizado", ErrorCode = 401 }, statusCode: 401);
    }
    return Results.Json(new[]
    {
        new
        {
            LicenseID = Guid.Parse(licence), Code = "LIC-" + licence.Substring(0, 8).ToUpperInvariant(), IsOwner = true,
            OwnerEmail = owners.GetValueOrDefault(licence), Apps = new[] { new { ServiceID = Guid.Empty, Features = new string[0], Status = 3 } }
        }
    });
});

app.MapGet("/INUBE/LicensingValidator/License/{licence}/Service/{service}/Validity", () => Text("false"));

// Sign-in: the page asks for the e-mail, then sends the browser back to redirect_uri with a code.
app.MapGet("/Login/AuthorizeEndpoint", (string response_type, string client_id, string redirect_uri, string scope, string email) =>
{
    if (string.IsNullOrEmpty(email))
    {
        return Results.Content("<html><body><form method=\"get\">" +
            string.Concat(new[] { ("response_type", response_type), ("client_id", client_id), ("redirect_uri", redirect_uri), ("scope", scope) }
                .Select(f => $"<input type=\"hidden\" name=\"{f.Item1}\" value=\"{System.Net.WebUtility.HtmlEncode(f.Item2)}\"/>")) +
            "Correo: <input name=\"email\"/> <button>Iniciar sesión</button></form></body></html>", "text/html");
    }
    if (response_type != "code")
    {
        return Results.Redirect(redirect_uri + "?error=unsupported_response_type");
    }
    string code = RandomNumberGenerator.GetHexString(32, true);
    codes[code] = email;
    return Results.Redirect(redirect_uri + "?code=" + code);
});

// Tokens for a code or a refresh token (each used once); the id_token is unsigned, its claims in
// the order the core reads them (the e-mail sixth).
app.MapPost("/Login/TokenEndpoint", async (HttpRequest request) =>
{
    IFormCollection form = await request.ReadFormAsync();
    string email = null;
    bool granted = form["grant_type"] == "authorization_code" ? codes.TryRemove(form["code"].ToString(), out email)
        : form["grant_type"] == "refresh_token" && refreshTokens.TryRemove(form["refresh_token"].ToString(), out email);
    if (!granted)
    {
        return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
    }
    long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    var claims = new JsonObject
    {
        ["iss"] = "http://127.0.0.1:5080/Login/", ["sub"] = IdOf("usuario:" + email).ToString(), ["aud"] = form["client_id"].ToString(),
        ["exp"] = now + 3600, ["name"] = email.Split('@')[0], ["emails"] = new JsonArray(email)
    };
    string refresh = RandomNumberGenerator.GetHexString(48, true);
    refreshTokens[refresh] = email;
    return Results.Json(new
    {
        id_token = "eyJhbGciOiJub25lIn0." + Convert.ToBase64String(Encoding.UTF8.GetBytes(claims.ToJsonString())).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".",
        token_type = "Bearer", not_before = now, id_token_expires_in = 3600, profile_info = "", scope = form["scope"].ToString(),
        refresh_token = refresh, refresh_token_expires_in = 14 * 86400
    });
});

// The version this build gives its programs, so the app finds no newer one.
app.MapGet("/Updater/Url", () => Results.Json(new
{
    NuevaVersion = Assembly.GetEntryAssembly().GetName().Version.ToString(),
    caracteristicas = new { UrlInstalador = "", Mandatoria = 0 },
    mensajes = new { Alerta = "" }
}));

app.Run();
