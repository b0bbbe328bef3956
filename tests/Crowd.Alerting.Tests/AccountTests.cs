using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Android.App;
using Android.Content;
using Crowd.Alerting.Server;
using Stubs.Device;
using Stubs.Phone;
using Xunit;

namespace Crowd.Alerting.Tests
{
    /// <summary>Start-up, sign-in, personal data, consents, session, logout and account deletion.</summary>
    public class AccountTests
    {
        static Store Store => TestServer.Store;

        static UserRec User(string number)
        {
            lock (Store.Sync) return Store.Users.Single(u => u.Phone == "+39" + number && u.State != "DELETED");
        }

        /// <summary>Signs in a user whose personal data (and, unless said, consents) are already on the server; on the map.</summary>
        static TestPhone OnTheMap(bool consents = true, string dataDirectory = null)
        {
            var phone = new TestPhone(dataDirectory);
            var number = TestServer.NewNumber();
            lock (Store.Sync)
                Store.Users.Add(new UserRec
                {
                    Phone = "+39" + number, Email = "user@example.com", Address = "Via XX Settembre 1, Bergamo",
                    FlagPersonalDataProtection = consents ? DateTime.Now : null, FlagTermsOfUse = consents ? DateTime.Now : null,
                    FlagLicenseRestriction = consents ? DateTime.Now : null
                });
            phone.SignIn(number);
            CloseOnboarding(phone);
            return phone;
        }

        static void CloseOnboarding(TestPhone phone)
        {
            phone.WaitFor("OnboardingPage", 5);
            for (int i = 0; i < 10 && phone.Screen.Contains("modal: OnboardingPage"); i++)
                phone.Do("back");
            phone.AssertOn("NewMapPage");
        }

        static void Eventually(Func<bool> condition, string what) => Assert.True(TestServer.Until(condition, 5), what);

        /// <summary>What a new process of the app starts with: the lists and the map page of an earlier boot are gone.</summary>
        static void NewProcess()
        {
            App.AllLanguages = new(); App.AllPhonePrefixes = new();
            App.AllResources = null; App.Translations = null; App.Parameters = null; App.Categories = null;
            App.customMapPage = null;
        }

        /// <summary>Types into the nth text field of the screen (1 = the first).</summary>
        static void TypeInto(TestPhone phone, int nth, string text)
        {
            var line = phone.Screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[") && l.Contains("] entry ")).ElementAt(nth - 1);
            phone.Do($"type {line.Substring(1, line.IndexOf(']') - 1)} {text}");
        }

        static string DeviceToken => AndroidDevice.PushToken;

        // The lists downloaded at the first start are reloaded from the device's cache at the next one.
        [Fact]
        public void RestartWithoutServerReloadsTheListsFromTheCache()
        {
            var dir = Path.Combine(Path.GetTempPath(), "crowd-tests", Guid.NewGuid().ToString("N"));
            NewProcess();
            using (var first = new TestPhone(dir))
                first.AssertOn("LoginPage");

            NewProcess(); // and no server to answer
            using var offline = PhoneSession.Boot("http://127.0.0.1:9/", dir);
            var screen = offline.Output();
            Assert.Contains("== LoginPage", screen);
            Assert.Contains("Sign in", screen);
            Assert.Contains("(7 items)", screen);
            Assert.NotEmpty(App.AllResources);
            Assert.NotEmpty(App.Categories);
        }

        // The splash counts the registered users; a version below the server's minimum shows the store popup instead of going on.
        [Fact]
        public void OutdatedVersionShowsTheStorePopup()
        {
            JsonNode min;
            lock (Store.Sync)
                min = (Store.Seed["Parameters"] as JsonArray).First(p => (string)p["ParameterKey"] == "MIN_VERSION_ANDROID");
            var old = (string)min["ParameterValue"];
            min["ParameterValue"] = "99.0.0";
            try
            {
                using var phone = new TestPhone();
                Assert.True(phone.WaitFor("out of date"), phone.Screen);
                Assert.Contains("99.0.0", phone.Screen);
                lock (Store.Sync)
                    Assert.Contains("Registered users: " + Store.Users.Count(u => u.State == "ACTIVE"), phone.Screen);
                Assert.DoesNotContain("LoginPage", phone.Screen);
                phone.Tap("Update");
                lock (DeviceState.OpenedUris)
                    Assert.Contains(DeviceState.OpenedUris, u => u.StartsWith("market://details"));
            }
            finally { min["ParameterValue"] = old; }
        }

        // A signed-in user started from a tapped notification goes on to the map with that push.
        [Fact]
        public void StartFromANotificationOpensThePushOnTheMap()
        {
            var dir = Path.Combine(Path.GetTempPath(), "crowd-tests", Guid.NewGuid().ToString("N"));
            using (OnTheMap(dataDirectory: dir)) { }
            NewProcess();
            var intent = new Intent(AndroidDevice.AppContext, typeof(Crowd.Alerting.Droid.MainActivity))
                .PutExtra("messageType", "GENERIC").PutExtra("messageTitle", "News").PutExtra("messageBody", "Road closed in the centre")
                .PutExtra("messageIdObject", "").PutExtra("messageIdUser", "");
            using var again = new TestPhone(dir, intent);
            again.AssertOn("NewMapPage");
            Assert.True(again.WaitFor("Road closed in the centre"), again.Screen);
        }

        // A wrong code is refused; the right one signs in, registers the push token and asks for personal data.
        [Fact]
        public void SignInRefusesAWrongCodeThenRegistersThePushToken()
        {
            using var phone = new TestPhone();
            var number = TestServer.NewNumber();
            phone.Do("pick 1 0");
            phone.Do($"type 2 {number}");
            phone.Tap("Continue");
            var code = phone.LastSmsCode();
            phone.Do("type 1 " + (code == "00000" ? "11111" : "00000"));
            phone.Tap("Confirm");
            Assert.Contains("The code is not correct.", phone.Screen);
            Assert.NotEqual("ACTIVE", User(number).State);

            phone.Do($"type 1 {code}");
            phone.Tap("Confirm");
            phone.AssertOn("UserAddressPage");
            var user = User(number);
            Assert.Equal("ACTIVE", user.State);
            Eventually(() => { lock (Store.Sync) return Store.Devices.Any(d => d.DeviceToken == DeviceToken && d.IDUser == user.ID && !d.IsDeleted); },
                "the push token is registered for the user");
        }

        // E-mail checked per field, address from the suggestions, invitation link used, saved on the server.
        [Fact]
        public void PersonalDataAreSavedWithTheInvitationCode()
        {
            var inviter = new UserRec { Phone = "+39" + TestServer.NewNumber(), State = "ACTIVE", InvitationCode = Guid.NewGuid() };
            lock (Store.Sync) Store.Users.Add(inviter);
            using var phone = new TestPhone();
            AndroidDevice.InvokeOnUiThread(() =>
                PendingIntent.GetActivity(AndroidDevice.AppContext, 0, new Intent(AndroidDevice.AppContext, typeof(Crowd.Alerting.Droid.MainActivity))
                { Data = Android.Net.Uri.Parse("https://www.safety-alerts.example/invite/" + inviter.InvitationCode) }, 0).Send());
            phone.SignIn();
            phone.AssertOn("UserAddressPage");

            TypeInto(phone, 1, "Via XX");
            phone.Tap("Via XX Settembre 20");
            TypeInto(phone, 2, "mario@");
            Assert.Contains("The e-mail is not valid.", phone.Screen);
            TypeInto(phone, 2, "mario@example.com");
            Assert.DoesNotContain("The e-mail is not valid.", phone.Screen);
            phone.Tap("Continue");
            CloseOnboarding(phone);

            var user = User(phone.Number);
            Assert.Equal("mario@example.com", user.Email);
            Assert.Equal("Via XX Settembre 20, 24122 Bergamo BG, Italy", user.Address);
            Assert.Equal("Bergamo", user.Locality);
            Eventually(() => user.InvitationUsed, "the invitation code is used");
        }

        // From the profile a taken user name is refused, a free one is saved, the newsletter switched off.
        [Fact]
        public void ProfileEditRefusesATakenUserNameAndSavesAFreeOne()
        {
            using var phone = OnTheMap();
            var user = User(phone.Number);
            lock (Store.Sync) user.FlagNewsletter = DateTime.Now;
            phone.Tap("My profile");
            phone.Tap("Zone address");
            phone.AssertOn("UserAddressPage");
            Assert.Contains("The username is not valid.", phone.Screen);
            TypeInto(phone, 1, "anna");
            Assert.DoesNotContain("The username is not valid.", phone.Screen);
            phone.Tap("Save");
            Assert.Contains("This username is already used.", phone.Screen);
            phone.Tap("OK");

            var name = "mario" + phone.Number.Substring(phone.Number.Length - 5);
            TypeInto(phone, 1, name);
            TypeInto(phone, 2, "Mario");
            TypeInto(phone, 3, "Rossi");
            phone.Tap("switch on");
            phone.Tap("Save");
            Assert.Contains("Information saved", phone.Screen);
            phone.Tap("OK");
            phone.AssertOn("ProfilePage");
            Assert.Contains(name, phone.Screen);
            Assert.Equal((name, "Mario", "Rossi"), (user.UserName, user.Name, user.Surname));
            Assert.Null(user.FlagNewsletter);
            Assert.Equal("Via XX Settembre 1, Bergamo", user.Address);
        }

        // Without consents the map shows the overlay; OK records the three dates.
        [Fact]
        public void ConsentOverlayRecordsTheThreeDates()
        {
            using var phone = OnTheMap(consents: false);
            Assert.True(phone.WaitFor("By tapping OK you accept them."), phone.Screen);
            phone.Tap("button \"OK\"");
            Assert.DoesNotContain("By tapping OK you accept them.", phone.Screen);
            var user = User(phone.Number);
            Assert.NotNull(user.FlagPersonalDataProtection);
            Assert.NotNull(user.FlagTermsOfUse);
            Assert.NotNull(user.FlagLicenseRestriction);
        }

        // Resume refreshes the user and flags from the server.
        [Fact]
        public void ResumeRefreshesTheUserAndFlags()
        {
            using var phone = OnTheMap();
            var user = User(phone.Number);
            phone.Do("sleep");
            lock (Store.Sync) { user.UserName = "renamed" + phone.Number; user.AlertShowLimit = 3; }
            phone.Do("resume");
            Eventually(() => Crowd.Alerting.Helpers.Settings.UserLoggedIn?.UserName == "renamed" + phone.Number, "the user is refreshed");
            Assert.Equal(3, Crowd.Alerting.Helpers.Settings.AlertShowLimit);
        }

        // A user the server marks DELETED sees the block page on resume.
        [Fact]
        public void DeletedUserSeesTheBlockPageOnResume()
        {
            using var phone = OnTheMap();
            phone.Do("sleep");
            lock (Store.Sync) { var u = User(phone.Number); u.State = "DELETED"; u.TokenLogin = null; }
            phone.Do("resume");
            phone.AssertOn("BlockPage");
            Assert.True(phone.WaitFor("Your account has been blocked."), phone.Screen);
        }

        // Logout unregisters the device and shows the login screen.
        [Fact]
        public void LogoutUnregistersTheDevice()
        {
            using var phone = OnTheMap();
            phone.Tap("Log out");
            phone.AssertOn("LoginPage");
            lock (Store.Sync)
                Assert.True(Store.Devices.Single(d => d.DeviceToken == DeviceToken).IsDeleted);
            Assert.Null(Crowd.Alerting.Helpers.Settings.UserLoggedIn);
        }

        // After confirmation the server deletes the account and the app logs out.
        [Fact]
        public void DeleteMyAccountLogsOut()
        {
            using var phone = OnTheMap();
            var user = User(phone.Number);
            phone.Tap("My profile");
            phone.Tap("Delete my account");
            Assert.Contains("Do you really want to delete your account?", phone.Screen);
            Assert.Equal("ACTIVE", user.State);
            phone.Tap("button \"OK\"");
            phone.AssertOn("LoginPage");
            Assert.Equal("DELETED", user.State);
        }
    }
}
