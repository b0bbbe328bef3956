using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Android.App;
using Crowd.Alerting.Server;
using Stubs.Device;
using Xunit;
using static Crowd.Alerting.Tests.TestServer;

namespace Crowd.Alerting.Tests
{
    /// <summary>Trusted contacts (SafeNet links), the user's own trips, following a trip, location tracking and
    /// the foreground service that keeps a trip alive.</summary>
    public class SafeNetTripTests
    {
        const string Lat = "45.6983", Lon = "9.6773"; // Bergamo, where the trip functions are enabled

        // ---- trusted contacts ----

        [Fact]
        public void TrustedContactIsAddedByNumberAndApprovedFromThePush()
        {
            var (head, headDir) = (NewUser("hd"), NewDir());
            using (Open(head, headDir)) { } // the contact's phone: signed in, so the request can reach it
            var me = NewUser("me");
            using (var phone = Open(me))
            {
                OpenLinksFromTheTripStart(phone, "Follow me");
                phone.Tap("Add a contact");
                AddNumber(phone, head.Phone.Substring(3));
                Assert.Contains("The contact could not be added.", phone.Screen); // no international prefix
                AddNumber(phone, me.Phone);
                Assert.Contains("You cannot add yourself.", phone.Screen);
                AddNumber(phone, "+39000111222");
                Assert.Contains("No user with this phone number.", phone.Screen);
                AddNumber(phone, head.Phone);
                Assert.True(phone.WaitFor(head.UserName), phone.Screen);
                Assert.Equal("WAITING_APPROVAL", LinkBetween(me, head)?.Status);
                phone.Tap("Add a contact");
                AddNumber(phone, head.Phone);
                Assert.Contains("You are already linked to this user.", phone.Screen);
            }
            using (var phone = new TestPhone(headDir))
            {
                Assert.True(phone.WaitFor("Trusted contact request", 15), phone.Screen);
                Assert.Contains("me (" + me.Phone + ")", phone.Screen);
                Assert.DoesNotContain("asks you to follow", phone.Screen); // the popup's own sentence follows the requester
                phone.Tap("button \"Yes\"");
                Assert.True(Until(() => LinkBetween(me, head)?.Status == "APPROVED"));
            }
        }

        [Fact]
        public void TrustedContactIsPickedFromThePhoneContactsAndRemoved()
        {
            var head = NewUser("friend");
            lock (TestServer.Store.Sync) head.Phone = "+44" + head.Phone.Substring(3);
            var me = NewUser("picker");
            using var phone = Open(me);
            phone.Do($"contact Friend Rossi {head.Phone.Substring(3)}"); // saved without prefix: the language's (en-GB) is added
            OpenLinksFromTheTripStart(phone, "Follow me");
            phone.Tap("Add a contact");
            TapLast(phone, "] image");
            phone.AssertOn("ContactListPage");
            phone.Tap("Friend Rossi");
            phone.Tap("button \"Add\"");
            Assert.True(phone.WaitFor(head.Phone), phone.Screen);
            Assert.NotNull(LinkBetween(me, head));
            phone.Tap("elimina");
            phone.Tap("\"Yes\"");
            Assert.True(Until(() => LinkBetween(me, head) == null));
            Assert.DoesNotContain(head.Phone, phone.Screen);
        }

        [Fact]
        public void RequestIsRefusedFromTheLinksPage()
        {
            var asker = NewUser("asker");
            var me = NewUser("refuser");
            var link = Link(asker, me, "WAITING_APPROVAL");
            using var phone = Open(me);
            OpenLinksFromTheTripStart(phone, "Follow me");
            Assert.Contains(asker.UserName, phone.Screen);
            phone.Tap("Approve");
            Assert.Contains(asker.UserName + "  wants you as a trusted contact", phone.Screen);
            phone.Tap("button \"Refuse\"");
            Assert.True(Until(() => link.Status == "NOT_APPROVED"), link.Status);
        }

        [Fact]
        public void CertifiedUserAddsAndRemovesTripTypes()
        {
            var me = NewUser("cert");
            lock (TestServer.Store.Sync)
                { me.Certified = new CertifiedRec { Role = "CERT_ROLE_VOLUNTEER", IDGroup = TestServer.Store.Groups.First().ID }; me.CertificationFlag = 1; }
            using var phone = Open(me);
            OpenLinksFromTheTripStart(phone, "Follow me");
            Assert.True(phone.WaitFor("Trip types"), phone.Screen);
            phone.Tap("button \"Add\"");
            phone.Type("\"Minutes\"", "12");
            TapLast(phone, "button \"Add\"");
            Assert.DoesNotContain(TestServer.Store.Typologies, t => t.IdUser == me.ID); // a name is required
            phone.Type("\"Name\"", "School run");
            phone.Type("\"Minutes\"", "1.5");
            TapLast(phone, "button \"Add\"");
            Assert.DoesNotContain(AndroidDevice.UnhandledErrors, e => true); // not a crash but a refusal
            Assert.DoesNotContain(TestServer.Store.Typologies, t => t.IdUser == me.ID);
            phone.Type("\"Minutes\"", "12");
            TapLast(phone, "button \"Add\"");
            Assert.True(phone.WaitFor("School run"), phone.Screen);
            var type = TestServer.Store.Typologies.Single(t => t.IdUser == me.ID);
            Assert.Equal(720, type.RequestTime);
            TapLast(phone, "elimina");
            phone.Tap("\"Yes\"");
            Assert.True(Until(() => !TestServer.Store.Typologies.Contains(type)));
        }

        // ---- my trip ----

        [Fact]
        public void TripWithLetterIsAnsweredAndClosedWhileTheServiceRuns()
        {
            var me = NewUser("walker");
            var follower = NewUser("watcher");
            Link(me, follower, "APPROVED");
            var token = Device(follower);
            using var quick = QuickCheckIns(5, 60);
            using var phone = Open(me);
            StartTrip(phone, "Follow me +", letter: "K");
            var trip = TestServer.Store.Trips.Single(t => t.IDUser == me.ID);
            Assert.Equal("K", trip.Code);
            Assert.Contains(AndroidDevice.RunningServices, s => s.GetType().Name == "LocationService");
            Assert.Contains(AndroidDevice.Tray, n => n.Ongoing && n.Title == "Trip in progress"); // a foreground service

            Assert.True(phone.WaitFor("tap \"K\"", 20), phone.Screen); // the check-in: the letter among others
            phone.Do("wait 2");
            Assert.True(Regex.IsMatch(phone.Screen, @"(?m)^\s*5\d\s*$"), phone.Screen); // the seconds left of the 60 to answer
            phone.Tap("tap \"K\"");
            Assert.True(Until(() => trip.Status == "ANSWER_CODE_OK"), trip.Status);
            Assert.Empty(Pushes(token)); // followers hear only of errors on this trip

            phone.Tap("End trip");
            var wrong = Regex.Match(phone.Screen, @"tap ""([A-JL-Z])""").Value;
            TapLast(phone, wrong);
            Assert.True(Until(() => trip.Complete != null), trip.Status);
            Assert.Equal("END_CODE_WRONG", trip.Status);
            Assert.Contains(Pushes(token), p => p["alerttype"] == "MONITORING_ERROR");
            phone.AssertOn("NewMapPage");
            Assert.True(Until(() => !AndroidDevice.RunningServices.Any()));
            Assert.DoesNotContain(AndroidDevice.Tray, n => n.Ongoing);
        }

        [Fact]
        public void CheckInWithoutLetterIsAnsweredIAmFine()
        {
            var me = NewUser("fine");
            var follower = NewUser("finefriend");
            Link(me, follower, "APPROVED");
            var token = Device(follower);
            using var quick = QuickCheckIns(3, 60, config: 7);
            using var phone = Open(me);
            StartTrip(phone, "Follow me", letter: null);
            Assert.Contains(Pushes(token), p => p["alerttype"] == "MONITORING_ALL"); // this trip asks the followers at once
            Assert.True(phone.WaitFor("I am fine", 15), phone.Screen);
            phone.Tap("I am fine");
            var trip = TestServer.Store.Trips.Single(t => t.IDUser == me.ID);
            Assert.True(Until(() => trip.Complete != null), trip.Status); // a trip that is not cyclic ends with the answer
            Assert.Equal("END_OK", trip.Status);
        }

        [Fact]
        public void SetupAsksForTheLetterAndTheAlarmWarnsTheFollowers()
        {
            var me = NewUser("alarmer");
            var follower = NewUser("guard");
            Link(me, follower, "APPROVED");
            var token = Device(follower);
            using var phone = Open(me);
            StartTrip(phone, "Follow me +", letter: null);
            Assert.Contains("Please complete the trip settings.", phone.Screen);
            Assert.Empty(TestServer.Store.Trips.Where(t => t.IDUser == me.ID));
            phone.Tap("tap \"B\"");
            phone.Tap("Start");
            phone.AssertOn("MonitoringFunctionPage");
            var trip = TestServer.Store.Trips.Single(t => t.IDUser == me.ID);
            lock (TestServer.Store.Sync) TestServer.Store.Trips.Remove(trip); // the server can't find the trip: the alarm is not sent
            phone.Tap("Send alarm");
            Assert.True(phone.WaitFor("The alarm could not be sent."), phone.Screen);
            phone.Do("wait 4");
            phone.AssertOn("MonitoringFunctionPage"); // still open to send it again
            lock (TestServer.Store.Sync) TestServer.Store.Trips.Add(trip);
            phone.Tap("Send alarm");
            Assert.True(phone.WaitFor("Your contacts have been warned."), phone.Screen);
            Assert.True(Until(() => trip.Status == "ALARM"), trip.Status);
            Assert.Contains(Pushes(token), p => p["alerttype"] == "MONITORING_ERROR" && p["idobject"] == trip.ID.ToString());
        }

        [Fact]
        public void AnAlarmPushOpenedFromTheTrayPutsTheOwnTripInAlarm()
        {
            var me = NewUser("owner");
            Link(me, NewUser("keeper"), "APPROVED");
            using var phone = Open(me);
            StartTrip(phone, "Follow me +", letter: "K");
            var trip = TestServer.Store.Trips.Single(t => t.IDUser == me.ID);
            Assert.DoesNotContain("Letter not confirmed", phone.Screen);
            phone.Do("sleep");
            phone.Do($"push alerttype=MONITORING_ALERT idobject={trip.ID} iduser={me.ID} title=Trip body=No answer");
            phone.Do("open");
            Assert.True(phone.WaitFor("Letter not confirmed"), phone.Screen);
            phone.AssertOn("MonitoringFunctionPage");
            Assert.Contains("tap \"K\"", phone.Screen); // the letters stay to answer with
        }

        [Fact]
        public void MissedCheckInIsShownAndTheServerMarksIt()
        {
            var me = NewUser("sleeper");
            var follower = NewUser("waker");
            Link(me, follower, "APPROVED");
            var token = Device(follower);
            using var quick = QuickCheckIns(3, 3);
            using var phone = Open(me);
            StartTrip(phone, "Follow me +", letter: "M");
            var trip = TestServer.Store.Trips.Single(t => t.IDUser == me.ID);
            Assert.True(phone.WaitFor("tap \"M\"", 20), phone.Screen);
            Assert.True(Until(() => trip.Status == "MISSING_RESPONSE", 30), trip.Status);
            Assert.Contains(Pushes(token), p => p["alerttype"] == "MONITORING_ERROR");
        }

        [Fact]
        public void RunningTripIsResumedAtTheNextStart()
        {
            var me = NewUser("resumer");
            Link(me, NewUser("resfriend"), "APPROVED");
            var dir = NewDir();
            using (var phone = Open(me, dir))
                StartTrip(phone, "Follow me", letter: null);
            var trip = TestServer.Store.Trips.Single(t => t.IDUser == me.ID);
            lock (TestServer.Store.Sync) trip.DateNextConfirmation = DateTime.Now.AddSeconds(-10); // the check-in fell due while the app was closed
            using (var phone = new TestPhone(dir))
            {
                phone.AssertOn("MonitoringFunctionPage");
                Assert.True(phone.WaitFor("Not confirmed"), phone.Screen);
                Assert.DoesNotContain("Next check-in in", phone.Screen);
                Assert.Contains(AndroidDevice.RunningServices, s => s.GetType().Name == "LocationService");
                phone.Tap("End trip");
                Assert.True(Until(() => trip.Complete != null));
            }
        }

        // ---- following a trip ----

        [Fact]
        public void FollowerAcceptsSeesTheAlarmAndStopsFollowing()
        {
            var walker = NewUser("anna2");
            var me = NewUser("bruno2");
            Link(walker, me, "APPROVED");
            var dir = NewDir();
            using (Open(me, dir)) { }
            var tripId = (int)Call(walker, "CreateMonitoring", new JsonObject { ["configuration"] = new JsonObject { ["IDMonitoringConfig"] = 7, ["Time"] = 900 }, ["lat"] = Lat, ["lon"] = Lon })["ID"]!;
            var trip = TestServer.Store.Trips.Single(t => t.ID == tripId);
            using var phone = new TestPhone(dir);
            Assert.True(phone.WaitFor("anna2 started a trip", 15), phone.Screen);
            phone.Tap("button \"Yes\"");
            phone.AssertOn("MonitoringFollowerPage");
            Assert.Contains("You are following  anna2", phone.Screen);
            Assert.Equal("ACTIVE", trip.Followers[me.ID]);
            Assert.Contains(AndroidDevice.RunningServices, s => s.GetType().Name == "LocationService");

            Call(walker, "UpdateMonitoring", new JsonObject { ["updateMonitoring"] = new JsonObject { ["IDMonitoring"] = tripId, ["Tipology"] = 3 }, ["lat"] = "45.7", ["lon"] = "9.67" });
            Assert.True(phone.WaitFor("Alarm sent by the user", 15), phone.Screen);
            phone.Tap("View position");
            Assert.True(Until(() => DeviceState.OpenedUris.Any(u => u.Contains("45.7,9.67"))), string.Join(",", DeviceState.OpenedUris));
            phone.Tap("Stop following");
            Assert.True(Until(() => trip.Followers[me.ID] == "CLOSED"));
            phone.AssertOn("NewMapPage");
            Assert.True(Until(() => !AndroidDevice.RunningServices.Any()));
        }

        // ---- location ----

        [Fact]
        public void PositionWhileOpenMovesThePinAndShowsWhatIsAvailableThere()
        {
            var me = NewUser("mover");
            using var phone = Open(me, gps: false);
            phone.Do($"gps {Lat} {Lon}");
            Assert.True(phone.WaitFor("Follow me +"), phone.Screen);
            Assert.Contains($"pin \"Your position\" ({Lat}, {Lon})", phone.Screen);
            Assert.Contains("Monitored area  Comune di Bergamo", phone.Screen);
            Assert.Contains("Local police", phone.Screen);
            Assert.DoesNotContain("Searching for your position...", phone.Screen);
            Assert.True(Until(() => me.Latitude == 45.6983 && me.Longitude == 9.6773), $"{me.Latitude},{me.Longitude}");
            Assert.False(string.IsNullOrEmpty(Crowd.Alerting.App.LASTAddressText));
        }

        [Fact]
        public void BackgroundLocationIsSentWhileTheAppSleeps()
        {
            var me = NewUser("sleeperbg");
            using var phone = Open(me);
            phone.Do("sleep");
            phone.Do("gps 45.4642 9.19");
            Assert.Contains(AndroidDevice.Logcat, l => l.Contains("IXRANO Received something")); // the location broadcast
            Assert.True(Until(() => me.Latitude == 45.4642 && me.Longitude == 9.19), $"{me.Latitude},{me.Longitude}");
            phone.Do("gps 0 0"); // no fix: neither kept nor sent
            phone.Do("wait 2");
            Assert.Equal((45.4642, 9.19), (me.Latitude, me.Longitude));
            Assert.Equal(45.4642, Crowd.Alerting.Helpers.Settings.LastValidLatitude);
        }

        // ---- helpers ----

        static string NewDir() => Path.Combine(Path.GetTempPath(), "crowd-tests", Guid.NewGuid().ToString("N"));

        /// <summary>A new active user with the personal data already given (the form is not this test's job).</summary>
        static UserRec NewUser(string name)
        {
            var u = new UserRec
            {
                Phone = "+39" + TestServer.NewNumber(), UserName = name, Email = name + "@example.com",
                Address = "Via Roma 1, 24121 Bergamo", State = "ACTIVE",
                FlagPersonalDataProtection = DateTime.Now, FlagTermsOfUse = DateTime.Now, FlagLicenseRestriction = DateTime.Now
            };
            lock (TestServer.Store.Sync) TestServer.Store.Users.Add(u);
            return u;
        }

        /// <summary>Boots the phone (a new device unless a folder is given), signs the user in and stands in Bergamo.</summary>
        static TestPhone Open(UserRec u, string dir = null, bool gps = true)
        {
            var phone = new TestPhone(dir);
            phone.SignIn(u.Phone.Substring(3));
            if (phone.WaitFor("== OnboardingPage", 5)) phone.Do("back");
            phone.AssertOn("NewMapPage");
            if (phone.Screen.Contains("By tapping OK")) phone.Tap("button \"OK\"");
            if (gps)
            {
                phone.Do($"gps {Lat} {Lon}");
                Assert.True(phone.WaitFor("Follow me +"), phone.Screen);
                if (phone.Screen.Contains("could not find your position")) phone.Tap("button \"OK\"");
            }
            return phone;
        }

        /// <summary>From the map: the trip function's start page, then its link to the trusted contacts.</summary>
        static void OpenLinksFromTheTripStart(TestPhone phone, string function)
        {
            phone.Tap($"tap \"{function}\"");
            phone.AssertOn("StartMonitoringPage");
            phone.Tap("Followed by your trusted contacts");
            phone.AssertOn("SafeNetLinksPage");
        }

        /// <summary>Taps the last thing on the screen with this text (a popup's button over the page's own).</summary>
        static void TapLast(TestPhone phone, string text)
        {
            var line = phone.Screen.Split('\n').Select(l => l.Trim()).Last(l => l.StartsWith("[") && l.Contains(text));
            phone.Do("tap " + line.Substring(1, line.IndexOf(']') - 1));
        }

        static void AddNumber(TestPhone phone, string number)
        {
            phone.Type("\"Phone number\"", number);
            phone.Tap("button \"Add\"");
        }

        static void StartTrip(TestPhone phone, string function, string letter)
        {
            phone.Tap($"tap \"{function}\"");
            phone.AssertOn("StartMonitoringPage");
            phone.Tap("Start a trip");
            phone.AssertOn("MonitoringSetupPage");
            if (letter != null) phone.Tap($"tap \"{letter}\"");
            phone.Tap("tap \"Start\"");
            if (letter != null || function == "Follow me") phone.AssertOn("MonitoringFunctionPage");
        }

        static LinkRec LinkBetween(UserRec followed, UserRec head) =>
            TestServer.Store.Links.FirstOrDefault(l => l.UserIdFollowed?.ToString() == followed.ID && l.UserIDHead?.ToString() == head.ID);

        static LinkRec Link(UserRec followed, UserRec head, string status)
        {
            var l = new LinkRec
            {
                UserIdFollowed = Guid.Parse(followed.ID), UserIDHead = Guid.Parse(head.ID), Status = status,
                UserFollowedUsername = followed.UserName, UserFollowedPhone = followed.Phone, UserHeadUsername = head.UserName, UserHeadPhone = head.Phone
            };
            lock (TestServer.Store.Sync) TestServer.Store.Links.Add(l);
            return l;
        }

        /// <summary>A device of the user's (no phone runs it): the pushes for it stay in the server's queue.</summary>
        static string Device(UserRec u)
        {
            var token = "tok-" + Guid.NewGuid().ToString("N");
            lock (TestServer.Store.Sync) TestServer.Store.Devices.Add(new DeviceRec { DeviceToken = token, IDUser = u.ID, OperativeSystem = "android" });
            return token;
        }

        static System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> Pushes(string token)
        {
            lock (TestServer.Store.Sync)
                return TestServer.Store.PushQueue.TryGetValue(token, out var q) ? q.ToList() : new();
        }

        /// <summary>Check-ins every few seconds on the letter trip (config 8) and a short answer time, for one test.</summary>
        static IDisposable QuickCheckIns(int seconds, int answerSeconds, int config = 8)
        {
            var cfg = ((JsonArray)TestServer.Store.Seed["MonitoringConfigs"]).Select(n => n.AsObject()).Single(c => (int)c["ID"] == config);
            var par = ((JsonArray)TestServer.Store.Seed["Parameters"]).Select(n => n.AsObject()).Single(p => (string)p["ParameterKey"] == "SAFENET_TRIP_ANSWER_TIME_TIMER");
            var (oldTime, oldAnswer) = ((int?)cfg["RequestTime"], (string)par["ParameterValue"]);
            cfg["RequestTime"] = seconds;
            par["ParameterValue"] = answerSeconds.ToString();
            return new Restore(() => { cfg["RequestTime"] = oldTime; par["ParameterValue"] = oldAnswer; });
        }

        internal sealed class Restore : IDisposable
        {
            readonly Action undo;
            public Restore(Action undo) { this.undo = undo; }
            public void Dispose() => undo();
        }

        /// <summary>A call to the server as the user's own app makes it (the other side of a two-user job).</summary>
        static JsonObject Call(UserRec u, string method, JsonObject body)
        {
            lock (TestServer.Store.Sync) u.TokenLogin ??= TestServer.Store.NewToken();
            using var http = new HttpClient();
            var req = new HttpRequestMessage(HttpMethod.Post, TestServer.Url + "rest/" + method) { Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json") };
            req.Headers.Add("X-Token", u.TokenLogin);
            var answer = JsonNode.Parse(http.Send(req).Content.ReadAsStringAsync().Result)!.AsObject();
            Assert.False((bool?)answer["Error"] ?? false, answer.ToJsonString());
            return answer["DataObject"]?.AsObject();
        }
    }
}
