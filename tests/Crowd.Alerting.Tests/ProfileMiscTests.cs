using System;
using System.IO;
using System.Linq;
using Android.App;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Server;
using Plugin.InAppBilling;
using Xunit;

namespace Crowd.Alerting.Tests
{
    /// <summary>Profile and settings, points, tutorial, support, share, rating and the screens App opens on call.</summary>
    public class ProfileMiscTests
    {
        static string NewDataDirectory() => Path.Combine(Path.GetTempPath(), "crowd-tests", Guid.NewGuid().ToString("N"));

        /// <summary>Signs in a user whose personal data and consents are already on the server; past the tutorial unless asked.</summary>
        static TestPhone SignedIn(string dataDirectory = null, bool skipTutorial = true)
        {
            var phone = new TestPhone(dataDirectory);
            var number = TestServer.NewNumber();
            var store = TestServer.Store;
            lock (store.Sync)
                store.Users.Add(new UserRec
                {
                    Phone = "+39" + number, Email = "user@example.com", Address = "Via XX Settembre 1, Bergamo",
                    FlagPersonalDataProtection = DateTime.Now, FlagTermsOfUse = DateTime.Now, FlagLicenseRestriction = DateTime.Now
                });
            phone.SignIn(number);
            if (skipTutorial)
                for (int i = 0; i < 12 && phone.WaitFor("== OnboardingPage", 3); i++)
                    phone.Tap(phone.Screen.Contains("\"Close\"") ? "Close" : "Next");
            if (skipTutorial) phone.AssertOn("NewMapPage");
            return phone;
        }

        static UserRec User(string number)
        {
            lock (TestServer.Store.Sync) return TestServer.Store.UsersByPhone("+39" + number).Single();
        }

        static void SetPoints(TestPhone phone, int points)
        {
            lock (TestServer.Store.Sync) User(phone.Number).Points = points;
        }

        /// <summary>The number of the first line holding <paramref name="what"/> after the line holding <paramref name="label"/>.</summary>
        static int Near(TestPhone phone, string label, string what)
        {
            var lines = phone.Screen.Split('\n').SkipWhile(l => !l.Contains(label)).Skip(1);
            var line = lines.First(l => l.TrimStart().StartsWith("[") && l.Contains(what)).Trim();
            return int.Parse(line.Substring(1, line.IndexOf(']') - 1));
        }

        static void TapLast(TestPhone phone, string text)
        {
            var line = phone.Screen.Split('\n').Last(l => l.TrimStart().StartsWith("[") && l.Contains(text)).Trim();
            phone.Do("tap " + line.Substring(1, line.IndexOf(']') - 1));
        }

        static bool SwitchIs(TestPhone phone, string label, bool on) =>
            phone.Screen.Split('\n').SkipWhile(l => !l.Contains(label)).Skip(1).First(l => l.Contains("switch")).Contains(on ? "switch on" : "switch off");

        /// <summary>Calls one of App's public screen methods on the UI thread, as a caller in the app would.</summary>
        static void OnUi(TestPhone phone, Action action)
        {
            AndroidDevice.InvokeOnUiThread(action);
            phone.Do("wait 0.5");
        }

        [Fact]
        public void ProfileSettingsReachTheServerAndAreShownAgainAfterARestart()
        {
            var dir = NewDataDirectory();
            string number;
            using (var phone = SignedIn(dir))
            {
                number = phone.Number;
                phone.Tap("My profile");
                phone.AssertOn("ProfilePage");
                phone.Tap("General");
                Assert.Contains("50 alerts", phone.Screen);
                phone.Do($"tap {Near(phone, "Notifications by e-mail", "switch")}");
                phone.Tap("+");
                phone.Tap("+"); // 100 is the most: it stays
                Assert.Contains("100 alerts", phone.Screen);
                phone.Do($"tap {Near(phone, "Adaptive GPS", "switch")}");
                phone.Do($"tap {Near(phone, "GPS in background", "switch")}");
                phone.Tap("image button \"it-IT\"");
                phone.AssertOn("NewMapPage");
                Assert.Contains("Il mio profilo", phone.Screen);
            }
            var user = User(number);
            Assert.True(user.NotificationByEmail);
            Assert.Equal(3, user.AlertShowLimit);
            Assert.True(user.AdaptiveGPS);
            Assert.False(user.BackgroundGPS);
            Assert.Equal("it-IT", user.Lang);

            using (var phone = new TestPhone(dir))
            {
                phone.AssertOn("NewMapPage");
                phone.Tap("Il mio profilo");
                phone.AssertOn("ProfilePage");
                phone.Tap("General");
                Assert.True(SwitchIs(phone, "Notifications by e-mail", true), phone.Screen);
                Assert.Contains("100 alerts", phone.Screen);
                Assert.True(SwitchIs(phone, "Adaptive GPS", true), phone.Screen);
                Assert.True(SwitchIs(phone, "GPS in background", false), phone.Screen);
            }
        }

        [Fact]
        public void PointsCatalogueInvitationAndAnAwardRedeemed()
        {
            // The seed's catalogue unlocks no module: this test offers one, first in the list.
            var catalog = TestServer.Store.Seed["Catalog"].AsArray();
            var award = new System.Text.Json.Nodes.JsonObject { ["ID"] = 1, ["Title"] = "Cyberbullying module, 1 month", ["Points"] = 100, ["Typology"] = "Module", ["IdModule"] = 1, ["Days"] = 30 };
            lock (TestServer.Store.Sync) catalog.Insert(0, award);
            using var offer = new SafeNetTripTests.Restore(() => { lock (TestServer.Store.Sync) catalog.Remove(award); });
            using var phone = SignedIn();
            SetPoints(phone, 120);
            phone.Tap("My profile");
            phone.Tap("Points");
            Assert.Contains("120", phone.Screen);
            Assert.Contains("Crowd Alerting sticker", phone.Screen);

            phone.Tap("button \"Proceed\"");
            var user = User(phone.Number);
            Assert.Contains($"opened: share:Join me on Crowd Alerting: https://www.safety-alerts.example/invite/{user.InvitationCode}", phone.Screen);

            phone.Tap("Redeem"); // the first row: the cyberbullying module, 100 points
            Assert.Contains("You won Cyberbullying module, 1 month", phone.Screen);
            TapLast(phone, "Redeem");
            Assert.Contains("You redeemed Cyberbullying module, 1 month", phone.Screen);
            Assert.Contains("You can now use Cyberbullying", phone.Screen);
            Assert.Contains("20", phone.Screen);
            Assert.Equal(20, user.Points);
            Assert.Contains(1, user.AwardsCollected);
            Assert.Equal("GAMING", user.Subscriptions[1].How);
            TapLast(phone, "tap \"Proceed\""); // to the module
            phone.AssertOn("StartCyberbullyingPage");
        }

        [Fact]
        public void AnAwardIsRefusedWhenThePointsAreTooFew()
        {
            using var phone = SignedIn();
            SetPoints(phone, 40);
            phone.Tap("My profile");
            phone.Tap("Points");
            phone.Tap("Redeem"); // the sticker, 40 points
            SetPoints(phone, 10); // spent on another device meanwhile
            TapLast(phone, "Redeem");
            Assert.Contains("You do not have enough points.", phone.Screen);
            var user = User(phone.Number);
            Assert.Equal(10, user.Points);
            Assert.Empty(user.AwardsCollected);
        }

        [Fact]
        public void TheTutorialAndAFunctionsStepsComeFromTheServerPageByPage()
        {
            using var phone = SignedIn(skipTutorial: false);
            phone.AssertOn("OnboardingPage");
            Assert.Contains("Send an alert about what is happening around you.", phone.Screen);
            Assert.DoesNotContain("\"Back\"", phone.Screen);
            phone.Tap("Next");
            Assert.Contains("Confirm or deny the alerts near you.", phone.Screen);
            phone.Tap("Back");
            Assert.Contains("Report", phone.Screen);
            phone.Tap("Next");
            phone.Tap("Next");
            Assert.Contains("Stay safe", phone.Screen);
            phone.Tap("Close");
            phone.AssertOn("NewMapPage");

            phone.Tap("Tutorial"); // again from the menu
            phone.AssertOn("OnboardingPage");
            Assert.Contains("Report", phone.Screen);
            phone.Tap("frecciabiancosx");
            phone.AssertOn("NewMapPage");

            phone.Do("gps 45.6983 9.6773");
            phone.Tap("New alert");
            phone.AssertOn("CreateAlertPage");
            phone.Tap("tap image \"\""); // the (i) of the page
            phone.AssertOn("OnboardingPage");
            Assert.Contains("New alert", phone.Screen);
            Assert.Contains("Choose the category", phone.Screen);
            phone.Tap("Next");
            Assert.Contains("Describe it", phone.Screen);
            phone.Tap("Close");
            phone.AssertOn("CreateAlertPage");
        }

        [Fact]
        public void ContactSupportOpensTheMailApp()
        {
            using var phone = SignedIn();
            phone.Tap("Contact support");
            phone.AssertOn("ContactSupportPage");
            phone.Tap("Write to us");
            Assert.Contains("opened: mailto:support@helpdesk.example", phone.Screen);
        }

        [Fact]
        public void ShareTheAppFromTheSideMenu()
        {
            using var phone = SignedIn();
            phone.Do("gps 45.6983 9.6773");
            phone.Do("wait 2");
            phone.Tap("My zones");
            phone.Do("wait 1");
            phone.Type("e.g. Home", "Home");
            phone.Type("Street, number", "Via XX Settembre 20, Bergamo");
            phone.Do("wait 1");
            phone.Tap("Save");
            phone.Do("wait 2");
            Assert.Contains("24122 Bergamo", phone.Screen); // the zone added
            phone.Tap("frecciabiancosx"); // closing the zones after a change opens the side menu
            phone.Tap("tap \"Share the app\"");
            Assert.Contains("opened: share:Download Crowd Alerting https://www.safety-alerts.example/download", phone.Screen);
        }

        [Fact]
        public void RateTheAppAfterTwentyDays()
        {
            var dir = NewDataDirectory();
            string number;
            using (var phone = SignedIn(dir))
            {
                number = phone.Number;
                Assert.DoesNotContain("RATE IT ON THE STORE", phone.Screen); // a new install is not asked
                Settings.FirstOpenDate = DateTime.Now.AddDays(-21);
            }
            using (var phone = new TestPhone(dir))
            {
                Assert.True(phone.WaitFor("RATE IT ON THE STORE"), phone.Screen);
                phone.Tap("Yes");
                Assert.Contains("opened: market://details?id=crowd.Alerting.Droid", phone.Screen);
            }
            Assert.True(RatedOnServer(number));
        }

        static bool RatedOnServer(string number) => TestServer.Until(() => User(number).AlreadyRateApp == true, 2);

        [Fact]
        public void ARatingAnsweredNoIsNotAskedAgain()
        {
            var dir = NewDataDirectory();
            string number;
            using (var phone = SignedIn(dir))
            {
                number = phone.Number;
                Settings.FirstOpenDate = DateTime.Now.AddDays(-21);
            }
            using (var phone = new TestPhone(dir))
            {
                Assert.True(phone.WaitFor("RATE IT ON THE STORE"), phone.Screen);
                phone.Tap("No");
                Assert.DoesNotContain("opened: market", phone.Screen);
            }
            Assert.True(RatedOnServer(number));
            using (var phone = new TestPhone(dir))
            {
                phone.AssertOn("NewMapPage");
                Assert.False(phone.WaitFor("RATE IT ON THE STORE", 2));
            }
        }

        [Fact]
        public void InAppTestScreenFindsTheProductAndAnswersUnpaid()
        {
            using var phone = new TestPhone();
            phone.AssertOn("LoginPage");
            var product = new InAppBillingProduct { ProductId = "Cyber", Name = "Cyberbullying", Description = "One year", LocalizedPrice = "2,99 €", ItemType = ItemType.Subscription };
            CrossInAppBilling.StoreProducts.Add(product);
            try
            {
                OnUi(phone, App.DoInAppTest);
                phone.AssertOn("InAppTest");
                phone.Tap("GET INFO SEGUIMI");
                Assert.Contains("-- dialog \"TEST KO\": Nessun elemento trovato", phone.Screen);
                phone.Tap("OK");
                phone.Tap("GET INFO CYBER");
                Assert.Contains("** Name: Cyberbullying** Descr: One year** LocalPrice: 2,99 €", phone.Screen);
                phone.Tap("OK");
                phone.Tap("BUY CYBER");
                phone.Tap("OK");
                phone.Tap("CHECK CYBER");
                Assert.Contains("-- dialog \"TEST OK\": Abbonamento NON ATTIVO", phone.Screen);
            }
            finally
            {
                CrossInAppBilling.StoreProducts.Remove(product);
            }
        }

        [Fact]
        public void TestLocationScreenShowsTheLastPosition()
        {
            using var phone = SignedIn();
            OnUi(phone, App.DoTestLocation);
            phone.AssertOn("TestLocationPage");
            phone.Do("gps 45.69 9.67");
            Assert.True(phone.WaitFor("45.69", 8), phone.Screen);
            Assert.Contains("9.67", phone.Screen);
        }

        [Fact]
        public void CommunicationsScreenOpensTheListAndGoesBackToTheMap()
        {
            using var phone = SignedIn();
            OnUi(phone, App.DoInfo);
            phone.AssertOn("CommunicationPage");
            phone.Tap("\"Open\"");
            phone.AssertOn("NotificationPage");
            phone.Do("back");
            phone.AssertOn("CommunicationPage");
            phone.Tap("Back to the map");
            phone.AssertOn("NewMapPage");
        }

        [Fact]
        public void FullScreenImageShowsTheSelectedPicture()
        {
            using var phone = SignedIn();
            Settings.UserSession = new Models.Session { ImageSelected = "https://www.example.com/photo.jpg", ImageSelectedTitle = "Photo", ImageSelectedDesc = "The photo of the alert" };
            OnUi(phone, App.DoFotoFullScreen);
            phone.AssertOn("FullScreenImagePage");
            Assert.Contains("The photo of the alert", phone.Screen);
            var image = AndroidDevice.InvokeOnUiThread(() =>
                Descendants(((Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage).OfType<Xamarin.Forms.Image>().Select(i => i.Source).OfType<Xamarin.Forms.UriImageSource>().Single());
            Assert.Equal("https://www.example.com/photo.jpg", image.Uri.ToString());
        }

        static System.Collections.Generic.IEnumerable<Xamarin.Forms.Element> Descendants(Xamarin.Forms.Element e) =>
            ((Xamarin.Forms.IElementController)e).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));
    }
}
