// Stand-in for the Sellaro cloud, which can't be had: a small ASP.NET Core server on this machine
// that serves what BoxOfficeApp and the tray program call, keeps everything it receives so that a
// run can be checked, and lets a person push hub messages, bar an app and publish an installer.
//
//   /                            SignalR hub; clients call "sendMessage" handlers with one string
//   POST /api/ping               GET /api/isappbarred     POST /api/logclientmessage     GET /health
//   POST /api/v2/{client}/register            registers with the token configured under Clients
//   POST /api/v2/{client}/{messageType}       any other message from a registered app
//   GET  /update/{client}                     the published installer, 404 while none is newer
//   admin: POST /admin/push/{client}[?gzip=true] (body: the message JSON), GET /admin/received[?kind=],
//          POST|DELETE /admin/bar/{appId}, POST /admin/installer?version=V (body: the installer)
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

var builder = WebApplication.CreateBuilder(args);
var certificates = builder.Configuration["Certificates"] ?? Path.Combine(builder.Environment.ContentRootPath, "certs");
builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureHttpsDefaults(https =>
    https.ServerCertificate = X509Certificate2.CreateFromPemFile(
        Path.Combine(certificates, "localhost.crt"), Path.Combine(certificates, "localhost.key"))));
builder.Services.AddSignalR();
builder.Services.AddSingleton<Cloud>();
var app = builder.Build();
var cloud = app.Services.GetRequiredService<Cloud>();
var tokens = builder.Configuration.GetSection("Clients").GetChildren().ToDictionary(c => c.Key, c => c.Value);

app.MapHub<AppHub>("");

app.MapPost("/api/ping", async (HttpRequest request) => { await cloud.Keep("ping", request); return Results.Ok(); });
app.MapPost("/api/logclientmessage", async (HttpRequest request) => { await cloud.Keep("log", request); return Results.Ok(); });
app.MapGet("/api/isappbarred", async (HttpRequest request) =>
{
    await cloud.Keep("isappbarred", request);
    return Results.Json(new { IsAppBarred = cloud.Barred.ContainsKey(request.Headers["appId"].ToString()) });
});
app.MapGet("/health", () => "Healthy");

app.MapPost("/api/v2/{client}/register", async (string client, HttpRequest request) =>
{
    var body = await cloud.Keep("register", request);
    if (!tokens.TryGetValue(client, out var token)) return Results.NotFound();
    if (request.Headers["registrationToken"] != token) return Results.Unauthorized();
    var id = cloud.Register(client, JsonNode.Parse(body)?["AuthSecret"]?.GetValue<string>());
    return Results.Text($"{client}:{id}");
});
app.MapPost("/api/v2/{client}/{messageType}", async (string client, string messageType, HttpRequest request) =>
{
    var message = JsonNode.Parse(await cloud.Keep(messageType, request));
    var known = cloud.Apps.TryGetValue(message?["AppBlobId"]?.GetValue<int>() ?? 0, out var registered)
                && registered.Client == client && registered.Secret == message?["AuthSecret"]?.GetValue<string>();
    return known ? Results.Text("OK") : Results.Unauthorized();
});

app.MapGet("/update/{client}", async (string client, HttpRequest request) =>
{
    await cloud.Keep("update", request);
    var installer = cloud.Installer;
    var running = Version.TryParse(request.Headers["version"], out var version) ? version : new Version(0, 0);
    return installer == null || installer.Value.Version <= running
        ? Results.NotFound()
        : Results.Bytes(installer.Value.Bytes, "application/octet-stream");
});

app.MapPost("/admin/push/{client}", async (string client, bool? gzip, HttpRequest request, IHubContext<AppHub> hub) =>
{
    var message = await new StreamReader(request.Body).ReadToEndAsync();
    if (gzip == true)
    {
        var zipped = new MemoryStream();
        using (var zip = new GZipStream(zipped, CompressionLevel.Optimal)) zip.Write(Encoding.UTF8.GetBytes(message));
        message = JsonSerializer.Serialize(zipped.ToArray());
    }
    await hub.Clients.Group(client).SendAsync("sendMessage", message);
    return Results.Ok();
});
app.MapGet("/admin/received", (string kind) => cloud.Received.Where(r => string.IsNullOrEmpty(kind) || r.Kind == kind));
app.MapPost("/admin/bar/{appId}", (string appId) => cloud.Barred[appId] = true);
app.MapDelete("/admin/bar/{appId}", (string appId) => cloud.Barred.TryRemove(appId, out _));
app.MapPost("/admin/installer", async (string version, HttpRequest request) =>
{
    var bytes = new MemoryStream();
    await request.Body.CopyToAsync(bytes);
    cloud.Installer = (Version.Parse(version), bytes.ToArray());
});

app.Run();

record Received(DateTime At, string Kind, Dictionary<string, string> Headers, string Body);

record RegisteredApp(string Client, string Secret);

class Cloud
{
    private int _lastAppId;

    public ConcurrentQueue<Received> Received { get; } = new();
    public ConcurrentDictionary<int, RegisteredApp> Apps { get; } = new();
    public ConcurrentDictionary<string, bool> Barred { get; } = new();
    public (Version Version, byte[] Bytes)? Installer { get; set; }

    public async Task<string> Keep(string kind, HttpRequest request)
    {
        var body = await new StreamReader(request.Body).ReadToEndAsync();
        Received.Enqueue(new Received(DateTime.UtcNow, kind, request.Headers.ToDictionary(h => h.Key, h => h.Value.ToString()), body));
        return body;
    }

    public int Register(string client, string secret)
    {
        var id = Interlocked.Increment(ref _lastAppId);
        Apps[id] = new RegisteredApp(client, secret);
        return id;
    }
}

/// <summary>
/// Takes only registered apps, each proving itself with its client name, app id and secret, and
/// groups their connections by client name.
/// </summary>
class AppHub : Hub
{
    private readonly Cloud _cloud;

    public AppHub(Cloud cloud)
    {
        _cloud = cloud;
    }

    public override async Task OnConnectedAsync()
    {
        var request = Context.GetHttpContext().Request;
        await _cloud.Keep("connect", request);
        var client = request.Headers["clientName"].ToString();
        if (!int.TryParse(request.Headers["appId"], out var appId) || !_cloud.Apps.TryGetValue(appId, out var app)
            || app.Client != client || app.Secret != request.Headers["secret"])
        {
            Context.Abort();
            return;
        }
        await Groups.AddToGroupAsync(Context.ConnectionId, client);
    }
}
