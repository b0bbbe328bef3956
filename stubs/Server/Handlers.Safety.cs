// Stand-in for the app's backend server: handlers for SafeNet links between users, certified users' trip
// typologies and trips (monitoring) with their followers and pushes.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Crowd.Alerting.Server;

public static partial class Handlers
{
    static LinkRec Filled(Store s, LinkRec l)
    {
        var h = s.UserById(l.UserIDHead?.ToString()); var f = s.UserById(l.UserIdFollowed?.ToString());
        l.UserHeadUsername = h?.DisplayName; l.UserHeadPhone = h?.Phone;
        l.UserFollowedUsername = f?.DisplayName; l.UserFollowedPhone = f?.Phone;
        return l;
    }

    static List<JsonObject> Configs(Store s) => ((s.Seed["MonitoringConfigs"] as JsonArray) ?? new JsonArray()).Select(x => x!.AsObject()).ToList();

    static List<TypologyRec> TypologiesOf(Store s, int idConfig, Guid? group) =>
        s.Typologies.Where(t => t.IdConfig == idConfig && s.UserById(t.IdUser)?.Certified?.IDGroup == group).ToList();

    /// <summary>The config as MonitoringConfigApp (the seed's own fields, plus the typologies of the user's group).</summary>
    static JsonObject ConfigOf(Store s, JsonObject cfg, UserRec u)
    {
        var o = cfg.DeepClone().AsObject();
        o.Remove("Groups");
        o["UserTypology"] = JsonSerializer.SerializeToNode(TypologiesOf(s, (int)cfg["ID"]!, u?.Certified?.IDGroup), WriteOptions);
        o["ConfigRoles"] ??= new JsonArray();
        return o;
    }

    static List<JsonObject> EnabledConfigs(Store s, (double Lat, double Lon)? pos)
    {
        var groups = pos == null ? new() : s.GroupsAt(pos.Value.Lat, pos.Value.Lon);
        return Configs(s).Where(cfg => cfg["Groups"] is not JsonArray ga || ga.Count == 0
            || groups.Any(g => g.MonitoringConfigs.Contains((int)cfg["ID"]!))).ToList();
    }

    static int TripsLeftToday(Store s, UserRec u)
    {
        if (u.Subscriptions.Values.Any(x => x.Active && x.EndDate > DateTime.Now && s.Modules.FirstOrDefault(m => m.ID == x.IdModule)?.Name == "SAFENET_PREMIUM"))
            return 999;
        var max = int.TryParse(s.Param("MONITORING_FREE_TRIPS_PER_DAY"), out var m) ? m : 3;
        return Math.Max(0, max - s.Trips.Count(t => t.IDUser == u.ID && t.Start.Date == DateTime.Today));
    }

    static object TripOf(Store s, TripRec t, UserRec viewer) => new
    {
        t.ID, t.Start, t.Complete, t.LastUpdate, Code = viewer?.ID == t.IDUser ? t.Code : null, t.Status, t.RequestTime,
        t.DateNextConfirmation, FollowerActive = t.Followers.Count(f => f.Value == "ACTIVE"),
        FollowerWarned = t.Followers.Count(f => f.Value != "REFUSED"), MonitoringConfig = t.Config.DeepClone(),
        Username = s.UserById(t.IDUser)?.DisplayName, t.DateLastAnswer
    };

    static void AddPosition(Call c, TripRec t, string info, string latKey, string lonKey)
    {
        var lat = Call.ParseDouble(c.Str(latKey)); var lon = Call.ParseDouble(c.Str(lonKey));
        if (lat == null || lon == null) return;
        t.Positions.Add((lat.Value, lon.Value, DateTime.Now, c.Obj("address"), info));
        var u = c.S.UserById(t.IDUser);
        if (u != null) { u.Latitude = lat; u.Longitude = lon; u.LastPositionDate = DateTime.Now; }
    }

    /// <summary>A check-in left unanswered past the answer time (SAFENET_TRIP_ANSWER_TIME_TIMER) is a missed answer:
    /// the trip turns MISSING_RESPONSE and the followers are warned once.</summary>
    static void CheckMissedAnswers(Store s)
    {
        var answer = int.TryParse(s.Param("SAFENET_TRIP_ANSWER_TIME_TIMER"), out var a) ? a : 60;
        foreach (var t in s.Trips.Where(t => t.Complete == null && t.DateNextConfirmation != null && t.Status != "MISSING_RESPONSE"
                     && t.Status != "ALARM" && DateTime.Now > t.DateNextConfirmation.Value.AddSeconds(answer)).ToList())
        {
            t.Status = "MISSING_RESPONSE";
            TripAlarm(s, t, "PUSH_MONITORING_NORESPONSE");
        }
    }

    /// <summary>An error on the trip: MONITORING_ALERT to the followers who accepted, MONITORING_ERROR (a request to
    /// follow) to the linked users not asked yet when the config notifies only on errors.</summary>
    static void TripAlarm(Store s, TripRec t, string reasonKey)
    {
        var owner = s.UserById(t.IDUser);
        foreach (var (id, state) in t.Followers.ToList())
        {
            var f = s.UserById(id);
            if (f == null || state == "REFUSED" || state == "CLOSED") continue;
            var text = s.Label(reasonKey, f.Lang).Replace("@@USER@@", owner?.DisplayName);
            if (state == "ACTIVE")
            {
                s.Notify(f, "GENERIC", s.Label("PUSH_MONITORING_ALERT_TITLE", f.Lang), text, Guid.Empty);
                s.Push(f, "MONITORING_ALERT", s.Label("PUSH_MONITORING_ALERT_TITLE", f.Lang), text, t.ID.ToString(), t.IDUser);
            }
            else if (state == "PENDING")
            {
                t.Followers[id] = "WARNED";
                s.Push(f, "MONITORING_ERROR", s.Label("PUSH_MONITORING_REQUEST_TITLE", f.Lang), text, t.ID.ToString(), t.IDUser);
            }
        }
    }

    static void Safety(Dictionary<string, Handler> d)
    {
        // SafeNet links: the caller asks the user with that phone to follow their trips.
        d["GetSafenetLinks"] = c => c.User == null ? NotLogged()
            : c.S.Links.Where(l => l.UserIDHead?.ToString() == c.User.ID || l.UserIdFollowed?.ToString() == c.User.ID).Select(l => Filled(c.S, l)).ToList();
        d["AddSafeNetLinks"] = c =>
        {
            var u = c.User;
            if (u == null) return NotLogged();
            var phone = c.Str("phone") ?? c.Str("PhoneUser");
            var found = c.S.UsersByPhone(phone);
            if (found.Count == 0) return "USER_NOT_FOUND";
            if (found.Any(x => x.ID == u.ID)) return "SAME_USER";
            if (found.Count > 1) return "MULTIPLE_USERS_MATCH";
            var other = found[0];
            if (c.S.Links.Any(l => l.Status != "NOT_APPROVED" &&
                ((l.UserIDHead?.ToString() == other.ID && l.UserIdFollowed?.ToString() == u.ID) ||
                 (l.UserIDHead?.ToString() == u.ID && l.UserIdFollowed?.ToString() == other.ID))))
                return "ALREADY_LINKED";
            c.S.Links.RemoveAll(l => l.UserIDHead?.ToString() == other.ID && l.UserIdFollowed?.ToString() == u.ID);
            var link = Filled(c.S, new LinkRec { UserIDHead = Guid.Parse(other.ID), UserIdFollowed = Guid.Parse(u.ID) });
            c.S.Links.Add(link);
            var text = c.S.Label("PUSH_SAFENETLINK_REQUEST", other.Lang).Replace("@@USER@@", u.DisplayName).Replace("@@PHONE@@", u.Phone);
            c.S.Notify(other, "GENERIC", c.S.Label("PUSH_SAFENETLINK_TITLE", other.Lang), text, link.ID);
            // The app's popup adds its own sentence after the push body: the body is the requester alone.
            c.S.Push(other, "SAFENETLINK", c.S.Label("PUSH_SAFENETLINK_TITLE", other.Lang), $"{u.DisplayName} ({u.Phone})", link.ID.ToString(), u.ID);
            return "";
        };
        LinkRec link(Call c, string key = "idLink") => c.S.Links.FirstOrDefault(l => l.ID == (c.Guid(key) ?? c.Guid("ID")));
        d["RemoveSafenetLinks"] = c =>
        {
            var l = link(c);
            if (c.User == null) return NotLogged();
            if (l == null || (l.UserIDHead?.ToString() != c.User.ID && l.UserIdFollowed?.ToString() != c.User.ID)) return Fail("LINK_NOT_FOUND", false);
            c.S.Links.Remove(l);
            return true;
        };
        Handler answer(string status) => c =>
        {
            var l = link(c);
            if (c.User == null) return NotLogged();
            if (l == null || l.UserIDHead?.ToString() != c.User.ID) return Fail("LINK_NOT_FOUND", false);
            if (l.Status != "WAITING_APPROVAL") return Fail("LINK_ALREADY_ANSWERED", false);
            l.Status = status;
            l.Timestamp = DateTime.Now;
            if (c.S.UserById(l.UserIdFollowed?.ToString()) is { } f)
                c.S.Notify(f, "GENERIC", c.S.Label("PUSH_SAFENETLINK_TITLE", f.Lang),
                    c.S.Label(status == "APPROVED" ? "NOTIF_SafeNetLinkApproved" : "NOTIF_SafeNetLinkRefused", f.Lang).Replace("@@USER@@", c.User.DisplayName), l.ID);
            return true;
        };
        d["ApproveSafenetLinks"] = answer("APPROVED");
        d["RefuseSafenetLinks"] = answer("NOT_APPROVED");

        // Certified users' typologies (keep-alive times) for their group's configs.
        d["GetConfigForCertifiedUserGroup"] = c =>
        {
            if (c.User?.Certified is not { } k) return Fail("NOT_CERTIFIED");
            var g = c.S.Groups.FirstOrDefault(x => x.ID == k.IDGroup);
            return Configs(c.S).Where(cfg => g != null && g.MonitoringConfigs.Contains((int)cfg["ID"]!) && (string)cfg["ConfigCertifiedUserTypology"] != "NONE")
                .Select(cfg => new { ID = (int)cfg["ID"]!, Name = (string)cfg["Name"], UserTypology = TypologiesOf(c.S, (int)cfg["ID"]!, k.IDGroup) }).ToList();
        };
        d["AddUserTypology"] = c =>
        {
            if (c.User?.Certified is not { } k) return Fail("NOT_CERTIFIED");
            var id = c.Int("idMonitoringConfig", c.Int("IdMonitoring"));
            var g = c.S.Groups.FirstOrDefault(x => x.ID == k.IDGroup);
            if (g == null || !g.MonitoringConfigs.Contains(id)) return Fail("CONFIG_NOT_FOUND");
            var name = (c.Str("name") ?? "").Trim();
            var secs = c.Int("requestTimeSeconds", c.Int("RequestTime"));
            if (name.Length == 0 || secs <= 0) return Fail("TYPOLOGY_NOT_VALID");
            if (TypologiesOf(c.S, id, k.IDGroup).Any(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))) return Fail("TYPOLOGY_ALREADY_EXISTS");
            c.S.Typologies.Add(new TypologyRec { ID = c.S.NextTypologyId++, Name = name, RequestTime = secs, IdConfig = id, IdUser = c.User.ID });
            return TypologiesOf(c.S, id, k.IDGroup);
        };
        d["RemoveUserTypology"] = c =>
        {
            if (c.User?.Certified is not { } k) return Fail("NOT_CERTIFIED", false);
            var id = c.Int("idMonitoringUserTypology", c.Int("IdMonitoringUserTypology"));
            var n = c.S.Typologies.RemoveAll(t => t.ID == id && c.S.UserById(t.IdUser)?.Certified?.IDGroup == k.IDGroup);
            return n > 0 ? true : Fail("TYPOLOGY_NOT_FOUND", false);
        };

        // Trips.
        d["GetEnabledMonitoring"] = c =>
        {
            if (c.User == null) return NotLogged();
            var pos = c.Position();
            return new
            {
                NumberFollower = c.S.Links.Count(l => l.Status == "APPROVED" && l.UserIdFollowed?.ToString() == c.User.ID),
                RemainTrip = TripsLeftToday(c.S, c.User),
                Configs = EnabledConfigs(c.S, pos).Select(cfg => ConfigOf(c.S, cfg, c.User)).ToList()
            };
        };
        d["CreateMonitoring"] = c =>
        {
            var u = c.User;
            if (u == null) return NotLogged();
            var req = c.Obj("configuration") ?? c.Obj("cfg") ?? c.Obj("createMonitoring");
            if (req == null) return Fail("CONFIG_NOT_FOUND");
            int idCfg = (int?)req.FirstOrDefault(p => p.Key.Equals("IDMonitoringConfig", StringComparison.OrdinalIgnoreCase)).Value ?? 0;
            var code = (string)req.FirstOrDefault(p => p.Key.Equals("Code", StringComparison.OrdinalIgnoreCase)).Value;
            var time = (int?)req.FirstOrDefault(p => p.Key.Equals("Time", StringComparison.OrdinalIgnoreCase)).Value;
            var pos = c.Position();
            var cfg = EnabledConfigs(c.S, pos).FirstOrDefault(x => (int)x["ID"]! == idCfg);
            if (cfg == null) return Fail("CONFIG_NOT_ENABLED");
            if (c.S.Trips.Any(t => t.IDUser == u.ID && t.Complete == null)) return Fail("TRIP_ALREADY_ACTIVE");
            if (TripsLeftToday(c.S, u) <= 0) return Fail("NO_TRIPS_LEFT");
            if ((bool?)cfg["Code"] == true && (string.IsNullOrEmpty(code) || code.Length != 1 || !char.IsLetter(code[0]))) return Fail("CODE_REQUIRED");
            var notifyTo = (string)cfg["NotifyTo"] ?? "LINK";
            var followers = notifyTo switch
            {
                "LINK" => c.S.Links.Where(l => l.Status == "APPROVED" && l.UserIdFollowed?.ToString() == u.ID).Select(l => l.UserIDHead.ToString()).ToList(),
                "NEAR" => c.S.Users.Where(x => x.ID != u.ID && x.State == "ACTIVE" && x.Latitude != null && pos != null
                          && Store.DistanceKm(x.Latitude.Value, x.Longitude!.Value, pos.Value.Lat, pos.Value.Lon) <= 2).Select(x => x.ID).ToList(),
                _ => new List<string>()
            };
            if (notifyTo == "LINK" && followers.Count == 0) return Fail("NO_FOLLOWERS");
            var t = new TripRec
            {
                ID = c.S.NextTripId++, IDUser = u.ID, Code = string.IsNullOrEmpty(code) ? null : code.ToUpperInvariant(),
                RequestTime = time ?? (int?)cfg["RequestTime"] ?? 600, Config = ConfigOf(c.S, cfg, u)
            };
            t.DateNextConfirmation = t.Start.AddSeconds(t.RequestTime);
            var all = (string)cfg["NotifyWhen"] != "ERROR";
            foreach (var f in followers) t.Followers[f] = all ? "WARNED" : "PENDING";
            c.S.Trips.Add(t);
            AddPosition(c, t, "START", "lat", "lon");
            if (all)
                foreach (var f in followers.Select(c.S.UserById).Where(x => x != null))
                {
                    var text = c.S.Label("PUSH_MONITORING_REQUEST", f.Lang).Replace("@@USER@@", u.DisplayName);
                    c.S.Push(f, "MONITORING_ALL", c.S.Label("PUSH_MONITORING_REQUEST_TITLE", f.Lang), text, t.ID.ToString(), u.ID);
                }
            return TripOf(c.S, t, u);
        };
        d["UpdateMonitoring"] = c =>
        {
            CheckMissedAnswers(c.S);
            var u = c.User;
            if (u == null) return NotLogged();
            var req = c.Obj("upd") ?? c.Obj("updateMonitoring") ?? c.Obj("update");
            if (req == null) return Fail("TRIP_NOT_FOUND");
            JsonNode get(string k) => req.FirstOrDefault(p => p.Key.Equals(k, StringComparison.OrdinalIgnoreCase)).Value;
            var id = (int?)get("IDMonitoring") ?? 0;
            var t = c.S.Trips.FirstOrDefault(x => x.ID == id && x.IDUser == u.ID);
            if (t == null) return Fail("TRIP_NOT_FOUND");
            if (t.Complete != null) return Fail("TRIP_ENDED", TripOf(c.S, t, u));
            var tip = get("Tipology") is JsonValue v && v.TryGetValue<int>(out var n) ? n
                : (string)get("Tipology") switch { "UPDATEPOSITION" => 0, "ANSWER" => 1, "CLOSE" => 2, "ALARM" => 3, _ => -1 };
            var code = ((string)get("Code") ?? "").Trim().ToUpperInvariant();
            bool withCode = (bool?)t.Config["Code"] == true;
            bool codeOk = !withCode || code == t.Code;
            t.LastUpdate = DateTime.Now;
            switch (tip)
            {
                case 0:
                    AddPosition(c, t, "SIMPLE_TRAKING", "lat", "lon");
                    break;
                case 1:
                    AddPosition(c, t, codeOk ? "LETTER_OK" : "LETTER_WRONG", "lat", "lon");
                    t.Status = !withCode ? "ANSWER_OK" : codeOk ? "ANSWER_CODE_OK" : "ANSWER_CODE_WRONG";
                    t.DateLastAnswer = DateTime.Now;
                    t.DateNextConfirmation = (bool?)t.Config["Cyclic"] == true ? DateTime.Now.AddSeconds(t.RequestTime) : null;
                    if (!codeOk) TripAlarm(c.S, t, "PUSH_MONITORING_LETTERWRONG");
                    break;
                case 2:
                    AddPosition(c, t, codeOk ? "END" : "END_LETTER_WRONG", "lat", "lon");
                    t.Status = !withCode ? "END_OK" : codeOk ? "END_CODE_OK" : "END_CODE_WRONG";
                    t.Complete = DateTime.Now;
                    t.DateNextConfirmation = null;
                    if (!codeOk) TripAlarm(c.S, t, "PUSH_MONITORING_TRIPENDED_WRONG");
                    break;
                case 3:
                    AddPosition(c, t, "ALARM", "lat", "lon");
                    t.Status = "ALARM";
                    TripAlarm(c.S, t, "PUSH_MONITORING_ALARMUSER");
                    break;
                default:
                    return Fail("TIPOLOGY_NOT_VALID");
            }
            return TripOf(c.S, t, u);
        };
        TripRec visible(Call c, int id) => c.S.Trips.FirstOrDefault(t => t.ID == id && (t.IDUser == c.User.ID || t.Followers.ContainsKey(c.User.ID)));
        List<object> followed(Call c) => c.S.Trips
            .Where(t => t.Followers.TryGetValue(c.User.ID, out var st) && st == "ACTIVE" && (t.Complete == null || DateTime.Now - t.Complete < TimeSpan.FromHours(1)))
            .Select(t => TripOf(c.S, t, c.User)).ToList();
        d["GetMonitoringById"] = c =>
        {
            CheckMissedAnswers(c.S);
            if (c.User == null) return NotLogged();
            return visible(c, c.Int("idMonitoring")) is { } t ? TripOf(c.S, t, c.User) : Fail("TRIP_NOT_FOUND");
        };
        d["SetFollowMonitoring"] = c =>
        {
            if (c.User == null) return NotLogged();
            var t = visible(c, c.Int("idMonitoring"));
            if (t == null || !t.Followers.TryGetValue(c.User.ID, out var st) || st == "PENDING") return Fail("TRIP_NOT_FOUND");
            if (t.Complete == null) t.Followers[c.User.ID] = c.Bool("confirm") ? "ACTIVE" : "REFUSED";
            return followed(c);
        };
        d["GetFollowedMonitoring"] = c => { CheckMissedAnswers(c.S); return c.User == null ? NotLogged() : followed(c); };
        d["CloseFollowMonitoring"] = c =>
        {
            if (c.User == null) return NotLogged();
            var t = visible(c, c.Int("idMonitoring"));
            if (t == null || t.IDUser == c.User.ID) return Fail("TRIP_NOT_FOUND", false);
            t.Followers[c.User.ID] = "CLOSED";
            return true;
        };
        d["GetLastFollowerPosition"] = c =>
        {
            if (c.User == null) return NotLogged();
            var t = visible(c, c.Int("idMonitoring"));
            if (t == null || (t.IDUser != c.User.ID && t.Followers[c.User.ID] != "ACTIVE")) return Fail("TRIP_NOT_FOUND");
            if (t.Positions.Count == 0) return Fail("NO_POSITION");
            var p = t.Positions[^1];
            var place = c.S.NearestPlace(p.Lat, p.Lon);
            return new
            {
                ID = t.Positions.Count, IDMonitoring = t.ID, Longitude = (decimal)p.Lon, Latitude = (decimal)p.Lat, p.Date,
                Address = (string)p.Address?["Thoroughfare"] ?? place?.FormattedAddress, Administrative_area_level_1 = (string)p.Address?["AdminArea"] ?? place?.AdminArea,
                Administrative_area_level_2 = (string)p.Address?["SubAdminArea"] ?? place?.SubAdminArea, Administrative_area_level_3 = (string)p.Address?["Locality"] ?? place?.Locality,
                Locality = (string)p.Address?["Locality"] ?? place?.Locality, Country = (string)p.Address?["CountryName"] ?? place?.CountryName, TrackingInfo = p.Info
            };
        };
        d["GetActiveMonitoring"] = c =>
        {
            CheckMissedAnswers(c.S);
            if (c.User == null) return NotLogged();
            var own = c.S.Trips.FirstOrDefault(t => t.IDUser == c.User.ID && t.Complete == null);
            return new { Monitoring = own == null ? null : TripOf(c.S, own, c.User), FollowedMonitoring = followed(c) };
        };
    }
}
