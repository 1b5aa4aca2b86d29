/*
 * Tests the tray program's parts from outside: the connection state behind the tray icon, its text
 * and balloons, the connection diagnosis, the update balloons, the error dialogs, the Open menu
 * item and the one-copy rule. Fakes for the timer, the diagnosis and HTTP let each test drive time
 * and network answers by hand. Dialogs are read and closed through Windows.Answer, while a real
 * IPC server and real processes are used where the link or the session is itself under test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using BoxOffice.Tests;
using log4net;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using Sellaro.IPC;
using Sellaro.IPC.Messages;
using Xunit;

namespace ZaldeVel.Tests
{
    /// <summary>
    /// Elapsed fires only when a test calls Elapse, synchronously and with null event arguments;
    /// Start and Stop only flip Running, so a test can see whether the timer was armed.
    /// </summary>
    public class FakeTimer : ITimer
    {
        public bool Running { get; private set; }
        public double Interval { get; set; }
        public event ElapsedEventHandler Elapsed;
        public void Start() => Running = true;
        public void Stop() => Running = false;
        public void Elapse() => Elapsed?.Invoke(this, null);
    }

    public class TrayTests
    {
        /// <summary>
        /// Returns whatever Failure holds, NoInternetAccess unless changed, so balloons can be
        /// checked without a network.
        /// </summary>
        private class Diagnosis : IConnectionDiagnostic
        {
            public DiagnosticFailure Failure = DiagnosticFailure.NoInternetAccess;
            public DiagnosticFailure Diagnose() => Failure;
        }

        [Fact]
        public void TheTrayIconFollowsTheServiceAndTheCloudAndDiagnosesAConnectionThatStaysDown()
        {
            var icon = new NotifyIcon();
            var timer = new FakeTimer();
            var diagnosis = new Diagnosis();
            var state = new AppGuiConnectionState(icon, new ConnectionNotifier(diagnosis, timer));

            // With the service link up but no cloud report yet, the icon shows Connecting with the
            // alert icon and the timer is armed to diagnose a connection that stays down.
            state.IpcConnectedChanged(new IpcConnectedChangedEventArgs(true));
            Assert.Equal(AppConstants.Connecting, icon.Text);
            Assert.Same(Properties.Resources.TrayAlertIcon, icon.Icon);
            Assert.True(timer.Running);

            state.SellaroConnectionChanged(new SellaroConnectionChanged(true, true));
            Assert.Equal(AppConstants.Connected, icon.Text);
            Assert.Same(Properties.Resources.TrayConnectedIcon, icon.Icon);
            Assert.Equal(AppConstants.SuccessfulConnection, icon.BalloonTipText);
            Assert.False(timer.Running);

            // Losing the cloud changes the text at once but keeps the old balloon; only the
            // timer's elapse runs the diagnosis and shows its result as a warning.
            state.SellaroConnectionChanged(new SellaroConnectionChanged(false, true));
            Assert.Equal(AppConstants.Connecting, icon.Text);
            Assert.Equal(AppConstants.SuccessfulConnection, icon.BalloonTipText);
            timer.Elapse();
            Assert.Equal(AppConstants.NotConnectedToInternet, icon.BalloonTipText);
            Assert.Equal(ToolTipIcon.Warning, icon.BalloonTipIcon);

            // With the service link down the balloon points to the service even though the
            // diagnosis still returns NoInternetAccess.
            state.IpcConnectedChanged(new IpcConnectedChangedEventArgs(false));
            Assert.Equal(AppConstants.NotConnected, icon.Text);
            timer.Elapse();
            Assert.Equal(AppConstants.EnsureServiceRunning, icon.BalloonTipText);

            state.SellaroConnectionChanged(new SellaroConnectionChanged(false, false));
            timer.Elapse();
            Assert.Equal(AppConstants.EnsureRegistrationCorrect, icon.BalloonTipText);
        }

        private class Answers : IHttpClient
        {
            /// <summary>
            /// Each request goes to whatever Send holds at that moment, so the test swaps it
            /// between diagnoses to script the answers.
            /// </summary>
            public Func<HttpRequestMessage, Task<HttpResponseMessage>> Send;
            public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request) => Send(request);
        }

        [Fact]
        public void TheDiagnosisTellsNoInternetASlowOneAndAnUnreachableCloud()
        {
            var asked = new List<string>();
            var http = new Answers();
            var diagnostic = new ConnectionDiagnostic(http, "https://localhost:5444/");
            Func<HttpStatusCode, int, Func<HttpRequestMessage, Task<HttpResponseMessage>>> answer = (health, delayMs) => async request =>
            {
                asked.Add(request.RequestUri.AbsoluteUri);
                if (request.RequestUri.Host == "www.google.com") await Task.Delay(delayMs);
                return new HttpResponseMessage(request.RequestUri.Host == "www.google.com" ? HttpStatusCode.OK : health);
            };

            // Cases in order: an HttpRequestException means no internet, a google answer after
            // 1600 ms counts as slow, a prompt google answer with a 503 from the cloud means the
            // cloud is unreachable, and all OK leaves the failure Unknown.
            http.Send = request => Task.FromException<HttpResponseMessage>(new HttpRequestException("no route to host"));
            Assert.Equal(DiagnosticFailure.NoInternetAccess, diagnostic.Diagnose());
            http.Send = answer(HttpStatusCode.OK, 1600);
            Assert.Equal(DiagnosticFailure.SlowInternet, diagnostic.Diagnose());
            http.Send = answer(HttpStatusCode.ServiceUnavailable, 0);
            Assert.Equal(DiagnosticFailure.UnableToReachSellaro, diagnostic.Diagnose());
            http.Send = answer(HttpStatusCode.OK, 0);
            Assert.Equal(DiagnosticFailure.Unknown, diagnostic.Diagnose());
            // A timeout on every request also counts as no internet, while a timeout on the cloud
            // alone, with google answering, means the cloud is unreachable.
            http.Send = request => Task.FromException<HttpResponseMessage>(new TaskCanceledException("timed out"));
            Assert.Equal(DiagnosticFailure.NoInternetAccess, diagnostic.Diagnose());
            http.Send = request => request.RequestUri.Host == "www.google.com" ? answer(HttpStatusCode.OK, 0)(request) : Task.FromException<HttpResponseMessage>(new TaskCanceledException("timed out"));
            Assert.Equal(DiagnosticFailure.UnableToReachSellaro, diagnostic.Diagnose());
            // The cloud check asks the base address with health appended.
            Assert.Contains("https://localhost:5444/health", asked);
        }

        [Fact]
        public void EachUpdateStageShowsItsBalloon()
        {
            var icon = new NotifyIcon();
            var status = new AppGuiUpdateAppStatus(icon);
            // Each stage is checked by balloon title and icon; only the failed check and the
            // failed update show as warnings.
            var expected = new Dictionary<UpdateAppStatus, (string, ToolTipIcon)>
            {
                [UpdateAppStatus.CheckingForUpdates] = (AppConstants.CheckingForUpdate, ToolTipIcon.Info),
                [UpdateAppStatus.UpdateNotAvailable] = (AppConstants.NoUpdatesAvailable, ToolTipIcon.Info),
                [UpdateAppStatus.ErrorCheckingForUpdates] = (AppConstants.UpdateCheckFailed, ToolTipIcon.Warning),
                [UpdateAppStatus.InstallingAvailableUpdate] = (AppConstants.InstallingUpdates, ToolTipIcon.Info),
                [UpdateAppStatus.UpdateSuccessful] = (AppConstants.UpdatesSuccessful, ToolTipIcon.Info),
                [UpdateAppStatus.UpdateFailed] = (AppConstants.UpdateFailed, ToolTipIcon.Warning)
            };

            foreach (var stage in expected)
            {
                status.UpdateAppStatusChanged(new UpdateAppStatusMessage(stage.Key));
                Assert.Equal(stage.Value, (icon.BalloonTipTitle, icon.BalloonTipIcon));
            }
        }

        [Fact]
        public void RegistrationErrorsAreExplainedAndOtherErrorsShownWhole()
        {
            using var turn = ProgramIpcNames.Take();
            var gui = new AppGui(LogManager.GetLogger("test"));
            try
            {
                // A WebException whose message is NotFound or Unauthorized on a RegisterMeMessage
                // becomes the matching registration explanation; on any other request it is shown
                // as its message, then the inner exception's message in parentheses on a new line.
                Assert.Contains(AppConstants.ClientNameNotRecognised, Windows.Answer(() =>
                    gui.Visit(new ErrorOccurredMessage(new WebException(AppConstants.NotFound), "RegisterMeMessage"))));
                Assert.Contains(AppConstants.RegistrationTokenNotRecognised, Windows.Answer(() =>
                    gui.Visit(new ErrorOccurredMessage(new WebException(AppConstants.Unauthorized), "RegisterMeMessage"))));
                var other = Windows.Answer(() =>
                    gui.Visit(new ErrorOccurredMessage(new WebException(AppConstants.NotFound, new IOException("disk full")), "TestPrintMessage")));
                Assert.Contains(AppConstants.NotFound + "\n(disk full)", other);
            }
            finally
            {
                gui.Dispose();
            }
        }

        [Fact]
        public void OpenCanBeClickedAgainAfterARequestThatFailed()
        {
            using var turn = ProgramIpcNames.Take();
            var gui = new AppGui(LogManager.GetLogger("test"));
            // Reaches the private tray icon by reflection so its Open item can be clicked as a
            // user would.
            var menu = ((NotifyIcon)typeof(AppGui).GetField("_notifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gui)).ContextMenu;
            var open = menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Open");
            // BoxOfficeApp's end of the link, which is not there at first.
            var requests = new BlockingCollection<IpcMessage>();
            var service = new IpcMessengerServer(BelvoTiaIpc.HubIdentifier, BelvoTiaIpc.AppService, LogManager.GetLogger("test"));
            service.MessageReceived += (sender, e) => requests.Add(e.Message);
            try
            {
                // Before the server starts, the click itself throws IpcException.
                Assert.Throws<IpcException>(() => open.PerformClick());
                service.Start();
                // The server may need a moment before it accepts connections, so the click is
                // retried up to 50 times, 200 ms apart after each IpcException, stopping once any
                // request has arrived.
                for (var i = 0; i < 50 && requests.Count == 0; i++)
                {
                    try { open.PerformClick(); } catch (IpcException) { Thread.Sleep(200); }
                }
                Assert.True(requests.TryTake(out var first, 5000) && first is OpenAppGuiMainFormMessage, "Open was not sent once the service was there");

                // The service could not open the window: it answers with an error.
                Windows.Answer(() => gui.Visit(new ErrorOccurredMessage(new WebException(AppConstants.Unauthorized), "OpenAppGuiMainFormMessage")));
                // The error reply to the first Open must not keep this click from sending a second
                // Open.
                open.PerformClick();

                Assert.True(requests.TryTake(out var again, 5000) && again is OpenAppGuiMainFormMessage, "the second Open was not sent");
            }
            finally
            {
                gui.Dispose();
                service.Dispose();
            }
        }

        [Fact]
        public void OnlyOneCopyRunsInASession()
        {
            using var turn = ProgramIpcNames.Take();
            // Runs the built program under mono twice: the first gets 3 seconds to start and must
            // still be running, and the second must exit on its own within 10 seconds while the
            // first keeps running.
            var program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZaldeVel.exe");
            var first = Process.Start(new ProcessStartInfo("mono", $"\"{program}\"") { UseShellExecute = false });
            try
            {
                Thread.Sleep(3000);
                Assert.False(first.HasExited);

                var second = Process.Start(new ProcessStartInfo("mono", $"\"{program}\"") { UseShellExecute = false });

                Assert.True(second.WaitForExit(10000), "a second copy kept running");
                Assert.False(first.HasExited);
            }
            finally
            {
                // Killed in finally so the first copy is stopped whether or not the asserts pass.
                first.Kill();
            }
        }
    }
}
