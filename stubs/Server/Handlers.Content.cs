// Stand-in for the app's backend server: handlers for notifications and communications, webinars and information
// pills, modules (zone trial, Stripe checkout, vouchers, iOS in-app), events, service requests, gaming points and
// invitations, onboarding steps and the cyber-emergency e-mail.
using System.Text.Json.Nodes;

namespace Crowd.Alerting.Server;

public static partial class Handlers
{
    static List<JsonObject> SeedList(Store s, string name) => ((s.Seed[name] as JsonArray) ?? new JsonArray()).Select(x => x!.AsObject()).ToList();

    static bool Owns(UserRec u, ModuleSeed m, out Subscription sub)
    {
        sub = null;
        if (u == null || !u.Subscriptions.TryGetValue(m.ID, out var s)) return false;
        if (!s.Active || s.EndDate <= DateTime.Now) return false;
        sub = s;
        return true;
    }

    static object ModuleOf(Call c, ModuleSeed m)
    {
        var u = c.User;
        var owned = Owns(u, m, out var sub);
        return new
        {
            m.ID, m.Name, m.Title, m.ModuleDescription, m.ModuleVoucherPoweredBy, m.PriceDescription, m.Currency, m.UnitAmountDecimal,
            TrialEnabled = m.TrialEnabled && u != null && !u.TrialsUsed.Contains(m.ID) && !owned,
            m.IdsGroupEnableTrialForUserInZone, BuyedForUser = owned, BuyedWithVoucher = false,
            IsBuyedWithGaming = (bool?)(owned && sub.How == "GAMING"),
            State = owned ? (sub.How.StartsWith("TRIAL") ? "TRIAL" : "ACTIVE") : "NOT_ACTIVE",
            StartDate = owned ? sub.StartDate : (DateTime?)null, EndDate = owned ? sub.EndDate : (DateTime?)null
        };
    }

    /// <summary>Module names the caller may use here: bought (or trial) by the user, or offered by a zone they are in.</summary>
    static HashSet<string> ActiveModuleNames(Call c, List<GroupSeed> groups)
    {
        var set = new HashSet<string>(groups.SelectMany(g => g.Modules));
        foreach (var m in c.S.Modules) if (Owns(c.User, m, out _)) set.Add(m.Name);
        return set;
    }

    static bool ModuleUsable(Call c, int idModule)
    {
        var m = c.S.Modules.FirstOrDefault(x => x.ID == idModule);
        if (m == null) return false;
        var pos = c.Position();
        return ActiveModuleNames(c, pos == null ? new() : c.S.GroupsAt(pos.Value.Lat, pos.Value.Lon)).Contains(m.Name);
    }

    static EventRec CurrentEvent(Store s, List<GroupSeed> groups) =>
        s.Events.FirstOrDefault(e => e.Enable && DateTime.Today >= e.DateFrom.Date && DateTime.Today <= e.DateTo.Date && groups.Any(g => g.ID == e.GroupID));

    static object NotificationOf(NotificationRec n) => new
    {
        n.ID, n.Typology, n.IdObject, n.Title, n.Description,
        DescriptionCutted = n.Description == null ? null : n.Description.Length > 100 ? n.Description.Substring(0, 97) + "..." : n.Description,
        n.Date, n.IsView, n.CommunicationTypology, n.CommunicationTypologyIcon, n.CommunicationAttachment
    };

    static object WebinarOf(UserRec u, JsonObject w) => new
    {
        IDWebinar = (int)w["IDWebinar"]!, Uid = (string)w["Uid"], IdModule = (int?)w["IdModule"], Title = (string)w["Title"],
        Description = (string)w["Description"], VideoUrl = (string)w["VideoUrl"],
        WebinarDate = (DateTime?)DateTime.Today.AddDays(-((int?)w["DaysAgo"] ?? 0)),
        AlreadyViewed = u != null && u.WebinarsViewed.Contains((int)w["IDWebinar"]!)
    };

    static object RequestOf(Store s, RequestServiceRec r, UserRec viewer)
    {
        var isOperator = IsOperator(s, r, viewer);
        var requester = s.UserById(r.IDUser);
        return new
        {
            r.ID, r.UID, TitleGroupService = r.Service.Name, r.InsertDate, r.StatusKey, Username = requester?.DisplayName,
            Phone = requester?.Phone, r.Note, ComposedAddress = r.Address, Latitude = (decimal)r.Latitude, Longitude = (decimal)r.Longitude,
            Comments = r.Comments.Select(x => new { NameUser = x.Name, InsertDate = x.Date, x.Note }).ToList(),
            ActionAvailable = isOperator ? ActionsFor(s, r.StatusKey, viewer.Lang) : new List<JsonNode>()
        };
    }

    static List<JsonNode> ActionsFor(Store s, string status, string lang = null) =>
        (s.Seed["RequestServiceFlow"]?[status] as JsonArray ?? new JsonArray()).Select(a =>
        {
            var copy = a!.DeepClone();
            // The choices of a combo field come with their names in the viewer's language.
            if (lang != null)
                foreach (var f in (copy["Additional"] as JsonArray) ?? new JsonArray())
                    foreach (var v in (f!["KeyComboValues"] as JsonArray) ?? new JsonArray())
                        v!["Name"] = s.Label((string)v["Name"], lang);
            return copy;
        }).ToList();

    static bool IsOperator(Store s, RequestServiceRec r, UserRec u) => u != null &&
        (r.Service.Operators.Any(p => Store.PhoneDigits(p) == Store.PhoneDigits(u.Phone)) ||
         (r.Service.Operators.Count == 0 && u.Certified?.IDGroup == r.Group.ID));

    static void Content(Dictionary<string, Handler> d)
    {
        // Notifications.
        d["GetNotificationPaged"] = c =>
        {
            var typ = c.Str("typology") ?? "COMMUNICATION";
            var mine = c.User == null ? new List<NotificationRec>() : c.S.Notifications
                .Where(n => n.IDUser == c.User.ID && (typ == "ALERT" ? n.Typology == "ALERT" : n.Typology != "ALERT"))
                .OrderByDescending(n => n.Date).ToList();
            var page = int.TryParse(c.S.Param("NOTIFICATION_PAGE_SIZE"), out var ps) ? ps : 10;
            return new { NotificationList = mine.Skip(Math.Max(0, c.Int("nJumpElement"))).Take(page).Select(NotificationOf).ToList(), Total = (int?)mine.Count };
        };
        d["GetNotificationNumberNotView"] = c => c.User == null ? 0 : c.S.Notifications.Count(n => n.IDUser == c.User.ID && !n.IsView);
        Handler viewed(bool alerts) => c =>
        {
            if (c.User == null) return NotLogged();
            foreach (var n in c.S.Notifications.Where(n => n.IDUser == c.User.ID && (n.Typology == "ALERT") == alerts)) n.IsView = true;
            return true;
        };
        d["SetAlertNotificationViewed"] = viewed(true);
        d["SetOtherNotificationViewed"] = viewed(false);
        d["GetCommunicationById"] = c =>
        {
            var id = c.Guid("idCommunication");
            var com = SeedList(c.S, "Communications").FirstOrDefault(x => Guid.Parse((string)x["ID"]!) == id);
            if (com == null) return Fail("COMMUNICATION_NOT_FOUND");
            var n = c.User == null ? null : c.S.Notifications.FirstOrDefault(x => x.IDUser == c.User.ID && x.IdObject == id);
            if (n != null) n.IsView = true;
            return NotificationOf(n ?? new NotificationRec
            {
                ID = id.Value, IdObject = id.Value, Typology = (string)com["Typology"] ?? "COMMUNICATION", Title = (string)com["Title"],
                Description = (string)com["Description"], CommunicationTypology = (string)com["CommunicationTypology"],
                CommunicationTypologyIcon = (string)com["CommunicationTypologyIcon"], CommunicationAttachment = (string)com["CommunicationAttachment"],
                Date = DateTime.Now.AddDays(-((int?)com["DaysAgo"] ?? 1))
            });
        };

        // Webinars and information pills: the module's content for users who may use the module.
        // A webinar with no module (the free promo video) is open to everyone.
        d["GetWebinarByUid"] = c => SeedList(c.S, "Webinars").FirstOrDefault(w => (string)w["Uid"] == c.Str("uid")) is not { } w ? Fail("WEBINAR_NOT_FOUND")
            : (int?)w["IdModule"] is int id && !ModuleUsable(c, id) ? Fail("MODULE_NOT_ACTIVE") : WebinarOf(c.User, w);
        d["GetAllWebinarVideo"] = c =>
        {
            var id = c.Int("idModule");
            if (!ModuleUsable(c, id)) return Fail("MODULE_NOT_ACTIVE");
            return SeedList(c.S, "Webinars").Where(w => (int?)w["IdModule"] == id).Select(w => WebinarOf(c.User, w)).ToList();
        };
        d["SetWebinarViewed"] = c =>
        {
            if (c.User == null) return NotLogged();
            var id = c.Int("IdWebinar");
            if (!SeedList(c.S, "Webinars").Any(w => (int)w["IDWebinar"]! == id)) return Fail("WEBINAR_NOT_FOUND", false);
            if (c.User.WebinarsViewed.Add(id)) c.User.Points += int.TryParse(c.S.Param("GAME_POINTS_WEBINAR"), out var p) ? p : 5;
            return true;
        };
        d["GetAllInformationPill"] = c =>
        {
            var id = c.Int("idModule");
            if (!ModuleUsable(c, id)) return Fail("MODULE_NOT_ACTIVE");
            return SeedList(c.S, "InformationPills").Where(p => (int?)p["IdModule"] == id).Select(p =>
            {
                var o = p.DeepClone().AsObject();
                o["CommunicationDate"] = DateTime.Today.AddDays(-((int?)p["DaysAgo"] ?? 0));
                o.Remove("DaysAgo");
                return o;
            }).ToList();
        };
        d["GetAllOnboardingStep"] = c => c.S.Seed["Onboarding"]!.DeepClone();

        // Modules.
        d["GetActiveModule"] = c => c.User == null ? NotLogged() : c.S.Modules.Select(m => ModuleOf(c, m)).ToList();
        d["SubscribeToTrialModuleForZone"] = c =>
        {
            var u = c.User;
            if (u == null) return NotLogged();
            var m = c.S.Modules.FirstOrDefault(x => x.ID == c.Int("IdModule"));
            if (m == null) return Fail("MODULE_NOT_FOUND", false);
            if (u.TrialsUsed.Contains(m.ID)) return Fail("TRIAL_ALREADY_USED", false);
            if (Owns(u, m, out _)) return Fail("MODULE_ALREADY_ACTIVE", false);
            var pos = c.Position();
            var here = pos == null ? new List<GroupSeed>() : c.S.GroupsAt(pos.Value.Lat, pos.Value.Lon);
            if (!here.Any(g => m.IdsGroupEnableTrialForUserInZone.Contains(g.ID))) return Fail("NOT_IN_TRIAL_ZONE", false);
            u.TrialsUsed.Add(m.ID);
            u.Subscriptions[m.ID] = new Subscription { IdModule = m.ID, How = "TRIAL_ZONE", StartDate = DateTime.Now, EndDate = DateTime.Now.AddDays(m.TrialDays) };
            return true;
        };
        d["CreateStripeSession"] = c =>
        {
            var u = c.User;
            if (u == null) return NotLogged();
            var m = c.S.Modules.FirstOrDefault(x => x.ID == c.Int("IdModule"));
            if (m == null || m.UnitAmountDecimal == null) return Fail("MODULE_NOT_FOR_SALE");
            if (Owns(u, m, out var sub) && !sub.How.StartsWith("TRIAL")) return Fail("MODULE_ALREADY_ACTIVE");
            var trial = c.Bool("TrialPeriod");
            if (trial && (!m.TrialEnabled || u.TrialsUsed.Contains(m.ID))) return Fail("TRIAL_ALREADY_USED");
            var id = "cs_" + Guid.NewGuid().ToString("N");
            c.S.StripeSessions[id] = (u.ID, m.ID, trial, DateTime.Now);
            return id;
        };
        d["UnsubscribeStripe"] = c =>
        {
            var u = c.User;
            if (u == null) return NotLogged();
            var m = c.S.Modules.FirstOrDefault(x => x.ID == c.Int("IdModule"));
            if (m == null || !Owns(u, m, out var sub) || sub.How != "STRIPE") return Fail("NO_STRIPE_SUBSCRIPTION", false);
            sub.Active = false;
            return true;
        };
        // No voucher exists on this server, so every code is refused as not found.
        d["SubscribeWithCode"] = c => c.User == null ? Fail("031", false) : Fail("032", false);
        // iOS in-app purchases cannot be verified here: refused.
        d["SubscribeInAppIOS"] = c => Fail("IOS_INAPP_NOT_SUPPORTED", false);
        d["UnsubscribeInAppIOS"] = c => Fail("IOS_INAPP_NOT_SUPPORTED", false);

        // Events.
        d["GetAllEvents"] = c => c.S.Events.Where(e => e.Enable && DateTime.Today <= e.DateTo.Date).ToList();
        d["UpdateCount"] = c =>
        {
            if (c.User == null) return NotLogged();
            var e = c.S.Events.FirstOrDefault(x => x.ID == c.Int("IdEvent"));
            if (e == null) return Fail("EVENT_NOT_FOUND");
            var add = c.Int("ValueToAdd");
            if (add < -1 || add > 1) return Fail("VALUE_NOT_VALID", e);
            if (!e.Enable || DateTime.Today < e.DateFrom.Date || DateTime.Today > e.DateTo.Date) return Fail("EVENT_NOT_ACTIVE", e);
            var next = e.CurrentCount + add;
            if (next < 0) return Fail("COUNT_LIMIT", e);
            e.CurrentCount = next;
            if (add != 0) e.LastUpdateCount = DateTime.Now;
            return e;
        };

        // Service requests to the groups' operators.
        d["SendRequestService"] = c =>
        {
            var u = c.User;
            if (u == null) return NotLogged();
            var pos = c.Position();
            if (pos == null) return Fail("NO_POSITION", false);
            var id = c.Int("IdGroupService");
            var g = c.S.GroupsAt(pos.Value.Lat, pos.Value.Lon).FirstOrDefault(x => x.Services.Any(s => s.ID == id));
            if (g == null) return Fail("SERVICE_NOT_AVAILABLE", false);
            var note = (c.Str("Note") ?? "").Trim();
            if (note.Length == 0) return Fail("NOTE_EMPTY", false);
            var r = new RequestServiceRec
            {
                ID = c.S.NextRequestId++, IDUser = u.ID, Note = note, Service = g.Services.First(s => s.ID == id), Group = g,
                Latitude = pos.Value.Lat, Longitude = pos.Value.Lon, Address = u.LastAddress ?? c.S.NearestPlace(pos.Value.Lat, pos.Value.Lon)?.FormattedAddress
            };
            c.S.RequestServices.Add(r);
            foreach (var op in c.S.Users.Where(x => x.ID != u.ID && x.State == "ACTIVE" && IsOperator(c.S, r, x)))
            {
                var title = c.S.Label("PUSH_REQUESTSERVICE_TITLE", op.Lang);
                var body = $"{r.Service.Name}: {note}";
                c.S.Notify(op, "REQUESTSERVICE", title, body, r.UID);
                c.S.Push(op, "REQUESTSERVICE", title, body, r.UID.ToString(), u.ID);
            }
            return true;
        };
        d["GetRequestService"] = c =>
        {
            if (c.User == null) return NotLogged();
            var uid = c.Guid("idRequestService");
            var r = c.S.RequestServices.FirstOrDefault(x => x.UID == uid);
            if (r == null || (r.IDUser != c.User.ID && !IsOperator(c.S, r, c.User))) return Fail("REQUEST_NOT_FOUND");
            return RequestOf(c.S, r, c.User);
        };
        d["ChangeStatus"] = c =>
        {
            if (c.User == null) return NotLogged();
            var r = c.S.RequestServices.FirstOrDefault(x => x.ID == c.Int("IdRequestService"));
            if (r == null || !IsOperator(c.S, r, c.User)) return Fail("REQUEST_NOT_FOUND", false);
            var action = ActionsFor(c.S, r.StatusKey).FirstOrDefault(a => (string)a["ActionKey"] == c.Str("Action"));
            if (action == null) return Fail("ACTION_NOT_AVAILABLE", false);
            var values = new Dictionary<string, string>();
            if (c.El("AdditionalValues") is { ValueKind: System.Text.Json.JsonValueKind.Array } arr)
                foreach (var kv in arr.EnumerateArray())
                {
                    string k = null, v = null;
                    foreach (var p in kv.EnumerateObject())
                    {
                        if (p.Name.Equals("ID", StringComparison.OrdinalIgnoreCase)) k = p.Value.ToString();
                        if (p.Name.Equals("Name", StringComparison.OrdinalIgnoreCase)) v = p.Value.ToString();
                    }
                    if (k != null) values[k] = v;
                }
            foreach (var a in (action["Additional"] as JsonArray) ?? new JsonArray())
            {
                var key = (string)a!["Key"];
                values.TryGetValue(key!, out var v);
                if ((bool?)a["MandatoryField"] == true && string.IsNullOrWhiteSpace(v)) return Fail("MANDATORY_FIELD_MISSING", false);
                if ((int?)a["MaxChar"] is int max && max > 0 && v != null && v.Length > max) return Fail("FIELD_TOO_LONG", false);
            }
            r.StatusKey = (string)action["NextStatus"];
            // A combo's value is the id of its choice: the comment gets the choice's name.
            string text(string key, string v) => (action["Additional"] as JsonArray)?.FirstOrDefault(a => (string)a!["Key"] == key)?["KeyComboValues"] is JsonArray choices
                && choices.FirstOrDefault(o => o!["ID"]?.ToString() == v) is { } choice ? c.S.Label((string)choice["Name"], c.Lang) : v;
            var note = string.Join("\n", values.Where(x => !string.IsNullOrWhiteSpace(x.Value)).Select(x => $"{c.S.Label("RS_" + x.Key, c.Lang)}: {text(x.Key, x.Value)}"));
            r.Comments.Add((c.User.DisplayName, DateTime.Now, string.IsNullOrEmpty(note) ? c.S.Label(r.StatusKey, c.Lang) : note));
            if (c.S.UserById(r.IDUser) is { } req)
            {
                var title = c.S.Label("PUSH_REQUESTSERVICE_TITLE", req.Lang);
                var body = $"{r.Service.Name}: {c.S.Label(r.StatusKey, req.Lang)}";
                c.S.Notify(req, "REQUESTSERVICE", title, body, r.UID);
                c.S.Push(req, "REQUESTSERVICE", title, body, r.UID.ToString(), c.User.ID);
            }
            return true;
        };

        // Gaming.
        d["GameGetMyInfo"] = c =>
        {
            var u = c.User;
            if (u == null) return NotLogged();
            return new
            {
                u.Points,
                Catalogs = SeedList(c.S, "Catalog").Select(x => new
                {
                    ID = (int)x["ID"]!, Title = (string)x["Title"], Points = (int)x["Points"]!, Typology = (string)x["Typology"],
                    IdModule = (int?)x["IdModule"], CanBeBuyed = u.Points >= (int)x["Points"]! && !u.AwardsCollected.Contains((int)x["ID"]!)
                }).ToList()
            };
        };
        d["GameCollectAward"] = c =>
        {
            var u = c.User;
            if (u == null) return Fail("NOUSER", false);
            var item = SeedList(c.S, "Catalog").FirstOrDefault(x => (int)x["ID"]! == c.Int("idAward"));
            if (item == null) return Fail("NOTFOUND", false);
            if (u.AwardsCollected.Contains((int)item["ID"]!)) return Fail("ALREADYCOLLECTED", false);
            var cost = (int)item["Points"]!;
            if (u.Points < cost) return Fail("NOPOINTS", false);
            u.Points -= cost;
            u.AwardsCollected.Add((int)item["ID"]!);
            if ((string)item["Typology"] == "Module" && (int?)item["IdModule"] is int mid)
            {
                var days = (int?)item["Days"] ?? 30;
                var start = u.Subscriptions.TryGetValue(mid, out var s) && s.Active && s.EndDate > DateTime.Now ? s.EndDate : DateTime.Now;
                u.Subscriptions[mid] = new Subscription { IdModule = mid, How = "GAMING", StartDate = DateTime.Now, EndDate = start.AddDays(days) };
            }
            return true;
        };
        d["GameCreateInvitationCode"] = c =>
        {
            var u = c.User;
            if (u == null) return NotLogged();
            u.InvitationCode ??= Guid.NewGuid();
            var baseUrl = c.S.Param("INVITATION_LINK_BASE") ?? "";
            return new { InvitationLink = baseUrl.TrimEnd('/') + "/" + u.InvitationCode, InvitationCode = u.InvitationCode.Value };
        };
        d["UseInvitationCode"] = c =>
        {
            var u = c.User;
            if (u == null) return NotLogged();
            var code = c.Str("invitationCode");
            var inviter = Guid.TryParse(code, out var g) ? c.S.Users.FirstOrDefault(x => x.InvitationCode == g && x.State == "ACTIVE") : null;
            if (inviter == null) return Fail("INVITATION_NOT_FOUND", false);
            if (inviter.ID == u.ID) return Fail("SAME_USER", false);
            if (u.InvitationUsed) return Fail("INVITATION_ALREADY_USED", false);
            u.InvitationUsed = true;
            var pts = int.TryParse(c.S.Param("GAME_POINTS_INVITATION"), out var p) ? p : 50;
            u.Points += pts;
            inviter.Points += pts;
            var text = c.S.Label("PUSH_GAME_INVITATION", inviter.Lang).Replace("@@USER@@", u.DisplayName).Replace("@@POINTS@@", pts.ToString());
            c.S.Notify(inviter, "GAME", c.S.Label("PUSH_GAME_TITLE", inviter.Lang), text, Guid.Empty);
            c.S.Push(inviter, "GAME", c.S.Label("PUSH_GAME_TITLE", inviter.Lang), text, "", u.ID);
            return true;
        };

        d["SendEmailEmergencyService"] = c =>
        {
            string name = c.Str("Name"), surname = c.Str("Surname"), email = c.Str("Email"), role = c.Str("Role");
            if (new[] { name, surname, email, role }.Any(string.IsNullOrWhiteSpace)) return Fail("MANDATORY_FIELD_MISSING", false);
            if (!System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return Fail("EMAIL_NOT_VALID", false);
            c.S.Mails.Add(new JsonObject
            {
                ["To"] = c.S.Param("CYBER_EMERGENCY_EMAIL"), ["From"] = email, ["Subject"] = "Cyber emergency service request",
                ["Body"] = $"{name} {surname} ({role}), {email}; app user {c.User?.Phone}"
            });
            return true;
        };
    }
}
