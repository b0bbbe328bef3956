// Stand-in for the app's backend server: the in-memory store, seeded from seed.json (embedded), and the
// records it keeps (users, devices, alerts, zones, links, trips, notifications, pushes, SMS, logs).
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Crowd.Alerting.Server;

public sealed class UserRec
{
    // The members of the app's User model, sent as they are.
    public string ID { get; set; } = Guid.NewGuid().ToString();
    public string Phone { get; set; }
    public string PhoneCode { get; set; } = "";
    public string UserName { get; set; }
    public string Name { get; set; }
    public string Surname { get; set; }
    public string Email { get; set; }
    public string UserPhoto { get; set; }
    public DateTime? RegisterDate { get; set; } = DateTime.Now;
    public DateTime? LastLoginDate { get; set; }
    public DateTime? LastAlertDate { get; set; }
    public string State { get; set; } = "PENDING";
    public string LastAddress { get; set; }
    public bool IsContributor { get; set; }
    public int Reliability { get; set; } = 5;
    public bool IsAnonimous { get; set; }
    public int ReliabilityLevelFilter { get; set; }
    public int? ReliabilityLevelEmailFilter { get; set; }
    public bool NotificationByEmail { get; set; }
    public bool AdaptiveGPS { get; set; }
    public int CertificationFlag { get; set; }
    public bool DownloadResources { get; set; }
    public string TokenLogin { get; set; }
    public string Lang { get; set; } = "en-GB";
    public bool EnableLog { get; set; }

    // Kept by the server only.
    [JsonIgnore] public string SmsCode;
    [JsonIgnore] public int SmsAttempts;
    [JsonIgnore] public bool DownloadParameters, DownloadTranslations, BackgroundGPS = true;
    [JsonIgnore] public int AlertShowLimit = 2; // a level 0..3, see ALERT_SHOW_LIMITS
    [JsonIgnore] public DateTime? FlagPersonalDataProtection, FlagTermsOfUse, FlagLicenseRestriction, FlagNewsletter;
    [JsonIgnore] public bool? AlreadyRateApp;
    [JsonIgnore] public string Address, ShortName, AdminArea1, AdminArea2, AdminArea3, Locality, Neighborhood, Country;
    [JsonIgnore] public double? Latitude, Longitude;
    [JsonIgnore] public DateTime? LastPositionDate;
    [JsonIgnore] public JsonObject PositionAddress;
    [JsonIgnore] public int Points;
    [JsonIgnore] public CertifiedRec Certified;
    [JsonIgnore] public Guid? InvitationCode;
    [JsonIgnore] public bool InvitationUsed;
    [JsonIgnore] public HashSet<int> TrialsUsed = new();
    [JsonIgnore] public HashSet<int> WebinarsViewed = new();
    [JsonIgnore] public HashSet<int> AwardsCollected = new();
    [JsonIgnore] public Dictionary<int, Subscription> Subscriptions = new();
    [JsonIgnore] public bool ActivationRequested;

    [JsonIgnore] public string DisplayName => !string.IsNullOrEmpty(UserName) ? UserName
        : string.Join(" ", new[] { Name, Surname }.Where(x => !string.IsNullOrEmpty(x))) is { Length: > 0 } n ? n : Phone;
}

public sealed class CertifiedRec
{
    public Guid IDRole { get; set; } = Guid.NewGuid();
    public string Role { get; set; }
    public string RoleImage { get; set; }
    public Guid IDGroup { get; set; }
    public bool WithWorkShifts { get; set; }
    public bool IsWorking { get; set; }
}

public sealed class Subscription
{
    public int IdModule;
    public string How; // TRIAL_ZONE, STRIPE, GAMING
    public DateTime StartDate, EndDate;
    public bool Active = true;
}

public sealed class DeviceRec
{
    public string ID = Guid.NewGuid().ToString();
    public string DeviceToken, IDUser, OperativeSystem;
    public DateTime InsertDate = DateTime.Now, UpdateDate = DateTime.Now;
    public bool IsDeleted;
}

public sealed class CategorySeed
{
    public string ID { get; set; }
    public string Name { get; set; }
    public string Kind { get; set; } // SECURE, PERSONAL, TERRITORIAL, EVENT, MODULE
    public string Module { get; set; }
    public string LabelKey { get; set; }
    public Dictionary<string, string> Titles { get; set; } = new();
    public bool EnablePhoto { get; set; }
    public int RadiusKm { get; set; } = 5;
    public List<CategorySeed> SubCategories { get; set; } = new();
}

public sealed class PlaceSeed
{
    public string PlaceId { get; set; }
    public string Name { get; set; }
    public string Type { get; set; } // ROOFTOP (a street address or building) or APPROXIMATE (a town, an area)
    public string Thoroughfare { get; set; }
    public string SubThoroughfare { get; set; }
    public string PostalCode { get; set; }
    public string Locality { get; set; }
    public string SubAdminArea { get; set; }  // province code
    public string AdminArea { get; set; }     // region
    public string CountryName { get; set; }
    public string CountryCode { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string FormattedAddress => string.Join(", ", new[] {
        string.Join(" ", new[] { Thoroughfare, SubThoroughfare }.Where(x => !string.IsNullOrEmpty(x))),
        string.Join(" ", new[] { PostalCode, Locality, SubAdminArea }.Where(x => !string.IsNullOrEmpty(x))),
        CountryName }.Where(x => !string.IsNullOrEmpty(x)));
    public string Label => string.IsNullOrEmpty(Name) || FormattedAddress.StartsWith(Name) || Name == Locality ? FormattedAddress : Name + ", " + FormattedAddress;
}

public sealed class GroupServiceSeed
{
    public int ID { get; set; }
    public string Typology { get; set; }
    public string Name { get; set; }
    public string TitleKey { get; set; }
    public string DescriptionKey { get; set; }
    public List<string> Operators { get; set; } = new(); // phones of the operators who receive the requests
}

public sealed class GroupSeed
{
    public Guid ID { get; set; }
    public string Name { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double RadiusKm { get; set; }
    public string MonitoredInfo { get; set; }
    public string MonitoredAdditionalText { get; set; }
    public string MonitoredLink { get; set; }
    public List<GroupServiceSeed> Services { get; set; } = new();
    public List<string> Modules { get; set; } = new();
    public List<int> MonitoringConfigs { get; set; } = new();
}

public sealed class ModuleSeed
{
    public int ID { get; set; }
    public string Name { get; set; }
    public string Title { get; set; }
    public string ModuleDescription { get; set; }
    public string PriceDescription { get; set; }
    public string ModuleVoucherPoweredBy { get; set; }
    public string Currency { get; set; }
    public decimal? UnitAmountDecimal { get; set; }
    public bool TrialEnabled { get; set; }
    public int TrialDays { get; set; } = 30;
    public List<Guid?> IdsGroupEnableTrialForUserInZone { get; set; } = new();
}

public sealed class AlertRec
{
    public string ID = Guid.NewGuid().ToString();
    public string IDUser, IDAlertCategory, IDAlertSubCategory, Description, Address, State = "working", IDRelatedVehicle, AlertPhoto, Locality;
    public double Latitude, Longitude;
    public DateTime InsertDate = DateTime.Now;
    public DateTime? EndDate;
    public int Reliability = 5;
    public bool FromPhoneWithDev;
    public JsonObject AddressGeo;
    public JsonNode AdditionalInfo;
    public List<(string IDUser, bool Confirm, DateTime Date, string Address)> Checks = new();
    public List<(string IDUser, string Message, DateTime Date)> Comments = new();
    public HashSet<string> Forwards = new();
    public HashSet<string> Rejects = new();
}

public sealed class ZoneRec
{
    public string ID { get; set; } = Guid.NewGuid().ToString();
    [JsonIgnore] public string IDUser;
    public string Area { get; set; }
    public string Address { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}

public sealed class LinkRec
{
    public Guid ID { get; set; } = Guid.NewGuid();
    public Guid? UserIDHead { get; set; }      // the follower
    public Guid? UserIdFollowed { get; set; }  // the one who asked to be followed on trips
    public DateTime? Timestamp { get; set; } = DateTime.Now;
    public string UserHeadUsername { get; set; }
    public string UserHeadPhone { get; set; }
    public string UserFollowedUsername { get; set; }
    public string UserFollowedPhone { get; set; }
    public string Status { get; set; } = "WAITING_APPROVAL";
}

public sealed class TypologyRec
{
    public int ID { get; set; }
    public string Name { get; set; }
    public int RequestTime { get; set; }
    [JsonIgnore] public int IdConfig;
    [JsonIgnore] public string IdUser;
}

public sealed class TripRec
{
    public int ID;
    public string IDUser, Code, Status = "START";
    public DateTime Start = DateTime.Now, LastUpdate = DateTime.Now;
    public DateTime? Complete, DateNextConfirmation, DateLastAnswer;
    public int RequestTime;
    public JsonObject Config;
    public Dictionary<string, string> Followers = new(); // user id -> WARNED / ACTIVE / REFUSED / CLOSED
    public List<(double Lat, double Lon, DateTime Date, JsonObject Address, string Info)> Positions = new();
}

public sealed class NotificationRec
{
    public Guid ID = Guid.NewGuid();
    public string IDUser, Typology, Title, Description, CommunicationTypology, CommunicationTypologyIcon, CommunicationAttachment;
    public Guid IdObject;
    public DateTime Date = DateTime.Now;
    public bool IsView;
}

public sealed class RequestServiceRec
{
    public int ID;
    public Guid UID = Guid.NewGuid();
    public string IDUser, Note, StatusKey = "RS_STATUS_SENT", Address;
    public GroupServiceSeed Service;
    public GroupSeed Group;
    public double Latitude, Longitude;
    public DateTime InsertDate = DateTime.Now;
    public List<(string Name, DateTime Date, string Note)> Comments = new();
}

public sealed class EventRec
{
    public int ID { get; set; }
    public Guid GroupID { get; set; }
    public string Name { get; set; }
    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }
    public TimeSpan TimeFrom { get; set; }
    public TimeSpan TimeTo { get; set; }
    public string Logo { get; set; }
    public string PolygonStr { get; set; }
    public double Limit1 { get; set; }
    public double Limit2 { get; set; }
    public double Area { get; set; }
    public bool Enable { get; set; }
    public int CurrentCount { get; set; }
    public DateTime? LastUpdateCount { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string Url { get; set; }
}

public sealed class Store
{
    public readonly object Sync = new();
    /// <summary>The language of the call being answered (set under Sync): titles missing in it fall back to English.</summary>
    public string CallerLang;
    public readonly JsonObject Seed;
    public readonly List<UserRec> Users = new();
    public readonly List<DeviceRec> Devices = new();
    public readonly List<CategorySeed> Categories;
    public readonly List<PlaceSeed> Places;
    public readonly List<GroupSeed> Groups;
    public readonly List<ModuleSeed> Modules;
    public readonly List<EventRec> Events;
    public readonly List<AlertRec> Alerts = new();
    public readonly List<ZoneRec> Zones = new();
    public readonly List<LinkRec> Links = new();
    public readonly List<TypologyRec> Typologies = new();
    public readonly List<TripRec> Trips = new();
    public readonly List<NotificationRec> Notifications = new();
    public readonly List<RequestServiceRec> RequestServices = new();
    public readonly List<JsonObject> Logs = new();
    public readonly List<JsonObject> Mails = new();
    public readonly Dictionary<string, List<Dictionary<string, string>>> PushQueue = new();
    public readonly Dictionary<string, List<JsonObject>> SmsOutbox = new();
    public readonly Dictionary<string, (string IdUser, int IdModule, bool Trial, DateTime Created)> StripeSessions = new();
    public int NextTripId = 1, NextTypologyId = 1, NextRequestId = 1;
    readonly Random rnd = new();

    public static readonly JsonSerializerOptions ReadOptions = new() { PropertyNameCaseInsensitive = true, IncludeFields = true };

    public Store()
    {
        using var s = typeof(Store).Assembly.GetManifestResourceStream("seed.json")!;
        Seed = JsonNode.Parse(s)!.AsObject();
        T Part<T>(string name) where T : new() => Seed[name] is JsonNode n ? n.Deserialize<T>(ReadOptions)! : new T();
        Categories = Part<List<CategorySeed>>("Categories");
        Places = Part<List<PlaceSeed>>("Places");
        Groups = Part<List<GroupSeed>>("Groups");
        Modules = Part<List<ModuleSeed>>("Modules");
        Events = Part<List<EventRec>>("Events");
        foreach (var e in Events)
        {
            // Event dates in the seed are offsets in days from today, so the seeded events are current.
            e.DateFrom = DateTime.Today.AddDays(e.DateFrom.Year - 2000);
            e.DateTo = DateTime.Today.AddDays(e.DateTo.Year - 2000);
        }
        // So are the bounds of the Safer Internet Day promotion ("dd/MM/yyyy-dd/MM/yyyy"), so the promotion is on now.
        if ((Seed["Parameters"] as JsonArray)?.FirstOrDefault(p => (string)p!["ParameterKey"] == "SAFE_INTERNET_DAY__RANGE_DATE") is JsonObject range)
            range["ParameterValue"] = string.Join("-", ((string)range["ParameterValue"])!.Split('-').Select(d => DateTime.Today
                .AddDays(DateTime.ParseExact(d, "dd/MM/yyyy", CultureInfo.InvariantCulture).Year - 2000).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)));
        foreach (var u in (Seed["Users"] as JsonArray) ?? new JsonArray())
        {
            var o = u!.AsObject();
            var rec = o.Deserialize<UserRec>(ReadOptions)!;
            rec.Address = (string)o["Address"];
            rec.Locality = (string)o["Locality"];
            rec.Country = (string)o["Country"];
            rec.Latitude = (double?)o["Latitude"];
            rec.Longitude = (double?)o["Longitude"];
            if (rec.Latitude != null) rec.LastPositionDate = DateTime.Now.AddMinutes(-10);
            rec.Points = (int?)o["Points"] ?? 0;
            rec.FlagPersonalDataProtection = rec.FlagTermsOfUse = rec.FlagLicenseRestriction =
                (bool?)o["ConsentsGiven"] == true ? DateTime.Now.AddDays(-30) : null;
            if (o["Certified"] is JsonObject c) rec.Certified = c.Deserialize<CertifiedRec>(ReadOptions);
            rec.CertificationFlag = rec.Certified != null ? 1 : 0;
            Users.Add(rec);
            AddCommunications(rec);
        }
        foreach (var a in (Seed["Alerts"] as JsonArray) ?? new JsonArray())
        {
            var o = a!.AsObject();
            Alerts.Add(new AlertRec
            {
                ID = (string)o["ID"], IDUser = (string)o["IDUser"], IDAlertCategory = (string)o["IDAlertCategory"],
                IDAlertSubCategory = (string)o["IDAlertSubCategory"], Description = (string)o["Description"],
                Address = (string)o["Address"], Latitude = (double)o["Latitude"]!, Longitude = (double)o["Longitude"]!,
                InsertDate = DateTime.Now.AddMinutes(-((int?)o["MinutesAgo"] ?? 60)), Reliability = (int?)o["Reliability"] ?? 5,
                State = (string)o["State"] ?? "working"
            });
        }
        foreach (var z in (Seed["Zones"] as JsonArray) ?? new JsonArray())
        {
            var rec = z!.Deserialize<ZoneRec>(ReadOptions)!;
            rec.IDUser = (string)z["IDUser"];
            Zones.Add(rec);
        }
    }

    // ---- helpers shared by the handlers ----

    public static double DistanceKm(double lat1, double lon1, double lat2, double lon2)
    {
        const double R = 6371.0;
        double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                   Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return 2 * R * Math.Asin(Math.Min(1, Math.Sqrt(a)));
    }

    public UserRec UserById(string id) => id == null ? null : Users.FirstOrDefault(u => string.Equals(u.ID, id, StringComparison.OrdinalIgnoreCase));
    public UserRec UserByToken(string token) => string.IsNullOrEmpty(token) ? null : Users.FirstOrDefault(u => u.TokenLogin == token && u.State == "ACTIVE");

    public static string PhoneDigits(string phone) => new string((phone ?? "").Where(char.IsDigit).ToArray());

    /// <summary>Users (not deleted) whose phone is this one: the same international number, or, for a number given
    /// without "+", one ending with it.</summary>
    public List<UserRec> UsersByPhone(string phone)
    {
        var d = PhoneDigits(phone);
        if (d.Length == 0) return new();
        bool intl = (phone ?? "").Trim().StartsWith("+") || (phone ?? "").Trim().StartsWith("00");
        if ((phone ?? "").Trim().StartsWith("00")) d = d.Substring(2);
        return Users.Where(u => u.State != "DELETED" && (PhoneDigits(u.Phone) == d || (!intl && d.Length >= 6 && PhoneDigits(u.Phone).EndsWith(d)))).ToList();
    }

    public string NewSmsCode() => rnd.Next(0, 100000).ToString("00000");
    public string NewToken() => Convert.ToHexString(Guid.NewGuid().ToByteArray()) + Convert.ToHexString(Guid.NewGuid().ToByteArray());

    public void SendSms(string phone, string body)
    {
        var key = "+" + PhoneDigits(phone);
        if (!SmsOutbox.TryGetValue(key, out var l)) SmsOutbox[key] = l = new();
        l.Add(new JsonObject { ["From"] = Param("SMS_SENDER") ?? "CrowdAlert", ["Body"] = body });
    }

    /// <summary>FCM stand-in: queues one data message for every live device token of the user.</summary>
    public int Push(UserRec to, string alertType, string title, string body, string idObject, string idUser = null)
    {
        if (to == null) return 0;
        int n = 0;
        foreach (var d in Devices.Where(d => !d.IsDeleted && d.IDUser == to.ID))
        {
            if (!PushQueue.TryGetValue(d.DeviceToken, out var q)) PushQueue[d.DeviceToken] = q = new();
            q.Add(new Dictionary<string, string>
            {
                ["body"] = body ?? "", ["title"] = title ?? "", ["alerttype"] = alertType,
                ["idobject"] = idObject ?? "", ["iduser"] = idUser ?? to.ID
            });
            n++;
        }
        return n;
    }

    public NotificationRec Notify(UserRec to, string typology, string title, string description, Guid idObject,
        string communicationTypology = null, string icon = null, string attachment = null)
    {
        var n = new NotificationRec
        {
            IDUser = to.ID, Typology = typology, Title = title, Description = description, IdObject = idObject,
            CommunicationTypology = communicationTypology, CommunicationTypologyIcon = icon, CommunicationAttachment = attachment
        };
        Notifications.Add(n);
        return n;
    }

    /// <summary>Every user gets the seeded communications as notifications.</summary>
    public void AddCommunications(UserRec u)
    {
        foreach (var c in (Seed["Communications"] as JsonArray) ?? new JsonArray())
        {
            var n = Notify(u, (string)c!["Typology"] ?? "COMMUNICATION", (string)c["Title"], (string)c["Description"],
                Guid.Parse((string)c["ID"]!), (string)c["CommunicationTypology"], (string)c["CommunicationTypologyIcon"],
                (string)c["CommunicationAttachment"]);
            n.Date = DateTime.Now.AddDays(-((int?)c["DaysAgo"] ?? 1));
        }
    }

    public string Param(string key) => (Seed["Parameters"] as JsonArray)?.FirstOrDefault(p => (string)p!["ParameterKey"] == key)?["ParameterValue"]?.GetValue<string>();

    /// <summary>How many alerts the map shows for the user's level (UserResourcers.AlertShowLimit, 0..3).</summary>
    public int AlertsShown(UserRec u)
    {
        var levels = (Param("ALERT_SHOW_LIMITS") ?? "10|25|50|100").Split('|').Select(x => int.TryParse(x, out var n) ? n : 50).ToArray();
        return levels[Math.Clamp(u?.AlertShowLimit ?? 2, 0, levels.Length - 1)];
    }

    public string Label(string key, string lang)
    {
        var labels = Seed["Labels"]!.AsObject();
        var lk = (lang ?? "").Split('-')[0].ToLowerInvariant();
        if (labels[lk] is JsonObject l && l[key] != null) return (string)l[key];
        return (string)labels["en"]![key] ?? key;
    }

    public string CategoryTitle(string id, string lang)
    {
        var c = Categories.FirstOrDefault(x => x.ID == id) ?? Categories.SelectMany(x => x.SubCategories).FirstOrDefault(x => x.ID == id);
        if (c == null) return "";
        var lk = (lang ?? "en").Split('-')[0].ToLowerInvariant();
        return c.Titles.TryGetValue(lk, out var t) ? t : c.Titles.GetValueOrDefault("en", c.Name);
    }

    /// <summary>The monitored group zones that contain the point, nearest centre first.</summary>
    public List<GroupSeed> GroupsAt(double lat, double lon) =>
        Groups.Where(g => DistanceKm(lat, lon, g.Latitude, g.Longitude) <= g.RadiusKm)
              .OrderBy(g => DistanceKm(lat, lon, g.Latitude, g.Longitude)).ToList();

    public PlaceSeed NearestPlace(double lat, double lon) =>
        Places.OrderBy(p => DistanceKm(lat, lon, p.Latitude, p.Longitude)).FirstOrDefault();

    /// <summary>Places matching every word of the query (a word matches the start of a word of the place). A query naming
    /// a street or a place finds those (street addresses first); a query naming only a town finds the town itself.</summary>
    public List<PlaceSeed> SearchPlaces(string query)
    {
        static string[] Words(params string[] s) => string.Join(" ", s.Where(x => x != null)).ToLowerInvariant()
            .Split(new[] { ' ', ',', '.', ';', '-', '/', '\'' }, StringSplitOptions.RemoveEmptyEntries);
        var q = Words(query);
        if (q.Length == 0) return new();
        bool Hit(string w, string[] text) => text.Any(t => t.StartsWith(w));
        var found = Places.Where(p => q.All(w => Hit(w, Words(p.Name, p.Thoroughfare, p.SubThoroughfare, p.PostalCode, p.Locality, p.SubAdminArea, p.AdminArea, p.CountryName)))).ToList();
        var streets = found.Where(p =>
        {
            var area = Words(p.Locality, p.SubAdminArea, p.AdminArea, p.CountryName);
            var own = Words(p.Name, p.Thoroughfare, p.SubThoroughfare).Where(w => !area.Contains(w)).ToArray();
            return p.Type == "ROOFTOP" && q.Any(w => Hit(w, own));
        }).ToList();
        var towns = found.Where(p => p.Type != "ROOFTOP").ToList();
        var list = streets.Count > 0 ? streets : towns.Count > 0 ? towns : found;
        return list.OrderBy(p => p.Type == "ROOFTOP" ? 0 : 1).ThenBy(p => p.Label.Length).ToList();
    }
}
