using System;
using System.Linq;
using Android.App;
using Crowd.Alerting.Server;
using Stubs.Device;
using Xunit;
using static Crowd.Alerting.Tests.TestServer;

namespace Crowd.Alerting.Tests
{
    /// <summary>Notifications, push token, pushes and their routing, POSITION push, offline notice, remote log.</summary>
    public class PushNotificationTests
    {
        static Store S => TestServer.Store;
        const string Crash = "f57b3c4c-7fca-5f2d-84c3-0631f46fd74a"; // seeded alert "Two cars crashed at the roundabout"
        const string Welcome = "379e5a11-88e8-5861-a688-ef99ac4ff9f8"; // seeded communication (CM_News)
        const string Webinar = "eac95da9-039d-5f6a-972a-aa24b598a059"; // seeded webinar "What is cyberbullying" (the paid module's)
        const string FreeWebinar = "10cfbe08-01d3-5ab3-957f-8cbddf389c0a"; // seeded promo video "Safer Internet Day" (no module)

        /// <summary>A user whose personal data and consents are already on the server (so login goes straight to the map).</summary>
        static UserRec NewUser(string number)
        {
            var u = new UserRec
            {
                Phone = "+39" + number, UserName = "u" + number, Name = "Test", Surname = "User", Email = number + "@mail.example",
                FlagPersonalDataProtection = DateTime.Now, FlagTermsOfUse = DateTime.Now, FlagLicenseRestriction = DateTime.Now,
                Address = "Via XX Settembre 20, 24122 Bergamo BG, Italy", Locality = "Bergamo", Country = "Italy"
            };
            lock (S.Sync) { S.Users.Add(u); S.AddCommunications(u); }
            return u;
        }

        /// <summary>Signs the user in on a new device, through the first-run tutorial, to the map in Bergamo.</summary>
        static TestPhone OnMap(UserRec user, string dataDirectory = null)
        {
            var phone = new TestPhone(dataDirectory);
            phone.SignIn(user.Phone.Substring(3));
            while (phone.WaitFor("== OnboardingPage", 3))
                phone.Tap(phone.Screen.Contains("\"Close\"") ? "\"Close\"" : "\"Next\"");
            phone.AssertOn("NewMapPage");
            phone.Do("gps 45.6946 9.6685");
            return phone;
        }

        static string Push(string type, string title, string body, string idObject = "") =>
            $"push alerttype={type} idobject={idObject} iduser= title={title} body={body}";

        [Fact]
        public void NotificationsOpenTheirPagesAndMarkAllReadUpdatesTheBell()
        {
            var user = NewUser(TestServer.NewNumber());
            lock (S.Sync) S.Notify(user, "ALERT", "Road", "Crash near your zone", Guid.Parse(Crash));
            using var phone = OnMap(user);
            Assert.Contains("\"notification.svg\" (3)", phone.Screen);

            phone.Tap("notification.svg");
            phone.AssertOn("NotificationPage");
            phone.Tap("Crash near your zone");
            phone.AssertOn("AlertPage");
            Assert.True(phone.WaitFor("Two cars crashed at the roundabout"), phone.Screen);
            phone.Do("back");

            phone.Tap("notification.svg");
            phone.Tap("\"Communications\"");
            phone.Tap("Cyberbullying: a guide for parents");
            phone.AssertOn("InfoPillDetailPage");
            phone.Do("back");
            phone.Tap("Welcome to Crowd Alerting");
            phone.AssertOn("InformationPage");
            phone.Do("back");
            phone.Tap("Mark all as read");
            lock (S.Sync)
                Assert.All(S.Notifications.Where(n => n.IDUser == user.ID), n => Assert.Equal(n.Typology != "ALERT", n.IsView));

            phone.Do("back");
            phone.AssertOn("NewMapPage");
            Assert.True(phone.WaitFor("\"notification.svg\" (1)"), phone.Screen);
            Assert.Equal(1, DeviceState.BadgeCount);
        }

        [Fact]
        public void NotificationsComeInPagesOfTenAndTheArrowLoadsTheRest()
        {
            var user = NewUser(TestServer.NewNumber());
            lock (S.Sync)
                for (int i = 1; i <= 10; i++) S.Notify(user, "GENERIC", "Notice " + i, "Text of notice " + i, Guid.Empty);
            using var phone = OnMap(user);
            phone.Tap("notification.svg");
            phone.Tap("\"Communications\"");
            Assert.Equal(10, phone.Screen.Split('\n').Count(l => l.Contains("tap \"")) - 2);
            Assert.DoesNotContain("Welcome to Crowd Alerting", phone.Screen);

            phone.Tap("arrow_down.svg");
            Assert.True(phone.WaitFor("Welcome to Crowd Alerting"), phone.Screen);
            Assert.Contains("Cyberbullying: a guide for parents", phone.Screen);
            Assert.DoesNotContain("arrow_down.svg", phone.Screen);
        }

        [Fact]
        public void ThePushTokenIsRegisteredForTheUserWhoSignsInAndWhenItChanges()
        {
            var user = NewUser(TestServer.NewNumber());
            using var phone = new TestPhone();
            var token = AndroidDevice.PushToken;
            lock (S.Sync) Assert.DoesNotContain(S.Devices, d => d.DeviceToken == token && d.IDUser != null);

            phone.SignIn(user.Phone.Substring(3));
            Assert.True(Until(() => { lock (S.Sync) return S.Devices.Any(d => d.DeviceToken == token && d.IDUser == user.ID); }));

            var renewed = AndroidDevice.RenewPushToken();
            Assert.True(Until(() => { lock (S.Sync) return S.Devices.Any(d => d.DeviceToken == renewed && d.IDUser == user.ID); }));
        }

        [Fact]
        public void PushesInFrontAreShownInTheTrayAndOpenThePageOfTheirType()
        {
            var user = NewUser(TestServer.NewNumber());
            using var phone = OnMap(user);

            // The server's own push: an alert of another user near this one (FCM delivers it to this device).
            lock (S.Sync) S.Push(user, "ALERT", "Road", "Accident", Crash);
            phone.AssertOn("AlertPage");
            Assert.True(phone.WaitFor("Two cars crashed at the roundabout"), phone.Screen);
            Assert.Contains(AndroidDevice.Tray, n => n.Title == "Road" && n.Text == "Accident");
            phone.Do("back");

            phone.Do(Push("COMMUNICATION", "News", "Hello", Welcome));
            phone.AssertOn("InformationPage");
            Assert.Contains("Welcome to Crowd Alerting", phone.Screen);
            phone.Do("back");

            phone.Do(Push("WEBINAR", "Webinar", "Watch", Webinar)); // a paid video this user can't use: the server refuses it
            phone.Do("wait 2");
            Assert.DoesNotContain("CyberVideoDetailPage", phone.Screen);
            phone.Do(Push("WEBINAR", "Webinar", "Watch", FreeWebinar));
            phone.AssertOn("CyberVideoDetailPage");
            Assert.Contains("Free talk for the Safer Internet Day.", phone.Screen);
            phone.Do("back");

            phone.Do(Push("GENERIC", "Hello", "The fair opens at nine"));
            Assert.True(phone.WaitFor("The fair opens at nine"), phone.Screen);

            phone.Do(Push("LOGOUT", "Bye", "Signed out"));
            phone.AssertOn("LoginPage");
            Assert.Equal(6, AndroidDevice.Tray.Count);
        }

        [Fact]
        public void PushesOfLinksTripsServiceRequestsAndPointsOpenTheirRequestOrPage()
        {
            var user = NewUser(TestServer.NewNumber());
            var anna = S.Users.First(u => u.UserName == "anna");
            var link = new LinkRec { UserIdFollowed = Guid.Parse(anna.ID), UserIDHead = Guid.Parse(user.ID), UserFollowedUsername = "anna", UserFollowedPhone = anna.Phone };
            var trip = new TripRec { IDUser = anna.ID, Config = S.Seed["MonitoringConfigs"].AsArray()[0].DeepClone().AsObject() };
            var request = new RequestServiceRec { IDUser = user.ID, Note = "Please come", Service = S.Groups[0].Services[0], Group = S.Groups[0], Latitude = 45.69, Longitude = 9.67 };
            lock (S.Sync)
            {
                trip.ID = S.NextTripId++;
                trip.Followers[user.ID] = "WARNED";
                request.ID = S.NextRequestId++;
                S.Links.Add(link); S.Trips.Add(trip); S.RequestServices.Add(request);
            }
            using var phone = OnMap(user);

            phone.Do(Push("SAFENETLINK", "SafeNet", "anna", link.ID.ToString()));
            Assert.True(phone.WaitFor("Trusted contact request"), phone.Screen);
            phone.Do(Push("MONITORING_ALL", "Trip", "anna started a trip", trip.ID.ToString()));
            Assert.True(phone.WaitFor("Follow a trip"), phone.Screen);
            phone.Do(Push("GAME", "Points", "You got 10 points"));
            Assert.True(phone.WaitFor("View points"), phone.Screen);
            phone.Do(Push("REQUESTSERVICE", "Request", "Please come", request.UID.ToString()));
            phone.AssertOn("ViewRequestServicePage");
        }

        [Fact]
        public void APushInTheBackgroundOpensItsPageFromTheTray()
        {
            var user = NewUser(TestServer.NewNumber());
            using var phone = OnMap(user);
            phone.Do("sleep");
            phone.Do(Push("COMMUNICATION", "News", "Hello", Welcome));
            Assert.Contains(AndroidDevice.Tray, n => n.Title == "News");
            Assert.DoesNotContain("InformationPage", phone.Screen); // nothing opens before the tap

            phone.Do("open");
            phone.AssertOn("InformationPage");
            Assert.Contains("Welcome to Crowd Alerting", phone.Screen);
        }

        [Fact]
        public void VehicleAndTripErrorPushesOpenTheirScreensFromTheTray()
        {
            var user = NewUser(TestServer.NewNumber());
            var anna = S.Users.First(u => u.UserName == "anna");
            var trip = new TripRec { IDUser = anna.ID, Config = S.Seed["MonitoringConfigs"].AsArray()[0].DeepClone().AsObject() };
            lock (S.Sync) { trip.ID = S.NextTripId++; trip.Followers[user.ID] = "WARNED"; S.Trips.Add(trip); }
            using var phone = OnMap(user);
            phone.Do("sleep");
            phone.Do(Push("VEHICLE", "Vehicle", "Your car left the parking area"));
            phone.Do("open");
            Assert.True(phone.WaitFor("Your car left the parking area"), phone.Screen);
            phone.Tap("button \"OK\"");

            phone.Do("sleep");
            phone.Do(Push("MONITORING_ERROR", "Trip", "anna did not answer", trip.ID.ToString()));
            phone.Do("open");
            Assert.True(phone.WaitFor("Follow a trip"), phone.Screen);
            Assert.Contains("anna needs your help on a trip", phone.Screen);
        }

        [Fact]
        public void APushTappedAfterTheAppWasClosedOpensItsPageOnStart()
        {
            var user = NewUser(TestServer.NewNumber());
            var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "crowd-tests", Guid.NewGuid().ToString("N"));
            Android.Content.Intent tapped;
            using (var phone = OnMap(user, dir))
            {
                phone.Do(Push("ALERT", "Road", "Accident", Crash));
                tapped = AndroidDevice.Tray.Last().ContentIntent.Intent;
            }
            using var again = new TestPhone(dir, tapped);
            again.AssertOn("AlertPage");
            Assert.True(again.WaitFor("Two cars crashed at the roundabout"), again.Screen);
        }

        [Fact]
        public void APositionPushInTheBackgroundSendsThePhonesPositionAndAddress()
        {
            var user = NewUser(TestServer.NewNumber());
            using var phone = OnMap(user);
            phone.Do("sleep");
            lock (S.Sync) { user.Latitude = user.Longitude = null; user.PositionAddress = null; }

            phone.Do(Push("POSITION", "", ""));
            Assert.True(Until(() => { lock (S.Sync) return user.PositionAddress != null; }));
            lock (S.Sync)
            {
                Assert.Equal(45.6946, user.Latitude.Value, 3);
                Assert.Equal(9.6685, user.Longitude.Value, 3);
                Assert.Equal("Bergamo", (string)user.PositionAddress["Locality"]);
            }
            Assert.DoesNotContain(AndroidDevice.UnhandledErrors, e => true);
        }

        [Fact]
        public void LosingTheConnectionShowsTheOfflineNoticeAndGettingItBackHidesIt()
        {
            var user = NewUser(TestServer.NewNumber());
            using var phone = OnMap(user);
            try
            {
                DeviceState.SetConnected(false);
                Assert.True(phone.WaitFor("You are offline"), phone.Screen);
                DeviceState.SetConnected(true);
                phone.Do("wait 0.5");
                Assert.DoesNotContain("You are offline", phone.Screen);
            }
            finally { DeviceState.SetConnected(true); }
        }

        [Fact]
        public void AppLogLinesReachTheServerOnlyWhileEnableAppLogIsOne()
        {
            Assert.True(LogsOfASignedInUserArrive("1"));
            Assert.False(LogsOfASignedInUserArrive("0"));
        }

        static bool LogsOfASignedInUserArrive(string enableAppLog)
        {
            var parameter = S.Seed["Parameters"].AsArray().First(p => (string)p["ParameterKey"] == "ENABLE_APP_LOG");
            lock (S.Sync) parameter["ParameterValue"] = enableAppLog;
            try
            {
                var user = NewUser(TestServer.NewNumber());
                lock (S.Sync) user.EnableLog = true;
                using var phone = OnMap(user);
                return Until(() => { lock (S.Sync) return S.Logs.Any(l => (string)l["IDUser"] == user.ID); }, 3);
            }
            finally { lock (S.Sync) parameter["ParameterValue"] = "1"; }
        }
    }
}
