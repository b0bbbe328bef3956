using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Crowd.Alerting.Server;
using Microsoft.AspNetCore.Builder;
using Stubs.Device;
using Stubs.Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Crowd.Alerting.Tests
{
    /// <summary>One stub server for the whole run; each test boots its own phone against it.</summary>
    public static class TestServer
    {
        static readonly Lazy<(WebApplication App, string Url)> server = new Lazy<(WebApplication, string)>(() =>
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)l.LocalEndpoint).Port}";
            l.Stop();
            return (ServerHost.StartAsync(url).GetAwaiter().GetResult(), url + "/");
        });

        public static string Url => server.Value.Url;
        public static Store Store => ServerHost.StoreOf(server.Value.App);
        static int numbers;

        /// <summary>Waits (up to the seconds given) for what the app does in the background, say a call reaching the server.</summary>
        public static bool Until(Func<bool> condition, double seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < until) Thread.Sleep(200);
            return condition();
        }

        /// <summary>A phone number nobody has used in this run.</summary>
        public static string NewNumber() => "3" + (400000000 + Environment.ProcessId % 1000 * 10000 + Interlocked.Increment(ref numbers)).ToString();
    }

    /// <summary>The app as MainActivity starts it on a new device, driven through the phone stand-in.</summary>
    public sealed class TestPhone : IDisposable
    {
        public PhoneSession Session { get; }
        public string Screen { get; private set; }
        public string Number { get; private set; }

        public TestPhone(string dataDirectory = null, Android.Content.Intent launchIntent = null)
        {
            if (dataDirectory == null) DeviceState.Reset(); // a new device: no SMS, location or opened URIs of an earlier test
            dataDirectory ??= Path.Combine(Path.GetTempPath(), "crowd-tests", Guid.NewGuid().ToString("N"));
            // a new process has no position, followed trip, zones, certified user, role or trip types of an earlier test
            Crowd.Alerting.App.NoPositionRetrieved = true;
            Crowd.Alerting.App.currentMonitored = "";
            Crowd.Alerting.App.UserAreas = new System.Collections.Generic.List<Crowd.Alerting.Models.UserArea>();
            Crowd.Alerting.App.CertifiedUser = null;
            Crowd.Alerting.App.CertifiedUserRole = null;
            Crowd.Alerting.App.MonitoringConfigsCertUser = null;
            Crowd.Alerting.App.ProfileCertifiedRoleImage = "";
            Session = PhoneSession.Boot(TestServer.Url, dataDirectory, launchIntent);
            Screen = Session.Output();
        }

        public string Do(string command)
        {
            Session.Do(command);
            return Screen = Session.Output();
        }

        public string Tap(string text) => Do($"tap {Session.Find(text)}");
        public string Type(string fieldText, string value) => Do($"type {Session.Find(fieldText)} {value}");

        /// <summary>Waits (up to the seconds given) until the screen shows the text.</summary>
        public bool WaitFor(string text, double seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!Screen.Contains(text) && DateTime.UtcNow < until)
            {
                Session.Settle(0.3);
                Screen = Session.Output();
            }
            return Screen.Contains(text);
        }

        public void AssertOn(string page) =>
            Assert.True(WaitFor("== " + page), $"expected {page}, got:\n{Screen}");

        /// <summary>The code of the last SMS the phone received.</summary>
        public string LastSmsCode()
        {
            for (int i = 0; i < 50; i++)
            {
                lock (DeviceState.SmsInbox)
                    if (DeviceState.SmsInbox.Count > 0)
                        return Regex.Match(DeviceState.SmsInbox.Last().Body, @"\d{4,}").Value;
                Thread.Sleep(100);
            }
            throw new Xunit.Sdk.XunitException("no SMS arrived");
        }

        /// <summary>Signs in through LoginPage with a new number and the SMS code.</summary>
        public TestPhone SignIn(string number = null)
        {
            AssertOn("LoginPage");
            Number = number ?? TestServer.NewNumber();
            Do("pick 1 0");
            Do($"type 2 {Number}");
            Tap("button");
            Do($"type 1 {LastSmsCode()}");
            Do("tap 2");
            return this;
        }

        public void Dispose() => Session.Dispose();
    }
}
