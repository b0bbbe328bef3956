// Stand-in for the app's backend server: an ASP.NET Core minimal API that answers every RestService call
// (POST /rest/{Method}, wrapped as {Error, DataObject}) and every ApiService call (POST /api/{Method}, wrapped as
// {IsValid, Data, ErrorCode}) from an in-memory store seeded from seed.json. It also stands in for the SMS gateway
// (GET /_device/sms) and for FCM (GET /_device/push), and serves the Stripe checkout page.
using System.Globalization;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Crowd.Alerting.Server;

public static class ServerHost
{
    public const string DefaultUrl = "http://127.0.0.1:5080";
    const string RolePicture = "/images/role.png"; // the certified roles' badge, served here; the seed names it by this path

    public static async Task Main(string[] args)
    {
        var app = Build(args, null);
        await app.StartAsync();
        Console.WriteLine("Crowd Alerting stub server listening on " + string.Join(", ", app.Urls));
        await app.WaitForShutdownAsync();
    }

    /// <summary>Starts the server in-process on the given address (e.g. "http://127.0.0.1:5123").
    /// Stop it with <c>await app.StopAsync()</c> / <c>DisposeAsync()</c>; the store lives with the app.</summary>
    public static async Task<WebApplication> StartAsync(string url)
    {
        var app = Build(Array.Empty<string>(), url);
        await app.StartAsync();
        return app;
    }

    /// <summary>The store of a running app (for in-process tests and the phone host).</summary>
    public static Store StoreOf(WebApplication app) => (Store)app.Services.GetService(typeof(Store))!;

    public static WebApplication Build(string[] args, string url)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        var urls = url ?? builder.Configuration["urls"] ?? Environment.GetEnvironmentVariable("ASPNETCORE_URLS");
        if (string.IsNullOrEmpty(urls)) urls = DefaultUrl;
        builder.WebHost.UseUrls(urls);
        var store = new Store();
        var roleImage = urls.Split(';')[0].TrimEnd('/') + RolePicture;
        foreach (var k in store.Users.Select(u => u.Certified).Where(k => k?.RoleImage == RolePicture)) k.RoleImage = roleImage;
        builder.Services.AddSingleton(store);
        var app = builder.Build();
        var handlers = Handlers.All();

        app.MapPost("/rest/{method}", (string method, HttpContext http) => Dispatch(store, handlers, method, http, rest: true));
        app.MapPost("/api/{method}", (string method, HttpContext http) => Dispatch(store, handlers, method, http, rest: false));

        // Stripe checkout stand-in: a page that waits for a payment nobody can make here; it never completes by itself.
        app.MapGet("/api/stripe/subscription/{id}", (string id) =>
        {
            lock (store.Sync)
            {
                if (!store.StripeSessions.TryGetValue(id, out var s)) return Results.NotFound();
                var m = store.Modules.FirstOrDefault(x => x.ID == s.IdModule);
                var html = $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Checkout</title></head><body>" +
                           $"<h1>{WebUtility.HtmlEncode(m?.Title ?? "")}</h1><p>{WebUtility.HtmlEncode(m?.PriceDescription ?? "")}</p>" +
                           (s.Trial ? $"<p>Free trial: {m?.TrialDays} days, then {m?.UnitAmountDecimal?.ToString(CultureInfo.InvariantCulture)} {m?.Currency}</p>" : "") +
                           "<form><label>Card number <input name=\"card\" autocomplete=\"cc-number\"></label>" +
                           "<button type=\"button\" disabled>Pay</button></form>" +
                           "<p>Waiting for the payment to be confirmed by the card issuer.</p></body></html>";
                return Results.Content(html, "text/html");
            }
        });

        // A blank placeholder picture for the roles' badges.
        app.MapGet(RolePicture, () => Results.File(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII="), "image/png"));

        // Device side channels (the phone host polls them).
        app.MapGet("/_device/sms", (string phone) =>
        {
            lock (store.Sync)
            {
                var key = "+" + Store.PhoneDigits(phone);
                var list = store.SmsOutbox.Remove(key, out var l) ? l : new List<JsonObject>();
                return Json(new JsonArray(list.Select(x => (JsonNode)x).ToArray()));
            }
        });
        app.MapGet("/_device/push", (string token) =>
        {
            lock (store.Sync)
            {
                var list = store.PushQueue.Remove(token ?? "", out var l) ? l : new();
                return Json(list);
            }
        });
        // The phone's platform geocoder: the gazetteer places nearest to the point (within 30 km), nearest first.
        app.MapGet("/_device/geocode", (double lat, double lon) =>
        {
            lock (store.Sync)
                return Json(store.Places.Select(p => (p, d: Store.DistanceKm(lat, lon, p.Latitude, p.Longitude))).Where(x => x.d <= 30)
                    .OrderBy(x => x.d).Take(3).Select(x => new
                    {
                        x.p.Thoroughfare, x.p.SubThoroughfare, x.p.PostalCode, x.p.Locality, x.p.CountryName, x.p.AdminArea, x.p.CountryCode,
                        FeatureName = x.p.Name ?? x.p.Thoroughfare ?? x.p.Locality, SubLocality = (string)null, x.p.SubAdminArea
                    }).ToList());
        });
        app.MapGet("/_device/log", () => { lock (store.Sync) return Json(store.Logs); });
        app.MapGet("/_device/mail", () => { lock (store.Sync) return Json(store.Mails); });

        // Test hooks: only what no app call can set.
        app.MapPost("/_test/certify", (string phone, string role, bool? shifts) =>
        {
            lock (store.Sync)
            {
                var u = store.UsersByPhone(phone).FirstOrDefault();
                if (u == null) return Results.NotFound();
                u.Certified ??= new CertifiedRec { Role = role ?? "CERT_ROLE_VOLUNTEER", RoleImage = roleImage, IDGroup = store.Groups.First().ID, WithWorkShifts = shifts ?? true };
                u.CertificationFlag = 1;
                return Results.Ok(u.ID);
            }
        });
        app.MapPost("/_test/delete", (string phone) =>
        {
            lock (store.Sync)
            {
                var u = store.UsersByPhone(phone).FirstOrDefault();
                if (u == null) return Results.NotFound();
                u.State = "DELETED";
                u.TokenLogin = null;
                return Results.Ok(u.ID);
            }
        });
        app.MapPost("/_test/points", (string phone, int points) =>
        {
            lock (store.Sync)
            {
                var u = store.UsersByPhone(phone).FirstOrDefault();
                if (u == null) return Results.NotFound();
                u.Points += points;
                return Results.Ok(u.Points);
            }
        });
        return app;
    }

    static IResult Json(object o) => Results.Text(JsonSerializer.Serialize(o, Handlers.WriteOptions), "application/json");

    static async Task<IResult> Dispatch(Store store, Dictionary<string, Handler> handlers, string method, HttpContext http, bool rest)
    {
        if (!handlers.TryGetValue(method, out var h)) return Results.NotFound();
        JsonElement body;
        try
        {
            using var doc = await JsonDocument.ParseAsync(http.Request.Body);
            body = doc.RootElement.Clone();
        }
        catch (JsonException) { body = default; }
        Res res;
        lock (store.Sync)
        {
            var call = new Call(store, http, body);
            store.CallerLang = call.Header("X-Lang") ?? call.Lang;
            try
            {
                var r = h(call);
                res = r as Res ?? new Res(true, r, null);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"[server] {method}: {e}");
                res = new Res(false, null, "EXCEPTION_ERROR");
            }
        }
        object wrapped = rest
            ? new { Error = !res.Ok, DataObject = res.Data }
            : new { IsValid = res.Ok, Data = res.Data, ErrorCode = res.Code };
        return Json(wrapped);
    }
}

public delegate object Handler(Call c);

/// <summary>A failed (or explicitly shaped) answer; any other value a handler returns is a success.</summary>
public sealed record Res(bool Ok, object Data, string Code);

/// <summary>One call: its body, read case-insensitively, its caller and its implicit inputs (headers).</summary>
public sealed class Call
{
    public readonly Store S;
    public readonly HttpContext Http;
    public readonly JsonElement Body;
    public readonly UserRec User;

    public Call(Store s, HttpContext http, JsonElement body)
    {
        S = s; Http = http; Body = body;
        User = s.UserByToken(Header("X-Token"));
    }

    public string Header(string name) => Http.Request.Headers.TryGetValue(name, out var v) ? v.ToString() : null;
    public string Lang => User?.Lang ?? Header("X-Lang") ?? "en-GB";

    public JsonElement? El(string key)
    {
        if (Body.ValueKind != JsonValueKind.Object) return null;
        foreach (var p in Body.EnumerateObject())
            if (string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase)) return p.Value;
        return null;
    }

    public string Str(string key) => El(key) is { } e ? e.ValueKind switch
    {
        JsonValueKind.String => e.GetString(),
        JsonValueKind.Null or JsonValueKind.Undefined => null,
        _ => e.GetRawText()
    } : null;

    public int Int(string key, int def = 0) => El(key) is { } e && e.ValueKind == JsonValueKind.Number ? e.GetInt32()
        : int.TryParse(Str(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : def;

    public bool Bool(string key) => El(key) is { } e && (e.ValueKind == JsonValueKind.True ||
        (e.ValueKind == JsonValueKind.String && bool.TryParse(e.GetString(), out var b) && b));

    public double? Dbl(string key) => El(key) is { } e && e.ValueKind == JsonValueKind.Number ? e.GetDouble() : ParseDouble(Str(key));

    public DateTime? Date(string key) => El(key) is { } e && e.ValueKind == JsonValueKind.String && e.TryGetDateTime(out var d) ? d : null;

    public Guid? Guid(string key) => System.Guid.TryParse(Str(key), out var g) ? g : null;

    public JsonObject Obj(string key) => El(key) is { ValueKind: JsonValueKind.Object } e ? JsonNode.Parse(e.GetRawText())!.AsObject() : null;
    public JsonNode Node(string key) => El(key) is { } e && e.ValueKind != JsonValueKind.Null ? JsonNode.Parse(e.GetRawText()) : null;

    /// <summary>Coordinates arrive as culture strings ("45,71" or "45.71") or as numbers.</summary>
    public static double? ParseDouble(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        s = s.Trim().Trim('"');
        if (s.Contains(',') && !s.Contains('.')) s = s.Replace(',', '.');
        else if (s.Contains(',') && s.Contains('.')) s = s.IndexOf(',') > s.IndexOf('.') ? s.Replace(".", "").Replace(',', '.') : s.Replace(",", "");
        return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;
    }

    /// <summary>The caller's position: the body's value when given, else the X-Lat/X-Lon headers, else the last stored one.</summary>
    public (double Lat, double Lon)? Position(string latKey = "lat", string lonKey = "lon")
    {
        var lat = Dbl(latKey) ?? Dbl("latitude") ?? ParseDouble(Header("X-Lat"));
        var lon = Dbl(lonKey) ?? Dbl("longitude") ?? ParseDouble(Header("X-Lon"));
        if (lat is double a && lon is double b && !(a == 0 && b == 0)) return (a, b);
        if (User?.Latitude is double ua && User.Longitude is double ub) return (ua, ub);
        return null;
    }
}
