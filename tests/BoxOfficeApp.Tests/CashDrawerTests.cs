/*
 * Checks that cash drawer commands open the right drawer, whether they come as cloud pushes (plain
 * or gzipped) or from the tray program, and that the settings window reports the drawers found.
 * The drawer driver is watched through files in one shared folder. The constructor resets that
 * folder before each test. Opened then polls for the file of opened drawers, and the assertions
 * compare its lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using Sellaro.Common;
using BoxOffice.Tests;
using Xunit;

namespace BoxOfficeApp.Tests
{
    /// <summary>
    /// The drawers go through the driver's stand-in, which knows drawers 1 and 3 here.
    /// </summary>
    [Collection("cloud")]
    public class CashDrawerTests
    {
        /// <summary>
        /// The folder shared with the drawer driver: the drawers file lists the drawer numbers it
        /// knows, and the tests expect the opened file to get one line per drawer it opened.
        /// </summary>
        private const string Drivers = "/tmp/mscashdrawer";
        private readonly CloudStandIn _cloud;

        public CashDrawerTests(CloudStandIn cloud)
        {
            _cloud = cloud;
            // xUnit builds a new instance for every test, so this reset runs before each one. The
            // directory is created first because File.Delete throws when the directory is missing,
            // though not when only the file is missing.
            Directory.CreateDirectory(Drivers);
            File.WriteAllText(Path.Combine(Drivers, "drawers"), "1 3\n");
            File.Delete(Path.Combine(Drivers, "opened"));
        }

        private static string[] Opened()
        {
            var opened = Path.Combine(Drivers, "opened");
            // Waits up to 50 × 200 ms, or 10 s, for the file to appear, then half a second more so
            // later lines can land. If the file never appears it returns an empty array, so the
            // assertion fails showing the difference.
            for (var i = 0; i < 50 && !File.Exists(opened); i++) Thread.Sleep(200);
            Thread.Sleep(500);
            return File.Exists(opened) ? File.ReadAllLines(opened) : new string[0];
        }

        [Fact]
        public void ACashDrawerMessageOpensTheDrawerOfThatNameEvenWhenCompressed()
        {
            using (var till = new Till(arrange: config => config.UserSettings.SellaroCashDrawers.Add(new CashDrawer { ID = 3, Name = "Front" })))
            {
                till.Register();

                _cloud.Push("{\"Type\":\"CashDrawer\",\"CashDrawerType\":0,\"CashDrawerName\":\"Front\"}");
                Assert.Equal(new[] { "opened 3" }, Opened());

                // Cleared so that the second read sees only the open caused by the gzipped push.
                File.Delete(Path.Combine(Drivers, "opened"));
                _cloud.Push("{\"Type\":\"CashDrawer\",\"CashDrawerType\":0,\"CashDrawerName\":\"Front\"}", gzip: true);
                Assert.Equal(new[] { "opened 3" }, Opened());
            }
        }

        [Fact]
        public void AnUnknownMessageIsLoggedAndNothingElseHappens()
        {
            using (var till = new Till(arrange: config => config.UserSettings.SellaroCashDrawers.Add(new CashDrawer { ID = 3, Name = "Front" })))
            {
                till.Register();

                // The unknown type goes first, so the open of drawer 3 afterwards shows dispatch
                // carried on past it.
                _cloud.Push("{\"Type\":\"OpenTheSafe\"}");
                _cloud.Push("{\"Type\":\"CashDrawer\",\"CashDrawerType\":0,\"CashDrawerName\":\"Front\"}");

                Assert.Equal(new[] { "opened 3" }, Opened());
                Assert.True(TestLog.Logged("Error dispatching message {\"Type\":\"OpenTheSafe\"}"));
            }
        }

        [Fact]
        public void ATestOpenFromTheTrayProgramOpensThatDrawerOrSaysWhyNot()
        {
            using (var till = new Till())
            {
                till.Gui.Send(new TestOpenCashDrawMessage(new CashDrawer { ID = 1 }));
                Assert.Equal(new[] { "opened 1" }, Opened());

                // Drawer 2 is not in the drawers file, so an error is expected instead of an open.
                till.Gui.Send(new TestOpenCashDrawMessage(new CashDrawer { ID = 2 }));
                Assert.Equal("Cash drawer 2 did not open", till.WaitFor<ErrorOccurredMessage>().Message);
            }
        }

        [Fact]
        public void OpeningTheSettingsWindowAuthenticatesAndSendsTheSettingsWithTheHardwareFound()
        {
            using (var till = new Till())
            {
                till.Register();
                var since = DateTime.UtcNow;

                till.Gui.Send(new OpenAppGuiMainFormMessage());

                var settings = till.WaitFor<OpenGuiMessage>().UserSettings;
                Assert.Contains(PrintedPdf.Printer, settings.AvailablePrinters);
                // The same numbers the constructor wrote to the drawers file.
                Assert.Equal(new byte[] { 1, 3 }, settings.AvailableCashDrawers.ToArray());
                Assert.Equal(till.App.Config.AppBlobId, (int)_cloud.WaitFor("AuthenticateAndOpenGuiMessage", since)["AppBlobId"]);
            }
        }
    }
}
