// Stand-in for the app's backend server: handlers for alerts (nearby, detail, create, confirm/reject/comment/forward,
// my alerts), categories, certified users, positions, POIs and vehicles.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Crowd.Alerting.Server;

public static partial class Handlers
{
    static readonly string[] ClosedStates = { "managed", "rejected", "closed" };
    static bool IsActive(AlertRec a) => !ClosedStates.Contains(a.State);
    static string Inv(double d) => d.ToString(CultureInfo.InvariantCulture);
    /// <summary>Time since the date as a TimeSpan text ("[d.]hh:mm:ss"), the form Utility.TimeToOpenTextSmall reads.</summary>
    static string Elapsed(DateTime from) => TimeSpan.FromSeconds(Math.Max(0, (int)(DateTime.Now - from).TotalSeconds)).ToString("c", CultureInfo.InvariantCulture);

    static List<object> Descriptions(Store s, string id, bool sub)
    {
        var c = s.Categories.FirstOrDefault(x => x.ID == id) ?? s.Categories.SelectMany(x => x.SubCategories).FirstOrDefault(x => x.ID == id);
        if (c == null) return new();
        var titles = c.Titles.ToList();
        if (s.CallerLang != null && !titles.Any(t => LangDesc(t.Key) == s.CallerLang))
            titles.Add(new(s.CallerLang, c.Titles.GetValueOrDefault("en", c.Name)));
        return titles.Select(t => (object)(sub
            ? new { ID = c.ID + "-" + t.Key, IDAlertSubCategory = c.ID, IDLanguage = t.Key, Title = t.Value, Description = t.Value, LanguageDescription = LangDesc(t.Key) }
            : new { ID = c.ID + "-" + t.Key, IDAlertCategory = c.ID, IDLanguage = t.Key, Title = t.Value, Description = t.Value, LanguageDescription = LangDesc(t.Key) })).ToList();
        static string LangDesc(string k) => k switch { "it" => "it-IT", "en" => "en-GB", "es" => "es-ES", "fr" => "fr-FR", "de" => "de-DE", _ => k };
    }

    static object AlertMapOf(Store s, AlertRec a) => new
    {
        a.ID, a.IDUser, Longitude = a.Longitude, Latitude = a.Latitude, a.InsertDate, a.Reliability, a.State, a.IDRelatedVehicle,
        a.IDAlertCategory, a.IDAlertSubCategory, a.Address,
        CategoryDescription = Descriptions(s, a.IDAlertCategory, false), SubCategoryDescription = Descriptions(s, a.IDAlertSubCategory, true)
    };

    static object AlertOf(Store s, AlertRec a, string lang) => new
    {
        a.ID, a.IDAlertCategory, a.IDAlertSubCategory, a.IDUser, a.Longitude, a.Latitude, a.InsertDate, EndDate = a.EndDate ?? default,
        a.Description, a.AlertPhoto, a.Address, nConfirm = a.Checks.Count(x => x.Confirm), nReject = a.Checks.Count(x => !x.Confirm),
        nComment = a.Comments.Count, a.Reliability, CreatorName = s.UserById(a.IDUser)?.DisplayName, CategoryDesc = s.CategoryTitle(a.IDAlertCategory, lang),
        a.State, TimeToOpen = Elapsed(a.InsertDate), CategoryDescription = Descriptions(s, a.IDAlertCategory, false),
        SubCategoryDescription = Descriptions(s, a.IDAlertSubCategory, true), a.IDRelatedVehicle, a.FromPhoneWithDev,
        TakeInChargeUser = TakenBy(s, a)
    };

    static string TakenBy(Store s, AlertRec a) => a.Checks.Where(x => x.Confirm && s.UserById(x.IDUser)?.Certified != null)
        .Select(x => s.UserById(x.IDUser).DisplayName).FirstOrDefault();

    /// <summary>The caller is responsible for the alert's zone: a certified user of a group whose zone holds the alert.</summary>
    static bool ZoneResponsible(Store s, UserRec u, AlertRec a) =>
        u?.Certified != null && s.GroupsAt(a.Latitude, a.Longitude).Any(g => g.ID == u.Certified.IDGroup);

    static int RadiusAction(Store s) => int.TryParse(s.Param("ALERT_RADIUS_ACTION_KM"), out var r) ? r : 5;

    /// <summary>Why the user may not confirm or reject the alert from this position ("" if they may).</summary>
    static string CheckRefusal(Store s, UserRec u, AlertRec a, (double Lat, double Lon)? pos, bool zoneResp)
    {
        if (!IsActive(a)) return "MEX_AlertNotActive";
        if (a.IDUser == u.ID) return "MEX_AlertOwnAlert";
        if (a.Checks.Any(x => x.IDUser == u.ID)) return "MEX_AlertAlreadyChecked";
        if (!zoneResp && (pos == null || Store.DistanceKm(pos.Value.Lat, pos.Value.Lon, a.Latitude, a.Longitude) > RadiusAction(s))) return "MEX_AlertTooFar";
        return "";
    }

    static void Alerts(Dictionary<string, Handler> d)
    {
        d["GetAlertNearToMeINMAP"] = c =>
        {
            var pos = c.Position();
            if (pos == null) return Fail("NO_POSITION");
            var km = Call.ParseDouble(c.Str("km")) ?? 2;
            var mine = c.Str("idMyAlert");
            var u = c.User;
            var maxAge = TimeSpan.FromHours(int.TryParse(c.S.Param("ALERT_VISIBLE_HOURS"), out var h) ? h : 72);
            var list = c.S.Alerts
                .Where(a => a.ID == mine ||
                    (IsActive(a) && DateTime.Now - a.InsertDate <= maxAge
                     && (!a.FromPhoneWithDev || a.IDUser == u?.ID)
                     && a.Reliability >= (u?.ReliabilityLevelFilter ?? 0)
                     && Store.DistanceKm(pos.Value.Lat, pos.Value.Lon, a.Latitude, a.Longitude) <= km))
                .OrderByDescending(a => a.ID == mine).ThenByDescending(a => a.InsertDate)
                .Take(c.S.AlertsShown(u))
                .Select(a => AlertMapOf(c.S, a)).ToList();
            return list;
        };

        d["GetAlertByID"] = c => c.S.Alerts.FirstOrDefault(a => a.ID.Equals(c.Str("idAlert"), StringComparison.OrdinalIgnoreCase)) is { } a
            ? AlertOf(c.S, a, c.Lang) : Fail("ALERT_NOT_FOUND");

        d["CountReportFromAlertIdOnlyAPP"] = c => c.S.Alerts.FirstOrDefault(a => a.ID.Equals(c.Str("idAlert"), StringComparison.OrdinalIgnoreCase)) is { } a
            ? a.Comments.Count : Fail("ALERT_NOT_FOUND", 0);

        d["SAFE_GetAlertDetail"] = c =>
        {
            var a = c.S.Alerts.FirstOrDefault(x => x.ID.Equals(c.Str("idAlert"), StringComparison.OrdinalIgnoreCase));
            if (a == null) return Fail("ALERT_NOT_FOUND");
            var lang = c.Str("lang") ?? c.Lang;
            var u = c.User;
            var pos = c.Position("latitude", "longitude");
            var zr = ZoneResponsible(c.S, u, a);
            var refusal = u == null ? "MEX_UserNotLogged" : CheckRefusal(c.S, u, a, pos, zr);
            var creator = c.S.UserById(a.IDUser);
            int n = 0;
            object conf(( string IDUser, bool Confirm, DateTime Date, string Address) x)
            {
                var cu = c.S.UserById(x.IDUser);
                return new
                {
                    ID = ++n, IDUser = Guid.TryParse(x.IDUser, out var g) ? g : (Guid?)null, IDAlert = Guid.Parse(a.ID), Created = x.Date,
                    IsConfirmed = x.Confirm, x.Address, Stars = cu?.Reliability ?? 0, CertifiedRoleImage = cu?.Certified?.RoleImage,
                    CreatorName = cu?.DisplayName, TimeToOpen = Elapsed(x.Date)
                };
            }
            return new
            {
                lang1 = lang, lang2 = "en-GB",
                CategoryDescription = c.S.CategoryTitle(a.IDAlertCategory, lang), SubCategoryDescription = c.S.CategoryTitle(a.IDAlertSubCategory, lang),
                CertifiedRoleImage = creator?.Certified?.RoleImage, CreatorName = creator?.DisplayName, TimeToOpen = Elapsed(a.InsertDate),
                ID = Guid.Parse(a.ID), IDAlertCategory = Guid.TryParse(a.IDAlertCategory, out var gc) ? gc : (Guid?)null,
                IDAlertSubCategory = Guid.TryParse(a.IDAlertSubCategory, out var gs) ? gs : (Guid?)null,
                IDRelatedVehicle = Guid.TryParse(a.IDRelatedVehicle, out var gv) ? gv : (Guid?)null,
                a.Address, a.Locality, a.Description, InsertDate = (DateTime?)a.InsertDate, a.Reliability, a.State,
                Latitude = (decimal?)a.Latitude, Longitude = (decimal?)a.Longitude, RadiusAction = (int?)RadiusAction(c.S),
                RadiusInsert = (int?)(c.S.Categories.FirstOrDefault(x => x.ID == a.IDAlertCategory)?.RadiusKm ?? 5),
                IDUser = Guid.TryParse(a.IDUser, out var gu) ? gu : (Guid?)null,
                UserAlertDefined = (int?)(u != null && a.IDUser == u.ID ? 1 : 0),
                UserInZone = (int?)(pos != null && Store.DistanceKm(pos.Value.Lat, pos.Value.Lon, a.Latitude, a.Longitude) <= RadiusAction(c.S) ? 1 : 0),
                nConfirm = a.Checks.Count(x => x.Confirm), nReject = a.Checks.Count(x => !x.Confirm), nComment = a.Comments.Count,
                AlertSharable = IsActive(a), ConfirmRejectEnable = refusal == "", HideConfirmReject = u != null && a.IDUser == u.ID,
                ForwardEnable = zr && IsActive(a) && !a.Forwards.Contains(u.ID), RejectEnable = zr && IsActive(a),
                TranslateKeyErrorMessage = refusal, ZoneResponsible = zr, TakeInChargeUser = TakenBy(c.S, a),
                Phone = zr ? creator?.Phone : null,
                listConfirmation = a.Checks.Where(x => x.Confirm).Select(conf).ToList(),
                listRejection = a.Checks.Where(x => !x.Confirm).Select(conf).ToList(),
                listComment = a.Comments.Select(x =>
                {
                    var cu = c.S.UserById(x.IDUser);
                    return new
                    {
                        IDAlert = Guid.Parse(a.ID), IDUserApp = Guid.TryParse(x.IDUser, out var g) ? g : (Guid?)null, Created = x.Date, x.Message,
                        Stars = cu?.Reliability ?? 0, CertifiedRoleImage = cu?.Certified?.RoleImage, CreatorName = cu?.DisplayName, TimeToOpen = Elapsed(x.Date)
                    };
                }).ToList(),
                a.AlertPhoto
            };
        };

        d["InsertNewAlertItem"] = c =>
        {
            var u = c.User;
            if (u == null) return NotLogged();
            var cat = c.S.Categories.FirstOrDefault(x => x.ID.Equals(c.Str("idAlertCategory") ?? "", StringComparison.OrdinalIgnoreCase));
            if (cat == null) return Fail("CATEGORY_NOT_FOUND");
            var subId = c.Str("idAlertSubCategory");
            var sub = cat.SubCategories.FirstOrDefault(x => x.ID.Equals(subId ?? "", StringComparison.OrdinalIgnoreCase));
            if (cat.SubCategories.Count > 0 && sub == null) return Fail("SUBCATEGORY_NOT_FOUND");
            var lat = c.Dbl("latitude"); var lon = c.Dbl("longitude");
            if (lat == null || lon == null || (lat == 0 && lon == 0)) return Fail("NO_POSITION");
            var geo = c.Obj("addressGeo");
            var a = new AlertRec
            {
                ID = Guid.TryParse(c.Str("id"), out var gid) && gid != Guid.Empty && !c.S.Alerts.Any(x => x.ID == gid.ToString()) ? gid.ToString() : Guid.NewGuid().ToString(),
                IDUser = u.ID, IDAlertCategory = cat.ID, IDAlertSubCategory = sub?.ID, Latitude = lat.Value, Longitude = lon.Value,
                Description = c.Str("description"), Address = c.Str("address"), AddressGeo = geo, Locality = (string)geo?["Locality"],
                AdditionalInfo = c.Node("additionalInfo"), FromPhoneWithDev = c.Bool("fromPhoneWithDev"),
                IDRelatedVehicle = string.IsNullOrEmpty(c.Str("relatedVehicleId")) ? null : c.Str("relatedVehicleId"),
                Reliability = u.Reliability,
                AlertPhoto = string.IsNullOrEmpty(c.Str("photoBase64")) ? null : "alerts/" + Guid.NewGuid().ToString("N") + ".jpg"
            };
            if (string.IsNullOrEmpty(a.Address)) a.Address = c.S.NearestPlace(a.Latitude, a.Longitude)?.FormattedAddress;
            c.S.Alerts.Add(a);
            u.LastAlertDate = DateTime.Now;
            u.Points += int.TryParse(c.S.Param("GAME_POINTS_NEW_ALERT"), out var p) ? p : 10;
            if (!a.FromPhoneWithDev)
            {
                // ALERT push to the other users whose last position, or one of whose zones, is near the alert.
                foreach (var other in c.S.Users.Where(x => x.ID != u.ID && x.State == "ACTIVE"))
                {
                    bool near = other.Latitude is double ola && other.Longitude is double olo && Store.DistanceKm(ola, olo, a.Latitude, a.Longitude) <= cat.RadiusKm;
                    near |= c.S.Zones.Any(z => z.IDUser == other.ID && Store.DistanceKm(z.Latitude, z.Longitude, a.Latitude, a.Longitude) <= cat.RadiusKm);
                    if (!near) continue;
                    var title = c.S.CategoryTitle(cat.ID, other.Lang);
                    var body = string.Join(" - ", new[] { c.S.CategoryTitle(sub?.ID, other.Lang), a.Address }.Where(x => !string.IsNullOrEmpty(x)));
                    c.S.Notify(other, "ALERT", title, body, Guid.Parse(a.ID));
                    c.S.Push(other, "ALERT", title, body, a.ID, u.ID);
                }
            }
            return a.ID;
        };

        d["CheckCloseOnAlertCreation"] = c =>
        {
            var a = c.S.Alerts.FirstOrDefault(x => x.ID.Equals(c.Str("idAlert") ?? "", StringComparison.OrdinalIgnoreCase));
            if (a == null) return Fail("ALERT_NOT_FOUND");
            var g = c.S.GroupsAt(a.Latitude, a.Longitude).FirstOrDefault();
            return new { CloseOnCreation = g != null && (string.IsNullOrEmpty(a.IDAlertCategory) || c.S.Categories.First(x => x.ID == a.IDAlertCategory).Kind != "SECURE"), GroupName = g?.Name ?? "" };
        };
        d["CheckGroupCloseOnAlertCreation"] = c =>
        {
            var a = c.S.Alerts.FirstOrDefault(x => x.ID.Equals(c.Str("idAlert") ?? "", StringComparison.OrdinalIgnoreCase));
            if (a == null) return Fail("ALERT_NOT_FOUND", "");
            return c.S.GroupsAt(a.Latitude, a.Longitude).FirstOrDefault()?.Name ?? "";
        };

        AlertRec Find(Call c) => c.S.Alerts.FirstOrDefault(x => x.ID.Equals(c.Str("IDAlert") ?? "", StringComparison.OrdinalIgnoreCase));
        object Counts(AlertRec a) => new { IDAlert = Guid.Parse(a.ID), Denial = a.Checks.Count(x => !x.Confirm), Confirm = a.Checks.Count(x => x.Confirm), Comment = a.Comments.Count };

        d["AlertCheck"] = c =>
        {
            if (c.User == null) return NotLogged();
            var a = Find(c);
            if (a == null) return Fail("ALERT_NOT_FOUND");
            var zr = ZoneResponsible(c.S, c.User, a);
            if (c.Bool("IsZoneResponsible") && !zr) return Fail("NOT_ZONE_RESPONSIBLE");
            var pos = c.Position("Latitude", "Longitude");
            var why = CheckRefusal(c.S, c.User, a, pos, zr);
            if (why != "") return Fail(why);
            var confirm = c.Bool("Check");
            a.Checks.Add((c.User.ID, confirm, DateTime.Now, c.S.NearestPlace(pos?.Lat ?? a.Latitude, pos?.Lon ?? a.Longitude)?.FormattedAddress));
            a.Reliability = Math.Clamp(a.Reliability + (confirm ? 1 : -1), 0, 10);
            if (!confirm && a.Checks.Count(x => !x.Confirm) >= (int.TryParse(c.S.Param("ALERT_REJECTIONS_TO_CLOSE"), out var r) ? r : 3))
            { a.State = "rejected"; a.EndDate = DateTime.Now; }
            c.User.Points += 2;
            if (c.S.UserById(a.IDUser) is { } creator)
                c.S.Notify(creator, "ALERT", c.S.Label(confirm ? "NOTIF_AlertConfirmed" : "NOTIF_AlertDenied", creator.Lang), a.Address, Guid.Parse(a.ID));
            return Counts(a);
        };
        d["Comment"] = c =>
        {
            if (c.User == null) return NotLogged();
            var a = Find(c);
            if (a == null) return Fail("ALERT_NOT_FOUND");
            var msg = (c.Str("Message") ?? "").Trim();
            if (msg.Length == 0) return Fail("MESSAGE_EMPTY");
            a.Comments.Add((c.User.ID, msg, DateTime.Now));
            if (c.S.UserById(a.IDUser) is { } creator && creator.ID != c.User.ID)
                c.S.Notify(creator, "ALERT", c.S.Label("NOTIF_AlertCommented", creator.Lang), msg, Guid.Parse(a.ID));
            return Counts(a);
        };
        d["Forward"] = c =>
        {
            if (c.User == null) return NotLogged();
            var a = Find(c);
            if (a == null) return Fail("ALERT_NOT_FOUND");
            if (!ZoneResponsible(c.S, c.User, a)) return Fail("NOT_ZONE_RESPONSIBLE");
            if (!a.Forwards.Add(c.User.ID)) return Fail("ALREADY_FORWARDED");
            var g = c.S.Groups.First(x => x.ID == c.User.Certified.IDGroup);
            foreach (var op in c.S.Users.Where(x => x.ID != c.User.ID && x.Certified?.IDGroup == g.ID))
            {
                var title = c.S.CategoryTitle(a.IDAlertCategory, op.Lang);
                c.S.Notify(op, "ALERT", title, a.Address, Guid.Parse(a.ID));
                c.S.Push(op, "ALERT", title, a.Address, a.ID, c.User.ID);
            }
            return Counts(a);
        };
        d["Reject"] = c =>
        {
            if (c.User == null) return NotLogged();
            var a = Find(c);
            if (a == null) return Fail("ALERT_NOT_FOUND");
            if (!ZoneResponsible(c.S, c.User, a)) return Fail("NOT_ZONE_RESPONSIBLE");
            if (!IsActive(a)) return Fail("MEX_AlertNotActive");
            a.State = "rejected";
            a.EndDate = DateTime.Now;
            return Counts(a);
        };
        d["GetMyAlertPaged"] = c =>
        {
            if (c.User == null) return NotLogged();
            var mine = c.S.Alerts.Where(a => a.IDUser == c.User.ID).OrderByDescending(a => a.InsertDate).ToList();
            var page = int.TryParse(c.S.Param("MYALERT_PAGE_SIZE"), out var ps) ? ps : 10;
            var lang = c.Lang;
            return new
            {
                AlertList = mine.Skip(Math.Max(0, c.Int("NJumpElement"))).Take(page).Select(a => new
                {
                    ID = Guid.Parse(a.ID), IDAlertCategory = Guid.TryParse(a.IDAlertCategory, out var gc) ? gc : (Guid?)null,
                    AlertCategoryDescription = c.S.CategoryTitle(a.IDAlertCategory, lang),
                    IDAlertSubCategory = Guid.TryParse(a.IDAlertSubCategory, out var gs) ? gs : (Guid?)null,
                    AlertSubCategoryDescription = c.S.CategoryTitle(a.IDAlertSubCategory, lang),
                    IDUser = Guid.Parse(a.IDUser), Longitude = (decimal?)a.Longitude, Latitude = (decimal?)a.Latitude,
                    InsertDate = (DateTime?)a.InsertDate, a.EndDate, a.Description, a.AlertPhoto, a.State, a.Address,
                    Locality = a.Locality, Country = (string)a.AddressGeo?["CountryName"],
                    NConfirm = a.Checks.Count(x => x.Confirm), NReject = a.Checks.Count(x => !x.Confirm)
                }).ToList(),
                Total = (int?)mine.Count
            };
        };

        // Categories.
        object CategoryOf(Store st, CategorySeed x, string parent = null) => parent == null
            ? new
            {
                x.ID, x.Name, CategoryDescription = Descriptions(st, x.ID, false), x.Kind, x.Module, x.EnablePhoto,
                SubCategories = x.SubCategories.Select(s => CategoryOf(st, s, x.ID)).ToList()
            }
            : new { x.ID, IDAlertCategory = parent, x.Name, SubCategoryDescription = Descriptions(st, x.ID, true) };
        d["GetAllCategory"] = c => c.S.Categories.Select(x => CategoryOf(c.S, x)).ToList();
        d["GetAlertSubCategoryForInsert"] = c => c.S.Categories.FirstOrDefault(x => x.ID.Equals(c.Str("idCategory") ?? "", StringComparison.OrdinalIgnoreCase)) is { } cat
            ? cat.SubCategories.Select(s => CategoryOf(c.S, s, cat.ID)).ToList() : Fail("CATEGORY_NOT_FOUND");
        List<CategorySeed> Available(Call c)
        {
            var pos = c.Position();
            var groups = pos == null ? new() : c.S.GroupsAt(pos.Value.Lat, pos.Value.Lon);
            var modules = ActiveModuleNames(c, groups);
            var eventOn = pos != null && CurrentEvent(c.S, groups) != null;
            return c.S.Categories.Where(x => x.Kind switch
            {
                "SECURE" => true,
                "PERSONAL" => c.User?.Certified != null,
                "TERRITORIAL" => groups.Count > 0,
                "EVENT" => eventOn,
                "MODULE" => modules.Contains(x.Module),
                _ => false
            }).ToList();
        }
        d["GetAlertCategoryMODE"] = c =>
        {
            var av = Available(c);
            return c.S.Categories.Select(x => (object)new
            {
                ID = Guid.Parse(x.ID), VISIBLE = av.Contains(x), DISABLE = !av.Contains(x), TESTUNIT = false, ISTERRITORIAL = x.Kind == "TERRITORIAL",
                ISPERSONAL = x.Kind == "PERSONAL", ENABLEPHOTO = x.EnablePhoto, NumeroPianoNecessario = false, AdditionalInfoList = new List<object>()
            }).ToList();
        };
        d["GetAlertCategoryAllInfo"] = c =>
        {
            var av = Available(c);
            return new { Categories = av.Select(x => CategoryOf(c.S, x)).ToList(), CategoryModes = ((List<object>)d["GetAlertCategoryMODE"](c)) };
        };
        d["GetAllAlertCategory"] = c =>
        {
            var av = Available(c);
            var pos = c.Position();
            var groups = pos == null ? new() : c.S.GroupsAt(pos.Value.Lat, pos.Value.Lon);
            List<object> ids(string kind) => av.Where(x => x.Kind == kind).Select(x => (object)new { ID = Guid.Parse(x.ID), x.Name }).ToList();
            return new
            {
                LblCustomMSGAlert = groups.Select(g => g.MonitoredAdditionalText).Where(x => !string.IsNullOrEmpty(x)).Select(x => c.S.Label(x, c.Lang)).FirstOrDefault() ?? "",
                SecureCategoryList = ids("SECURE"), PersonalCategoryList = ids("PERSONAL"), EventsCategoryList = ids("EVENT"),
                TerritorialCategoryList = ids("TERRITORIAL"),
                ModuleCategories = av.Where(x => x.Kind == "MODULE").GroupBy(x => x.Module)
                    .Select(g => new { Title = g.Key, Categories = g.Select(x => new { ID = Guid.Parse(x.ID), x.Name }).ToList() }).ToList(),
                EventTitle = CurrentEvent(c.S, groups)?.Title
            };
        };

        // Certified users.
        d["GetProfileCertifiedRole"] = c => c.User == null ? NotLogged()
            : c.User.Certified is { } k ? new { ID = k.IDRole, Name = k.Role, Description = c.S.Label(k.Role, c.Lang), Image = k.RoleImage, IDGroup = k.IDGroup } : null;
        d["GetCertifiedUserMobile"] = c =>
        {
            var u = c.User;
            if (u == null) return NotLogged();
            if (u.Certified is not { } k) return Fail("NOT_CERTIFIED");
            var g = c.S.Groups.FirstOrDefault(x => x.ID == k.IDGroup);
            return new
            {
                ID = u.ID, IdUser = u.ID, IsWorking = (bool?)k.IsWorking, CertifiedUserRoleImage = k.RoleImage, WithWorkShifts = k.WithWorkShifts,
                GroupCertfiedName = g?.Name, IDGroup = k.IDGroup, Role = k.Role
            };
        };
        d["SetCertifiedUsersIsWorking"] = c =>
        {
            if (c.User?.Certified is not { } k) return Fail("NOT_CERTIFIED", false);
            k.IsWorking = c.Bool("isWorking");
            return true;
        };
        d["GetCertifiedUsersPositions"] = c =>
        {
            var u = c.User;
            if (u?.Certified is not { } k) return Fail("NOT_CERTIFIED");
            var maxAge = TimeSpan.FromHours(int.TryParse(c.S.Param("CERTIFIED_POSITION_HOURS"), out var h) ? h : 12);
            return c.S.Users.Where(x => x.ID != u.ID && x.State == "ACTIVE" && x.Certified?.IDGroup == k.IDGroup
                        && (!x.Certified.WithWorkShifts || x.Certified.IsWorking)
                        && x.Latitude != null && x.LastPositionDate != null && DateTime.Now - x.LastPositionDate <= maxAge)
                .Select(x => new
                {
                    IdUser = x.ID, Username = x.UserName, x.Name, x.Surname, Address = x.LastAddress ?? c.S.NearestPlace(x.Latitude.Value, x.Longitude.Value)?.FormattedAddress,
                    x.LastPositionDate, Latitude = Inv(x.Latitude.Value), Longitude = Inv(x.Longitude.Value), x.Phone
                }).ToList();
        };

        // Positions and points of interest.
        d["SetPosition"] = c =>
        {
            if (c.User == null) return NotLogged();
            var lat = Call.ParseDouble(c.Str("lat")); var lon = Call.ParseDouble(c.Str("lon"));
            if (lat == null || lon == null) return Fail("NO_POSITION", false);
            var u = c.User;
            u.Latitude = lat; u.Longitude = lon; u.LastPositionDate = DateTime.Now;
            u.PositionAddress = c.Obj("address");
            var a = u.PositionAddress;
            u.LastAddress = a != null ? string.Join(", ", new[] { string.Join(" ", (string)a["Thoroughfare"], (string)a["SubThoroughfare"]).Trim(), (string)a["Locality"] }.Where(x => !string.IsNullOrEmpty(x)))
                : c.S.NearestPlace(lat.Value, lon.Value)?.FormattedAddress;
            return true;
        };
        d["GetInfoFromPosition"] = c =>
        {
            var pos = c.Position();
            if (pos == null) return Fail("NO_POSITION");
            var groups = c.S.GroupsAt(pos.Value.Lat, pos.Value.Lon);
            var g = groups.FirstOrDefault();
            return new
            {
                ServiceAvailable = groups.SelectMany(x => x.Services.Select(s => new { s.ID, IDGroup = x.ID, s.Typology, s.Name, s.TitleKey, s.DescriptionKey })).ToList(),
                MonitoredInfo = g == null ? null : string.Join("§", groups.Select(x => x.MonitoredInfo ?? x.Name)), MonitoredAdditionalText = g?.MonitoredAdditionalText, MonitoredLink = g?.MonitoredLink,
                IdsGroupMonitoring = groups.Select(x => (Guid?)x.ID).ToList(),
                ActiveModulesInZone = c.S.Modules.Where(m => groups.Any(x => x.Modules.Contains(m.Name))).Select(m => ModuleOf(c, m)).ToList()
            };
        };
        d["Request1SAFEActivation"] = c =>
        {
            if (c.User == null) return NotLogged();
            var pos = c.Position();
            if (pos != null && c.S.GroupsAt(pos.Value.Lat, pos.Value.Lon).Count > 0) return Fail("ALREADY_MONITORED", false);
            c.User.ActivationRequested = true;
            c.S.Mails.Add(new JsonObject { ["To"] = "activation", ["From"] = c.User.Phone, ["Subject"] = "Activation request",
                ["Body"] = pos == null ? "" : c.S.NearestPlace(pos.Value.Lat, pos.Value.Lon)?.Locality });
            return true;
        };
        d["GetVisiblePOI"] = c =>
        {
            double latNE = c.Dbl("latNE") ?? 0, lonNE = c.Dbl("lonNE") ?? 0, latSW = c.Dbl("latSW") ?? 0, lonSW = c.Dbl("lonSW") ?? 0;
            var precision = Math.Clamp(c.Int("precision", 3), 0, 6);
            var inBox = ((c.S.Seed["POIs"] as JsonArray) ?? new JsonArray()).Select(p => p!.AsObject())
                .Where(p => (double)p["Latitude"]! <= Math.Max(latNE, latSW) && (double)p["Latitude"]! >= Math.Min(latNE, latSW)
                         && (double)p["Longitude"]! <= Math.Max(lonNE, lonSW) && (double)p["Longitude"]! >= Math.Min(lonNE, lonSW)).ToList();
            // Points in the same cell (coordinates rounded to `precision` decimals) are returned as one cluster.
            return inBox.GroupBy(p => (Math.Round((double)p["Latitude"]!, precision), Math.Round((double)p["Longitude"]!, precision)))
                .Select(g => g.Count() == 1 ? (object)new
                {
                    ID = Guid.Parse((string)g.First()["ID"]!), ImagePath = (string)g.First()["ImagePath"], ImageBase64 = (string)g.First()["ImageBase64"],
                    NameTypology = (string)g.First()["NameTypology"], Quantity = 1, IDGroup = (Guid?)null, Description = (string)g.First()["Description"],
                    Longitude = (decimal)(double)g.First()["Longitude"]!, Latitude = (decimal)(double)g.First()["Latitude"]!, Distance = 0.0, Imported = false, InsertDate = (DateTime?)null
                } : new
                {
                    ID = Guid.Empty, ImagePath = (string)null, ImageBase64 = (string)null, NameTypology = "CLUSTER", Quantity = g.Count(), IDGroup = (Guid?)null,
                    Description = (string)null, Longitude = (decimal)g.Average(p => (double)p["Longitude"]!), Latitude = (decimal)g.Average(p => (double)p["Latitude"]!),
                    Distance = 0.0, Imported = false, InsertDate = (DateTime?)null
                }).ToList();
        };

        // Vehicles (kept per user).
        d["GetUserVehicle"] = c => c.User == null ? NotLogged()
            : c.S.Seed["Vehicles"] is JsonArray v ? v.Where(x => (string)x!["IDUser"] == c.User.ID).Select(x => x!.DeepClone()).ToList() : new List<JsonNode>();
        d["InsertUserVehicle"] = c =>
        {
            if (c.User == null) return NotLogged();
            var name = c.Str("vehicleName");
            if (string.IsNullOrWhiteSpace(name)) return Fail("NAME_EMPTY", false);
            if (c.S.Seed["Vehicles"] is not JsonArray v) c.S.Seed["Vehicles"] = v = new JsonArray();
            var id = Guid.NewGuid().ToString();
            v.Add(new JsonObject
            {
                ["ID"] = id, ["IDUser"] = c.User.ID, ["VehicleName"] = name,
                ["VehiclePhoto"] = string.IsNullOrEmpty(c.Str("vehiclePhoto")) ? null : $"vehicles/{id}.jpg",
                ["VehiclePlatePhoto"] = string.IsNullOrEmpty(c.Str("vehiclePlatePhoto")) ? null : $"vehicles/{id}_plate.jpg"
            });
            return true;
        };
        d["DeleteUserVehicle"] = c =>
        {
            if (c.User == null) return NotLogged();
            if (c.S.Seed["Vehicles"] is not JsonArray v) return Fail("NOT_FOUND", false);
            var item = v.FirstOrDefault(x => (string)x!["ID"] == c.Str("idVehicle") && (string)x["IDUser"] == c.User.ID);
            if (item == null) return Fail("NOT_FOUND", false);
            v.Remove(item);
            return true;
        };
    }
}
