using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Crowd.Alerting.Server;
using Xunit;

namespace Crowd.Alerting.Tests
{
    public class ServiceModuleTests
    {
        const double Lat = 45.6983, Lon = 9.6773; // Bergamo

        /// <summary>Signs in (a new user whose personal data is on the server, or the seeded user of that number) at the place given.</summary>
        static TestPhone SignedIn(double lat = Lat, double lon = Lon, string number = null)
        {
            var phone = new TestPhone();
            number ??= TestServer.NewNumber();
            var store = TestServer.Store;
            lock (store.Sync)
                if (store.UsersByPhone("+39" + number).Count == 0)
                    store.Users.Add(new UserRec { Phone = "+39" + number, Email = "user@example.com", Address = "Via XX Settembre 1, Bergamo" });
            phone.SignIn(number);
            phone.WaitFor("OnboardingPage");
            for (int i = 0; i < 10 && phone.Screen.Contains("modal: OnboardingPage"); i++)
                phone.Do("back");
            phone.AssertOn("NewMapPage");
            phone.Do(string.Format(CultureInfo.InvariantCulture, "gps {0} {1}", lat, lon));
            if (phone.WaitFor("By tapping OK you accept them", 3)) phone.Tap("button \"OK\"");
            return phone;
        }

        /// <summary>Another user, signed in elsewhere, calls the server.</summary>
        static string CallAs(UserRec user, string method, string json)
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, TestServer.Url + "api/" + method) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            request.Headers.Add("X-Token", user.TokenLogin);
            return http.Send(request).Content.ReadAsStringAsync().Result;
        }

        static UserRec OtherUser(double lat = Lat, double lon = Lon)
        {
            var store = TestServer.Store;
            var u = new UserRec { Phone = "+39" + TestServer.NewNumber(), State = "ACTIVE", TokenLogin = store.NewToken(), UserName = "other", Latitude = lat, Longitude = lon };
            lock (store.Sync) store.Users.Add(u);
            return u;
        }

        /// <summary>The cyberbullying module offers its zone trial in Bergamo, for one test (the seed offers none).</summary>
        static IDisposable TrialInBergamo()
        {
            var store = TestServer.Store;
            var trialGroups = store.Modules.Single(m => m.ID == 1).IdsGroupEnableTrialForUserInZone;
            var bergamo = store.Groups.Single(g => g.Name == "Comune di Bergamo").ID;
            lock (store.Sync) trialGroups.Add(bergamo);
            return new SafeNetTripTests.Restore(() => { lock (store.Sync) trialGroups.Remove(bergamo); });
        }

        static UserRec UserOf(TestPhone phone)
        {
            lock (TestServer.Store.Sync) return TestServer.Store.UsersByPhone("+39" + phone.Number).Single();
        }

        /// <summary>Adds a zone and closes the zones panel: the app then opens its side menu (Events, Cyber emergency service).</summary>
        internal static void OpenSideMenu(TestPhone phone)
        {
            phone.Tap("My zones");
            phone.Type("e.g. Home", "Home");
            phone.Type("Street, number, town", "Piazza Dante 2, Bergamo");
            phone.Tap("button \"Save\"");
            Assert.True(phone.WaitFor("Piazza Dante 2, 24122 Bergamo"), phone.Screen);
            phone.Tap("frecciabiancosx");
            Assert.True(phone.WaitFor("Cyber emergency service"), phone.Screen);
        }

        [Fact]
        public void ALocalServiceRequestWithItsNoteReachesTheServerAndIsConfirmed()
        {
            using var phone = SignedIn();
            phone.Tap("Local police");
            phone.AssertOn("RequestServicePage");
            phone.Tap("Send request");   // no note yet: the server refuses it and the form stays
            phone.AssertOn("RequestServicePage");
            phone.Type("Tell us what you need", "Someone is following me near the station");
            phone.Tap("Send request");
            Assert.True(phone.WaitFor("Your request was sent."), phone.Screen);
            var me = UserOf(phone);
            lock (TestServer.Store.Sync)
            {
                var sent = TestServer.Store.RequestServices.Where(r => r.IDUser == me.ID).ToList();
                Assert.Equal("Someone is following me near the station", Assert.Single(sent).Note);
                Assert.Equal(1, sent[0].Service.ID);
            }
        }

        [Fact]
        public void TheOperatorOpensARequestFromItsNotificationCallsGoesThereAndChangesItsStatus()
        {
            using var phone = SignedIn(number: "00000003"); // Carla, local police of Bergamo
            var requester = OtherUser();
            phone.Do("sleep");
            CallAs(requester, "SendRequestService", "{\"IdGroupService\":1,\"Note\":\"Lost child at the fair\"}");
            phone.Do("wait 1");
            phone.Do("open");
            phone.AssertOn("ViewRequestServicePage");
            Assert.Contains("Lost child at the fair", phone.Screen);
            phone.Tap(requester.Phone);
            Assert.Contains("opened: tel:" + requester.Phone, phone.Screen);
            phone.Tap("Bergamo BG");
            Assert.Contains("opened: navigate:", phone.Screen);
            phone.Tap("Refuse");
            phone.Tap("Confirm");        // the reason is mandatory: the server keeps the status
            Assert.Contains("Additional information", phone.Screen); // the form stays open until a reason is picked
            RequestServiceRec request;
            lock (TestServer.Store.Sync) request = TestServer.Store.RequestServices.Single(r => r.IDUser == requester.ID);
            Assert.Equal("RS_STATUS_SENT", request.StatusKey);
            phone.Tap("Refuse");
            phone.Do($"pick {phone.Session.Find("picker")} 1");
            phone.Type("entry", "Call 112 please");
            phone.Tap("Confirm");
            Assert.True(phone.WaitFor("Refused"), phone.Screen);
            Assert.Equal("RS_STATUS_REFUSED", request.StatusKey);
            Assert.Contains(request.Comments, c => c.Note.Contains("Reason: Out of our area") && c.Note.Contains("Call 112 please"));
            Assert.DoesNotContain("\"Refuse\"", phone.Screen); // a refused request has no actions left
        }

        [Fact]
        public void TheCyberEmergencyFormRefusesAnEmptyFieldAndSendsTheRequest()
        {
            using var phone = SignedIn();
            OpenSideMenu(phone);
            phone.Tap("tap \"Cyber emergency service\"");
            phone.AssertOn("EmergencyServicePage");
            phone.Do($"pick {phone.Session.Find("picker \"Role\"")} 2");
            phone.Type("entry \"Name\"", "Maria");
            phone.Type("entry \"E-mail\"", "maria.bianchi@school.example");
            phone.Tap("Send");
            Assert.Contains("Please fill in every field.", phone.Screen);
            phone.Type("entry \"Surname\"", "Bianchi");
            phone.Tap("Send");
            phone.AssertOn("NewMapPage");
            lock (TestServer.Store.Sync)
            {
                var mail = TestServer.Store.Mails.Last(m => (string)m["From"] == "maria.bianchi@school.example");
                Assert.Contains("Maria Bianchi (Head teacher)", (string)mail["Body"]);
            }
        }

        [Fact]
        public void PlusAndMinusChangeTheEventCountOnTheServerAndForOtherViewersAndTheLimitsWarn()
        {
            var fair = TestServer.Store.Events.Single(e => e.ID == 1); // limits 1.5 and 3
            lock (TestServer.Store.Sync) fair.CurrentCount = 0;
            using var phone = SignedIn();
            OpenSideMenu(phone);
            phone.Tap("tap \"Events\"");
            phone.AssertOn("EventsPage");
            phone.Tap("Sant'Alessandro fair");
            phone.Tap("plus.svg");
            Assert.DoesNotContain("Crowded", phone.Screen);
            phone.Tap("plus.svg");
            Assert.Contains("Crowded", phone.Screen);
            phone.Tap("plus.svg");
            Assert.Contains("Overcrowded", phone.Screen);
            Assert.Equal(3, fair.CurrentCount);
            phone.Tap("minus.svg");
            Assert.Equal(2, fair.CurrentCount);
            Assert.DoesNotContain("Overcrowded", phone.Screen);
            CallAs(OtherUser(), "UpdateCount", "{\"IdEvent\":1,\"ValueToAdd\":1}"); // someone else enters
            Assert.True(phone.WaitFor("Overcrowded", 8), phone.Screen);
            Assert.Equal("3", Regex.Match(phone.Screen, @"minus\.svg""\s+(\d+)").Groups[1].Value);
        }

        [Fact]
        public void InTheTrialZoneTheCyberbullyingPillsAndVideosOpenAndAWatchedVideoIsMarkedViewed()
        {
            using var trial = TrialInBergamo();
            using var phone = SignedIn();
            phone.Tap("Cyberbullying");
            phone.AssertOn("StartCyberbullyingPage");
            phone.Tap("Information pills");
            phone.AssertOn("InfoPillsPage");
            Assert.Contains("Spot the signs", phone.Screen);
            var me = UserOf(phone);
            lock (TestServer.Store.Sync) Assert.Equal("TRIAL_ZONE", me.Subscriptions[1].How);
            phone.Tap("frecciabiancosx");
            phone.Tap("Webinars");
            phone.AssertOn("CyberVideoListPage");
            phone.Tap("Protecting your accounts");
            phone.AssertOn("CyberVideoDetailPage");
            phone.Tap("button");
            lock (TestServer.Store.Sync) Assert.Contains(2, me.WebinarsViewed);
        }

        [Fact]
        public void OutsideTheTrialZoneTheModuleShowsTheSubscribePanelWhereAVoucherIsRefusedAndTheCheckoutNeverCompletes()
        {
            var range = ((JsonArray)TestServer.Store.Seed["Parameters"]).Select(n => n.AsObject()).Single(p => (string)p["ParameterKey"] == "SAFE_INTERNET_DAY__RANGE_DATE");
            var days = (string)range["ParameterValue"];
            range["ParameterValue"] = days.Split('-')[0] + "-" + DateTime.Today.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            using var lastDay = new SafeNetTripTests.Restore(() => range["ParameterValue"] = days);
            using var phone = SignedIn(45.4642, 9.19); // Milan
            phone.Tap("Cyberbullying");
            Assert.True(phone.WaitFor("Safer Internet Day"), phone.Screen); // the promotion, on its last day
            phone.Tap("Watch the video");
            phone.AssertOn("CyberVideoDetailPage");
            Assert.Contains("Free talk for the Safer Internet Day.", phone.Screen);
            phone.Do("back");
            phone.Tap("close_bluegreen.svg");
            phone.Tap("Information pills");
            Assert.True(phone.WaitFor("Start the free trial"), phone.Screen);
            phone.AssertOn("StartCyberbullyingPage");
            phone.Tap("Have a voucher");
            phone.Type("entry", "FREE-2024");
            phone.Tap("Apply");
            Assert.True(phone.WaitFor("This voucher does not exist.", 5), phone.Screen);
            phone.Tap("Start the free trial");
            phone.AssertOn("SubscribeWebViewPage");
            phone.Do("wait 3");
            phone.AssertOn("SubscribeWebViewPage");
            var me = UserOf(phone);
            lock (TestServer.Store.Sync)
            {
                Assert.Contains(TestServer.Store.StripeSessions.Values, x => x.IdUser == me.ID && x.IdModule == 1 && x.Trial);
                Assert.Empty(me.Subscriptions);
            }
        }

        [Fact]
        public void TheZoneTrialIsGrantedOnlyOnce()
        {
            var number = TestServer.NewNumber();
            var user = new UserRec { Phone = "+39" + number, Email = "user@example.com", Address = "Via XX Settembre 1, Bergamo" };
            user.TrialsUsed.Add(1);
            lock (TestServer.Store.Sync) TestServer.Store.Users.Add(user);
            using var trial = TrialInBergamo();
            using var phone = SignedIn(number: number);
            phone.Tap("Cyberbullying");
            phone.Tap("Webinars");
            Assert.True(phone.WaitFor("Subscribe for"), phone.Screen);
            phone.AssertOn("StartCyberbullyingPage");
            lock (TestServer.Store.Sync) Assert.Empty(user.Subscriptions);
        }

        [Fact]
        public void AtTheAirportTheInformationPackOpensItsNewsAndWebinars()
        {
            using var phone = SignedIn(45.6689, 9.7003);
            Assert.True(phone.WaitFor("tap \"Airport\""), phone.Screen);
            phone.Tap("tap \"Airport\"");
            phone.AssertOn("StartInformationPackModulePage");
            phone.Tap("News");
            phone.AssertOn("InfoPillsPage");
            phone.Tap("New security lanes");
            phone.AssertOn("InfoPillDetailPage");
            Assert.Contains("From Monday two new lanes speed up the checks.", phone.Screen);
            phone.Tap("frecciabiancosx");
            phone.Tap("frecciabiancosx");
            phone.Tap("Webinars");
            phone.AssertOn("CyberVideoListPage");
            phone.Tap("Travelling light and safe");
            phone.AssertOn("CyberVideoDetailPage");
        }

        [Fact]
        public void TheManagePageListsTheModulesSubscribeOpensTheCheckoutAndUnsubscribeReachesTheServer()
        {
            using var phone = SignedIn(45.4642, 9.19);
            var me = UserOf(phone);
            // Only the test's own store call makes a module paid.
            lock (TestServer.Store.Sync)
                me.Subscriptions[1] = new Subscription { IdModule = 1, How = "STRIPE", StartDate = DateTime.Now, EndDate = DateTime.Now.AddMonths(1) };
            phone.Tap("Cyberbullying");
            phone.Tap("Subscriptions");
            phone.AssertOn("ManageSubscriptionPage");
            Assert.Matches(@"Cyberbullying\s+State\s+ACTIVE", phone.Screen);
            Assert.Matches(@"SafeNet Premium\s+State\s+NOT_ACTIVE", phone.Screen);
            phone.Tap("Unsubscribe");
            lock (TestServer.Store.Sync) Assert.False(me.Subscriptions[1].Active);
            Assert.True(phone.WaitFor("Cyberbullying\n"), phone.Screen);
            Assert.Matches(@"Cyberbullying\s+State\s+NOT_ACTIVE", phone.Screen);
            phone.Tap("tap \"Subscribe\"");
            phone.Tap("Subscribe for");
            phone.AssertOn("SubscribeWebViewPage");
        }
    }
}
