using System.Globalization;
using System.Linq;
using Crowd.Alerting.Server;
using Xunit;

namespace Crowd.Alerting.Tests
{
    public class MapAlertTests
    {
        /// <summary>A user whose personal data and consents are already on the server, signed in, past the tutorial,
        /// at the given place (none: no position yet).</summary>
        static TestPhone OnMap(double? lat = 45.6958, double lon = 9.67, string number = null, bool certified = false)
        {
            var phone = new TestPhone();
            number ??= TestServer.NewNumber();
            var store = TestServer.Store;
            lock (store.Sync)
            {
                var u = store.Users.FirstOrDefault(x => x.Phone == "+39" + number);
                if (u == null)
                    store.Users.Add(u = new UserRec { Phone = "+39" + number, Email = "user@example.com", Address = "Via XX Settembre 1, Bergamo" });
                u.FlagPersonalDataProtection = u.FlagTermsOfUse = u.FlagLicenseRestriction = System.DateTime.Now;
            }
            if (certified)
                using (var http = new System.Net.Http.HttpClient())
                    http.PostAsync($"{TestServer.Url}_test/certify?phone=%2B39{number}&role=CERT_ROLE_VOLUNTEER&shifts=true", null).Result.EnsureSuccessStatusCode();
            phone.SignIn(number);
            for (int i = 0; i < 12 && phone.WaitFor("OnboardingPage", 3) && !phone.Screen.StartsWith("== NewMapPage"); i++)
                phone.Tap(phone.Screen.Contains("\"Close\"") ? "Close" : "Next");
            phone.AssertOn("NewMapPage");
            if (lat != null)
                phone.Do(string.Format(CultureInfo.InvariantCulture, "gps {0} {1}", lat, lon));
            return phone;
        }

        static TestPhone NoGps() => OnMap(null);

        static UserRec UserOf(TestPhone phone)
        {
            lock (TestServer.Store.Sync)
                return TestServer.Store.Users.First(u => u.Phone == "+39" + phone.Number);
        }

        /// <summary>An alert of another user on the server, at the given place, some minutes old.</summary>
        static AlertRec AddAlert(string description, double lat = 45.6962, double lon = 9.6705, string idUser = null, int minutesAgo = 5)
        {
            var a = new AlertRec
            {
                IDUser = idUser ?? System.Guid.NewGuid().ToString(), IDAlertCategory = "43b702e4-002e-5942-977e-ffe629f78db0",
                Description = description, Address = "Piazza Dante 2, 24122 Bergamo BG, Italy",
                Latitude = lat, Longitude = lon, InsertDate = System.DateTime.Now.AddMinutes(-minutesAgo)
            };
            lock (TestServer.Store.Sync)
            {
                a.IDAlertSubCategory = TestServer.Store.Categories.First(c => c.ID == a.IDAlertCategory).SubCategories[1].ID; // Traffic jam
                TestServer.Store.Alerts.Add(a);
            }
            return a;
        }

        /// <summary>The user pans the map: the map view moves its region, as the platform map does.</summary>
        static void Pan(TestPhone phone, double lat, double lon, double km)
        {
            Android.App.AndroidDevice.InvokeOnUiThread(() => Crowd.Alerting.App.customMapPage.customMap.MoveToRegion(
                Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(lat, lon), Xamarin.Forms.Maps.Distance.FromKilometers(km))));
            phone.Do("wait 1");
        }

        /// <summary>The map's centre button (the function panel's plain image under the pins).</summary>
        static string CentreButton(TestPhone phone) =>
            System.Text.RegularExpressions.Regex.Match(phone.Screen, @"\[(\d+)\] image\s*\n").Groups[1].Value;

        /// <summary>Waits (up to the seconds given) for a fire-and-forget call to reach the server.</summary>
        static bool Eventually(System.Func<bool> done, double seconds = 5) => TestServer.Until(done, seconds);

        static string Lines(string screen, string from) => screen.Substring(screen.IndexOf(from));

        [Fact]
        public void MapShowsMyPositionAlertsPoisAndReloadsWhenMoved()
        {
            using var phone = OnMap();
            Assert.True(phone.WaitFor("pin \"Road - Accident\" (45.6907, 9.6752)"), phone.Screen);
            Assert.Contains("pin \"Your position\" (45.6958, 9.67)", phone.Screen);
            Assert.Contains("pin \"POLICE\"", phone.Screen);
            Assert.DoesNotContain("Crime - Theft", phone.Screen);

            Pan(phone, 45.4641, 9.1919, 2);
            Assert.True(phone.WaitFor("pin \"Crime - Theft\" (45.4641, 9.1919)"), phone.Screen);

            phone.Do("tap " + CentreButton(phone));
            Assert.True(phone.WaitFor("pin \"Road - Accident\""), phone.Screen);
            Assert.DoesNotContain("Crime - Theft", phone.Screen);

            phone.Tap("pin \"POLICE\" (45.6935, 9.665)");
            Assert.True(phone.WaitFor("POLICE  Carabinieri station"), phone.Screen);
            Assert.Contains("button \"Directions\"", phone.Screen);
            phone.Tap("button \"Close\"");

            phone.Tap("pin \"Road - Accident\"");
            phone.AssertOn("AlertPage");
            Assert.True(phone.WaitFor("Two cars crashed at the roundabout"), phone.Screen);

            // The monitored-area banner opens only the current area's link: Milan has none.
            phone.Do("back");
            phone.Tap("tap \"Monitored area  Comune di Bergamo");
            Assert.Contains("opened: https://www.comune.bergamo.example/sicurezza", phone.Screen);
            phone.Do("gps 45.4642 9.19");
            Assert.True(phone.WaitFor("Monitored area  Comune di Milano"), phone.Screen);
            Assert.DoesNotContain("tap \"Monitored area", phone.Screen);
        }

        [Fact]
        public void CreatedAlertReachesTheServerAndPushesUsersNearby()
        {
            var neighbour = new UserRec { Phone = "+39" + TestServer.NewNumber(), State = "ACTIVE", Latitude = 45.697, Longitude = 9.671 };
            var token = "job7-" + neighbour.ID;
            lock (TestServer.Store.Sync)
            {
                TestServer.Store.Users.Add(neighbour);
                TestServer.Store.Devices.Add(new DeviceRec { DeviceToken = token, IDUser = neighbour.ID, OperativeSystem = "ANDROID" });
            }
            using var phone = OnMap();
            phone.Tap("New alert");
            phone.AssertOn("CreateAlertPage");
            phone.Tap("\"Road\"");
            phone.Tap("Send alert");
            Assert.True(phone.WaitFor("Choose a subcategory for this category."), phone.Screen);
            phone.Tap("button \"OK\"");

            phone.Tap("Accident");
            phone.Type("Describe what", "Truck lost its load");
            phone.Tap("take_photo");
            Assert.True(phone.WaitFor("The camera is not available."), phone.Screen);
            phone.Tap("button \"OK\"");
            phone.Tap("Send alert");
            phone.AssertOn("NewMapPage");
            Assert.True(phone.WaitFor("Alert created. Comune di Bergamo"), phone.Screen);

            var me = UserOf(phone);
            lock (TestServer.Store.Sync)
            {
                var alert = Assert.Single(TestServer.Store.Alerts, a => a.IDUser == me.ID);
                Assert.Equal(("Truck lost its load", 45.6958, 9.67), (alert.Description, alert.Latitude, alert.Longitude));
                Assert.StartsWith("Piazza Dante, 2", alert.Address);
                var push = Assert.Single(TestServer.Store.PushQueue[token]);
                Assert.Equal(("ALERT", alert.ID), (push["alerttype"], push["idobject"]));
            }
        }

        [Fact]
        public void AlertDetailConfirmAndCommentReachTheServerAndOpenFromAPush()
        {
            var alert = AddAlert("Lorry blocking the square");
            using var phone = OnMap();
            Assert.True(phone.WaitFor("pin \"Road - Traffic jam\" (45.6962, 9.6705)"), phone.Screen);
            phone.Tap("pin \"Road - Traffic jam\" (45.6962, 9.6705)");
            phone.AssertOn("AlertPage");
            Assert.True(phone.WaitFor("Lorry blocking the square"), phone.Screen);
            phone.Tap("Confirm");
            Assert.True(phone.WaitFor("You already answered this alert."), phone.Screen);
            Assert.Contains("Confirmations\n                1\n", Lines(phone.Screen, "Confirmations"));
            phone.Tap("Send");
            phone.Type("Write a comment", "Still there");
            phone.Tap("Send");
            Assert.True(phone.WaitFor("Still there"), phone.Screen);
            var me = UserOf(phone);
            lock (TestServer.Store.Sync)
            {
                Assert.Equal((me.ID, true), (alert.Checks.Single().IDUser, alert.Checks.Single().Confirm));
                Assert.Equal("Still there", alert.Comments.Single().Message);
            }

            phone.Tap("frecciabiancosx");
            phone.AssertOn("NewMapPage");
            var other = AddAlert("Fallen tree", 45.695, 9.6695);
            phone.Do($"push alerttype=ALERT idobject={other.ID} iduser={other.IDUser} title=Road body=Fallen tree");
            phone.Do("open");
            phone.AssertOn("AlertPage");
            Assert.True(phone.WaitFor("Fallen tree"), phone.Screen);
        }

        [Fact]
        public void MyAlertsListsNewestFirstAndOpensTheDetail()
        {
            var number = TestServer.NewNumber();
            var me = new UserRec { Phone = "+39" + number, Email = "user@example.com", Address = "Via XX Settembre 1, Bergamo" };
            lock (TestServer.Store.Sync) TestServer.Store.Users.Add(me);
            for (int day = 2; day <= 11; day++)
                AddAlert("Older one", 45.699, 9.66, me.ID, 60 * 24 * day);
            AddAlert("Newer one", 45.699, 9.66, me.ID, 10);
            using var phone = OnMap(number: number);
            phone.Tap("My alerts");
            phone.AssertOn("MyAlertPage");
            Assert.True(phone.WaitFor("tap \"Road"), phone.Screen);
            var rows = phone.Screen.Split('\n').Where(l => l.Contains("tap \"Road")).ToList();
            Assert.Equal(10, rows.Count); // a page
            Assert.Contains(System.DateTime.Now.AddMinutes(-10).ToString("dd/MM/yyyy"), rows[0]);
            phone.Tap("image \"arrow_down.svg\"");
            Assert.True(phone.WaitFor(System.DateTime.Now.AddDays(-11).ToString("dd/MM/yyyy")), phone.Screen);
            Assert.Equal(11, phone.Screen.Split('\n').Count(l => l.Contains("tap \"Road")));
            Assert.DoesNotContain("arrow_down.svg", phone.Screen);
            phone.Tap("tap \"Road");
            phone.AssertOn("AlertPage");
            Assert.True(phone.WaitFor("Newer one"), phone.Screen);
        }

        [Fact]
        public void ZonesAreAddedByAddressCentredDeletedAndShownOnTheMap()
        {
            using var phone = OnMap();
            phone.Tap("My zones");
            Assert.True(phone.WaitFor("You have no zones yet."), phone.Screen);
            phone.Type("Street, number", "Via Borgo Palazzo 90 Bergamo");
            phone.Tap("Save");
            Assert.True(phone.WaitFor("Please enter a name for the zone."), phone.Screen);
            phone.Tap("button \"OK\"");
            phone.Type("e.g. Home", "Home");
            phone.Type("Street, number", "Via Borgo Palazzo 90 Bergamo");
            phone.Tap("Save");
            Assert.True(phone.WaitFor("Via Borgo Palazzo 90, 24125 Bergamo BG, Italy"), phone.Screen);

            phone.Type("e.g. Home", "Work");
            phone.Type("Street, number", "Piazza Bergamo");
            phone.Tap("Save");
            Assert.True(phone.WaitFor("Choose the address from the list"), phone.Screen);
            phone.Do($"pick {phone.Session.Find("picker")} 1");
            phone.Tap("button \"OK\"");
            Assert.True(phone.WaitFor("Piazza Dante 2, 24122 Bergamo BG, Italy"), phone.Screen);
            var me = UserOf(phone);
            lock (TestServer.Store.Sync)
                Assert.Equal(new[] { "Home", "Work" }, TestServer.Store.Zones.Where(z => z.IDUser == me.ID).Select(z => z.Area).OrderBy(x => x));

            // Centre on Home: the map shows both zones.
            var home = phone.Screen.Split('\n').TakeWhile(l => !l.Contains("Home")).Last(l => l.Trim().StartsWith("["));
            phone.Do("tap " + home.Trim().Substring(1, home.Trim().IndexOf(']') - 1));
            Assert.True(phone.WaitFor("pin \"Your zone\" (45.693, 9.691)"), phone.Screen);
            Assert.Contains("pin \"Your zone\" (45.6958, 9.67)", phone.Screen);

            // Delete Work (the image after its address).
            phone.Tap("My zones");
            Assert.True(phone.WaitFor("Piazza Dante 2, 24122"), phone.Screen);
            var rows = phone.Screen.Split('\n').SkipWhile(l => !l.Contains("Piazza Dante 2, 24122")).Skip(1).First();
            phone.Do("tap " + rows.Trim().Substring(1, rows.Trim().IndexOf(']') - 1));
            Assert.True(phone.WaitFor("Remove this zone?"), phone.Screen);
            phone.Tap("button \"OK\"");
            Assert.True(phone.WaitFor("Add a zone") && !phone.Screen.Contains("Piazza Dante 2, 24122"), phone.Screen);
            Assert.DoesNotContain("pin \"Your zone\" (45.6958, 9.67)", phone.Screen);
            lock (TestServer.Store.Sync)
                Assert.Equal("Home", TestServer.Store.Zones.Single(z => z.IDUser == me.ID).Area);
        }

        [Fact]
        public void ActivationRequestFromATownNotCoveredReachesTheServer()
        {
            using var phone = OnMap(45.521, 9.593);
            phone.Tap("Request activation in your city");
            Assert.True(phone.WaitFor("Thank you: your request was sent."), phone.Screen);
            Assert.True(Eventually(() => UserOf(phone).ActivationRequested));
        }

        [Fact]
        public void ActivationRequestWithoutAPositionSaysSo()
        {
            using var phone = NoGps();
            phone.Tap("Request activation in your city");
            Assert.True(phone.WaitFor("Turn on the GPS to send the request."), phone.Screen);
            Assert.False(Eventually(() => UserOf(phone).ActivationRequested, 2));
        }

        [Fact]
        public void CertifiedUserSeesColleaguesSwitchesDutyAndForwards()
        {
            var alert = AddAlert("Broken traffic light", 45.6975, 9.669);
            using var phone = OnMap(certified: true);
            Assert.True(phone.WaitFor("pin \"carla.pl\""), phone.Screen);
            phone.Tap("Off duty");
            Assert.True(phone.WaitFor("On duty"), phone.Screen);
            Assert.True(UserOf(phone).Certified.IsWorking);
            phone.Tap("pin \"carla.pl\"");
            Assert.True(phone.WaitFor("button \"CALL\""), phone.Screen);
            phone.Tap("button \"Close\"");

            phone.Tap("pin \"Road - Traffic jam\" (45.6975, 9.669)");
            phone.AssertOn("AlertPage");
            phone.Tap("Forward");
            Assert.True(phone.WaitFor("Broken traffic light"), phone.Screen);
            lock (TestServer.Store.Sync)
                Assert.Contains(UserOf(phone).ID, alert.Forwards);
            phone.Tap("button \"Reject\"");
            Assert.True(Eventually(() => alert.State == "rejected"));

            // The role badge, in the side menu.
            phone.Do("back");
            ServiceModuleTests.OpenSideMenu(phone);
            Assert.Contains($"image \"{TestServer.Url}images/role.png\"", phone.Screen);
        }
    }
}
