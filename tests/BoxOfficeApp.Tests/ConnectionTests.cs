/*
 * Tests how the app registers with the cloud, stays connected, and handles being barred, refused
 * or unable to reach the hub. Most tests mark a since time before acting, then use WaitFor to find
 * what the app sent to the shared cloud after it. Some restart a Till on the config file of an
 * earlier one, so that the saved registration is what the new app starts from. Private state is
 * read by reflection where nothing public shows it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using Xunit;

namespace BoxOfficeApp.Tests
{
    [Collection("cloud")]
    public class ConnectionTests
    {
        private readonly CloudStandIn _cloud;

        public ConnectionTests(CloudStandIn cloud)
        {
            _cloud = cloud;
        }

        [Fact]
        public void RegisteringConnectsToTheHubAndPingsWithTheConnection()
        {
            // Taken before the Till exists, so pings sent right after registration are not missed.
            var since = DateTime.UtcNow;
            using (var till = new Till())
            {
                Assert.False(till.WaitFor<SellaroConnectionChanged>().IsRegistered);

                till.Register();

                var appId = till.App.Config.AppBlobId.ToString();
                Assert.NotEqual("0", appId);
                Assert.Equal(CloudStandIn.Client, till.App.Config.ClientName);
                // The second ping must come at least 1.5 s after since, so the app is seen pinging
                // more than once, and each ping carries a connection id.
                var pings = Enumerable.Range(0, 2).Select(i => _cloud.WaitFor("ping", since.AddSeconds(i * 1.5), p => p["connectionId"] != null)).ToList();
                Assert.All(pings, p => Assert.Equal("1.0.0.0", (string)p["version"]));
                Assert.Contains("\"EncryptedSecret\"", File.ReadAllText(till.ConfigFile));
            }
        }

        [Fact]
        public void AnEmptyConfigFileStartsTheAppUnregistered()
        {
            // GetTempFileName creates an empty file, which becomes the config file.
            using (var till = new Till(Path.GetTempFileName()))
            {
                Assert.False(till.WaitFor<SellaroConnectionChanged>().IsRegistered);
            }
        }

        /// <summary>
        /// GetField returns null when no such field exists, so renaming either field makes the test
        /// fail with a NullReferenceException.
        /// </summary>
        private static object Field(object owner, string name) =>
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        [Fact]
        public void AStoppedAppDoesNotGoOnReportingThatItIsStuck()
        {
            using (var till = new Till())
            {
                till.Register();

                till.App.Sellaro.Stop();

                var failureLogTimer = (System.Timers.Timer)Field(Field(till.App.Sellaro, "_appSignalRClient"), "_failureLogTimer");
                Assert.False(failureLogTimer.Enabled);
            }
        }

        [Fact]
        public void ABarredAppForgetsItsSecretAndStaysDisconnected()
        {
            string configFile;
            int appId;
            using (var till = new Till())
            {
                till.Register();
                configFile = till.ConfigFile;
                appId = till.App.Config.AppBlobId;
            }

            // The bar is set after the first Till is disposed, so it is the restart that meets it.
            // The finally lifts the bar with DELETE even if an assertion fails.
            _cloud.Post("/admin/bar/" + appId, new byte[0]);
            var since = DateTime.UtcNow;
            try
            {
                using (var restarted = new Till(configFile))
                {
                    restarted.WaitFor<SellaroConnectionChanged>(m => !m.IsRegistered && !m.Connected);
                    Assert.False(restarted.App.Config.IsRegistered);
                    Assert.Contains("\"EncryptedSecret\":null", File.ReadAllText(configFile));
                    _cloud.WaitFor("isappbarred", since);
                    // After the barred check is seen, a second passes, and no connect recorded
                    // since then shows the app did not go on to connect.
                    Thread.Sleep(1000);
                    Assert.DoesNotContain(_cloud.Received("connect"), r => (DateTime)r["at"] >= since);
                }
            }
            finally
            {
                _cloud.Post("/admin/bar/" + appId, new byte[0], "DELETE");
            }
        }

        [Fact]
        public void AFailedRegistrationIsExplainedAndPutsTheOldRegistrationBack()
        {
            using (var till = new Till())
            {
                till.Register();
                var secret = till.App.Config.EncryptedSecret;

                // The client name nowhere is expected to give 404 and the wrong token 401. After
                // both refusals, the client name and secret from the first registration must be
                // unchanged.
                till.Gui.Send(new RegisterMeMessage { ClientName = "nowhere", AppName = "Box office", RegistrationToken = CloudStandIn.Token });
                var unknown = till.WaitFor<ErrorOccurredMessage>();
                till.Gui.Send(new RegisterMeMessage { ClientName = CloudStandIn.Client, AppName = "Box office", RegistrationToken = "wrong" });
                var refused = till.WaitFor<ErrorOccurredMessage>();

                Assert.Equal("The remote server returned an error: (404) Not Found.", unknown.Message);
                Assert.Equal("The remote server returned an error: (401) Unauthorized.", refused.Message);
                Assert.Equal(ErrorMessageVisitorSource.RegisterMe, unknown.ErrorMessageVisitorSource);
                Assert.Equal(CloudStandIn.Client, till.App.Config.ClientName);
                Assert.Equal(secret, till.App.Config.EncryptedSecret);
            }
        }

        [Fact]
        public void ConnectionFailuresPastTheFifthRetryAreLoggedRemotely()
        {
            string configFile;
            using (var till = new Till())
            {
                till.Register();
                configFile = till.ConfigFile;
            }

            var since = DateTime.UtcNow;
            // The hub address points at a path with no hub, so each connection attempt fails. The
            // long WaitFor timeout leaves room for the retries before a remote log appears.
            using (new Till(configFile, config => config.BoxOfficeFunctionAppUri = new Uri(CloudStandIn.Url + "/nohub")))
            {
                var log = _cloud.WaitFor("log", since, l => ((string)l["text"]).Contains("HttpRequestException"), 30000);
                Assert.Contains("404", (string)log["text"]);
            }
        }

        [Fact]
        public void SavedSettingsGoToTheCloudAndTheAppReconnects()
        {
            using (var till = new Till())
            {
                till.Register();
                var since = DateTime.UtcNow;
                var settings = till.App.Config.UserSettings;
                settings.ChipAndPinProvider = Sellaro.Common.ChipAndPin.ChipAndPinProvider.YesPay;
                settings.YesPayTerminalPort = 10123;

                // Saving is expected to do three things: send the settings to the cloud,
                // reconnect, and write the new port to the config file.
                till.Gui.Send(new SaveLocalConfigMessage(settings));

                var details = _cloud.WaitFor("UpdateServiceDetailsMessage", since);
                Assert.Equal(10123, (int)details["UserSettings"]["YesPayTerminalPort"]);
                _cloud.WaitFor("connect", since);
                Assert.Contains("10123", File.ReadAllText(till.ConfigFile));
            }
        }
    }
}
