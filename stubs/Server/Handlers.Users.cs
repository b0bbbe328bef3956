// Stand-in for the app's backend server: handlers for login by phone and SMS code, the user's profile and flags,
// devices, app start-up lists (parameters, languages, labels, prefixes, resources), version check and logs.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Crowd.Alerting.Server;

public static partial class Handlers
{
    public static readonly JsonSerializerOptions WriteOptions = new()
    {
        PropertyNamingPolicy = null, IncludeFields = false, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    static Res Fail(string code = null, object data = null) => new(false, data, code);
    static Res NotLogged() => Fail("NOT_AUTHENTICATED");

    public static Dictionary<string, Handler> All()
    {
        var d = new Dictionary<string, Handler>(StringComparer.OrdinalIgnoreCase);
        Users(d); Alerts(d); Places(d); Safety(d); Content(d);
        return d;
    }

    static object Resources(UserRec u) => new
    {
        u.DownloadResources, u.DownloadParameters, u.DownloadTranslations, u.BackgroundGPS, u.AlertShowLimit,
        u.FlagPersonalDataProtection, u.FlagLicenseRestriction, u.FlagTermsOfUse, u.AlreadyRateApp
    };

    static object AppUser(UserRec u) => new
    {
        u.ID, u.Phone, u.UserName, u.Name, u.Surname, u.Email, u.Address, u.ShortName,
        Administrative_area_level_1 = u.AdminArea1, Administrative_area_level_2 = u.AdminArea2, Administrative_area_level_3 = u.AdminArea3,
        u.Locality, u.Neighborhood, u.Country, u.FlagNewsletter, u.NotificationByEmail, u.AdaptiveGPS, u.State, u.Lang,
        u.RegisterDate, u.Points, IsCertified = u.Certified != null
    };

    /// <summary>The user as seen by a caller that only gave the phone number (no valid token): never the token,
    /// and not logged in unless blocked.</summary>
    static UserRec PhoneView(UserRec u)
    {
        var j = JsonSerializer.Serialize(u, WriteOptions);
        var v = JsonSerializer.Deserialize<UserRec>(j, Store.ReadOptions)!;
        v.TokenLogin = null;
        if (v.State == "ACTIVE") v.State = "PENDING";
        v.PhoneCode = u.SmsCode != null ? "SENT" : "";
        return v;
    }

    /// <summary>The caller by token, or by the X-Phone header for the start-up calls made before login.</summary>
    static UserRec Caller(Call c, out bool byToken)
    {
        byToken = c.User != null;
        if (c.User != null) return c.User;
        var phone = c.Header("X-Phone");
        var list = string.IsNullOrEmpty(phone) ? new List<UserRec>() : c.S.UsersByPhone(phone);
        if (list.Count == 0 && !string.IsNullOrEmpty(phone))
            list = c.S.Users.Where(u => u.State == "DELETED" && Store.PhoneDigits(u.Phone) == Store.PhoneDigits(phone)).ToList();
        return list.Count == 1 ? list[0] : null;
    }

    static object Shown(UserRec u, bool byToken) => byToken ? u : PhoneView(u);

    static void Users(Dictionary<string, Handler> d)
    {
        d["RegisterUserByPhone"] = c =>
        {
            var phone = c.Str("phoneNumber") ?? c.Str("phone");
            var digits = Store.PhoneDigits(phone);
            if (digits.Length < 6) return Fail("PHONE_NOT_VALID");
            var norm = "+" + (phone.Trim().StartsWith("00") ? digits.Substring(2) : digits);
            var blocked = c.S.Users.FirstOrDefault(u => u.State == "DELETED" && Store.PhoneDigits(u.Phone) == Store.PhoneDigits(norm));
            var list = c.S.UsersByPhone(norm);
            if (list.Count == 0 && blocked != null) return PhoneView(blocked);
            var u = list.FirstOrDefault();
            if (u == null)
            {
                u = new UserRec { Phone = norm, Lang = c.Header("X-Lang") ?? "en-GB", DownloadResources = true, DownloadParameters = true, DownloadTranslations = true };
                c.S.Users.Add(u);
                c.S.AddCommunications(u);
            }
            u.SmsCode = c.S.NewSmsCode();
            u.SmsAttempts = 0;
            c.S.SendSms(norm, c.S.Label("SMS_VerificationCode", u.Lang).Replace("@@CODE@@", u.SmsCode));
            return PhoneView(u);
        };

        d["VerifyPhoneCode"] = c =>
        {
            var phone = c.Str("phoneNumber") ?? c.Str("phone");
            var code = (c.Str("code") ?? "").Trim();
            var u = c.S.UsersByPhone(phone).FirstOrDefault(x => x.SmsCode != null);
            if (u == null) return Fail("CODE_WRONG");
            if (code.Length != 5 || code != u.SmsCode)
            {
                // After five wrong tries the code is void: a new one must be asked for.
                if (++u.SmsAttempts >= 5) { u.SmsCode = null; u.SmsAttempts = 0; }
                return Fail("CODE_WRONG");
            }
            u.SmsCode = null;
            u.SmsAttempts = 0;
            u.State = "ACTIVE";
            u.PhoneCode = "";
            u.TokenLogin = c.S.NewToken();
            u.LastLoginDate = DateTime.Now;
            return u;
        };

        d["GetActiveUserByPhone"] = c => Caller(c, out var t) is { } u ? Shown(u, t) : Fail("USER_NOT_FOUND");

        d["GetUserInfoStratUp"] = c => Caller(c, out var t) is { } u
            ? new { UserResource = Resources(u), UserInfo = Shown(u, t) }
            : Fail("USER_NOT_FOUND");

        d["GetUserResourcesStatus"] = c =>
        {
            var u = c.User ?? c.S.UserById(c.Str("idUser"));
            if (u == null || (c.User == null && Caller(c, out _)?.ID != u.ID)) return NotLogged();
            return Resources(u);
        };

        Handler flag(Action<UserRec, Call> set) => c =>
        {
            if (c.User == null) return NotLogged();
            set(c.User, c);
            return true;
        };
        d["UpdateUserDownloadResources"] = flag((u, c) => u.DownloadResources = c.Bool("flag"));
        d["UpdateUserDownloadTranslations"] = flag((u, c) => u.DownloadTranslations = c.Bool("flag"));
        d["UpdateUserDownloadParameters"] = flag((u, c) => u.DownloadParameters = c.Bool("flag"));
        d["UpdateUserLanguage"] = flag((u, c) => u.Lang = c.Str("lang") ?? c.Str("language") ?? c.Header("X-Lang") ?? u.Lang);
        d["UpdateUserShowAlertLimit"] = flag((u, c) => u.AlertShowLimit = Math.Clamp(c.Int("alertLimit", u.AlertShowLimit), 0, 3));
        d["UpdateUserAdaptiveGPSSBackground"] = flag((u, c) => u.BackgroundGPS = c.Bool("backgroundGPS"));
        d["SetAlreadyRateApp"] = flag((u, c) => u.AlreadyRateApp = true);
        d["UpdateUserFlag"] = flag((u, c) =>
        {
            u.FlagPersonalDataProtection = c.Date("flagPersonalDataProtection") ?? u.FlagPersonalDataProtection;
            u.FlagTermsOfUse = c.Date("flagTermsOfUse") ?? u.FlagTermsOfUse;
            u.FlagLicenseRestriction = c.Date("flagLicenseRestriction") ?? u.FlagLicenseRestriction;
        });
        d["UpdateUserMailNotificationStatus"] = c =>
        {
            if (c.User == null) return NotLogged();
            c.User.NotificationByEmail = c.Bool("notificationByEmail");
            return c.User;
        };
        d["UpdateUserAdaptiveGPSStatus"] = c =>
        {
            if (c.User == null) return NotLogged();
            c.User.AdaptiveGPS = c.Bool("adaptiveGPS");
            return c.User;
        };
        d["UnsubscribeUserByPhoneOnAPP"] = c =>
        {
            if (c.User == null) return NotLogged();
            var u = c.User;
            u.State = "DELETED";
            u.TokenLogin = null;
            foreach (var dev in c.S.Devices.Where(x => x.IDUser == u.ID)) dev.IsDeleted = true;
            foreach (var l in c.S.Links.Where(l => l.UserIDHead?.ToString() == u.ID || l.UserIdFollowed?.ToString() == u.ID).ToList()) c.S.Links.Remove(l);
            c.S.Zones.RemoveAll(z => z.IDUser == u.ID);
            return "BYEBYE";
        };

        // ApiService user calls.
        d["GetInfoUser"] = c => c.User is { } u ? AppUser(u) : NotLogged();
        Handler setInfo(bool withNames) => c =>
        {
            if (c.User == null) return NotLogged();
            var u = c.User;
            var email = c.Str("Email");
            if (!string.IsNullOrEmpty(email) && !System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                return Fail("EMAIL_NOT_VALID");
            if (withNames)
            {
                var un = c.Str("Username") ?? c.Str("UserName");
                if (!string.IsNullOrEmpty(un) && c.S.Users.Any(x => x != u && x.State != "DELETED" && string.Equals(x.UserName, un, StringComparison.OrdinalIgnoreCase)))
                    return Fail("USERNAME_ALREADY_USED");
                u.UserName = un ?? u.UserName;
                u.Name = c.Str("Name") ?? u.Name;
                u.Surname = c.Str("Surname") ?? u.Surname;
            }
            u.Address = c.Str("Address") ?? u.Address;
            u.ShortName = c.Str("ShortName") ?? u.ShortName;
            u.AdminArea1 = c.Str("Administrative_area_level_1") ?? u.AdminArea1;
            u.AdminArea2 = c.Str("Administrative_area_level_2") ?? u.AdminArea2;
            u.AdminArea3 = c.Str("Administrative_area_level_3") ?? u.AdminArea3;
            u.Locality = c.Str("Locality") ?? u.Locality;
            u.Neighborhood = c.Str("Neighborhood") ?? u.Neighborhood;
            u.Country = c.Str("Country") ?? u.Country;
            u.Email = email ?? u.Email;
            if (c.El("FlagNewsletter") != null) u.FlagNewsletter = c.Date("FlagNewsletter"); // a null that is sent clears it
            return AppUser(u);
        };
        d["SetAddressEmailUser"] = setInfo(false);
        d["SetInfoUser"] = setInfo(true);
        d["CheckUserNameUnique"] = c =>
        {
            var un = c.Str("username") ?? c.Str("userName");
            if (string.IsNullOrWhiteSpace(un)) return Fail("USERNAME_EMPTY", false);
            return !c.S.Users.Any(x => x != c.User && x.State != "DELETED" && string.Equals(x.UserName, un, StringComparison.OrdinalIgnoreCase));
        };

        // Devices.
        d["RegisterDevice"] = c =>
        {
            var token = c.Str("pushToken");
            if (string.IsNullOrEmpty(token)) return Fail("TOKEN_EMPTY");
            var idUser = c.User?.ID ?? (string.IsNullOrEmpty(c.Str("idUser")) ? null : c.Str("idUser"));
            if (idUser != null && c.User == null) idUser = null; // only the logged-in caller may bind a device to itself
            var dev = c.S.Devices.FirstOrDefault(x => x.DeviceToken == token);
            if (dev == null) c.S.Devices.Add(dev = new DeviceRec { DeviceToken = token });
            dev.IDUser = idUser; // a device registered by nobody logged in gets no user's pushes
            dev.OperativeSystem = c.Header("X-OS") ?? "Android";
            dev.IsDeleted = false;
            dev.UpdateDate = DateTime.Now;
            return true;
        };
        d["UnregisterDevice"] = c =>
        {
            var token = c.Str("pushToken");
            var dev = c.S.Devices.FirstOrDefault(x => x.DeviceToken == token);
            if (dev == null) return Fail("DEVICE_NOT_FOUND", false);
            dev.IsDeleted = true;
            dev.UpdateDate = DateTime.Now;
            return true;
        };

        // Start-up lists.
        d["GetAPPParameters"] = c => c.S.Seed["Parameters"]!.DeepClone();
        d["GetAllLanguages"] = c => c.S.Seed["Languages"]!.DeepClone();
        d["GetAllPhonePrefix"] = c => c.S.Seed["PhonePrefixes"]!.DeepClone();
        d["GetAllResources"] = c => c.S.Seed["Resources"]!.DeepClone();
        d["GetAllLabelsByLanguageDescr"] = c =>
        {
            var lang = c.Str("lang") ?? c.Str("languageDescr") ?? c.Header("X-Lang") ?? c.User?.Lang ?? "en-GB";
            var labels = c.S.Seed["Labels"]!.AsObject();
            var lk = lang.Split('-')[0].ToLowerInvariant();
            var own = labels[lk] as JsonObject;
            var list = new JsonArray();
            int i = 0;
            foreach (var (key, value) in labels["en"]!.AsObject())
            {
                var v = own?[key] ?? value;
                list.Add(new JsonObject
                {
                    ["ID"] = (++i).ToString(), ["Language"] = own?[key] != null ? lk : "en", ["LanguageDescr"] = lang,
                    ["LabelKey"] = key, ["LabelValue"] = v!.DeepClone()
                });
            }
            return list;
        };
        d["CheckVersion"] = c =>
        {
            var os = c.Str("os") ?? "Android";
            var min = c.S.Param(os.Equals("iOS", StringComparison.OrdinalIgnoreCase) ? "MIN_VERSION_IOS" : "MIN_VERSION_ANDROID") ?? "0";
            var have = (c.Str("version") ?? "0").Split('(')[0]; // the app sends "name(code)", e.g. "1.0.0(10000)"
            return Version.TryParse(Pad(have), out var h) && Version.TryParse(Pad(min), out var m) && h < m ? min : "";
            static string Pad(string v) => v.Count(ch => ch == '.') == 0 ? v + ".0" : v;
        };
        d["GetNumberRegistered"] = c => c.S.Users.Count(u => u.State == "ACTIVE").ToString();
        d["InsertAPPLog"] = c =>
        {
            c.S.Logs.Add(new JsonObject
            {
                ["Date"] = DateTime.Now, ["IDUser"] = c.User?.ID, ["Phone"] = c.User?.Phone ?? c.Header("X-Phone"),
                ["Log"] = c.Str("log"), ["Area"] = c.Str("area"), ["Operation"] = c.Str("operation")
            });
            return true;
        };
    }
}
