using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using BelvoTia;
using log4net;
using log4net.Appender;
using Newtonsoft.Json.Linq;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using Sellaro.IPC;
using Sellaro.IPC.Messages;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BoxOfficeApp.Tests
{
    public static class TestLog
    {
        /// <summary>
        /// Nothing here clears the appender, so events pile up over the whole run, and Logged also
        /// matches text that an earlier test logged.
        /// </summary>
        public static readonly MemoryAppender Memory = new MemoryAppender();
        public static readonly ILog Log;

        /// <summary>
        /// Configure runs before the logger is fetched, so every message sent through Log ends up
        /// in Memory.
        /// </summary>
        static TestLog()
        {
            log4net.Config.BasicConfigurator.Configure(Memory);
            Log = LogManager.GetLogger("BoxOfficeApp.Tests");
        }

        /// <summary>
        /// A message matches if its rendered text contains the given text anywhere, not only if it
        /// equals it.
        /// </summary>
        public static bool Logged(string text) => Memory.GetEvents().Any(e => e.RenderedMessage.Contains(text));
    }

    /// <summary>
    /// The cloud stand-in (stubs/Cloud) on the port the tests' App.config names.
    /// </summary>
    public class CloudStandIn : IDisposable
    {
        /// <summary>
        /// The process is started with --urls set to this value, and every request the class makes
        /// is built from it.
        /// </summary>
        public const string Url = "https://localhost:5444";
        public const string Client = "venue";
        public const string Token = "venue-registration-token";
        private readonly Process _process;

        public CloudStandIn()
        {
            var cloud = Path.Combine(BoxOffice.Tests.Repository.Root, "stubs", "Cloud");
            // Runs the already built Debug Cloud.dll from stubs/Cloud. The constructor does not
            // wait for the process; it polls /health below.
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(cloud, "bin", "Debug", "net10.0", "Cloud.dll")}\" --urls {Url}")
            {
                WorkingDirectory = cloud,
                UseShellExecute = false
            });
            // Polls at most 60 times, 500 ms apart, so it waits about 30 seconds. Any
            // WebException, such as a refused connection or an error status, counts as not ready
            // yet.
            for (var i = 0; i < 60; i++)
            {
                try
                {
                    new WebClient().DownloadString(Url + "/health");
                    return;
                }
                catch (WebException)
                {
                    Thread.Sleep(500);
                }
            }
            throw new TimeoutException("The cloud stand-in did not start");
        }

        public void Push(string json, bool gzip = false)
        {
            // The gzip flag becomes "true" or "false" in lower case in the query string. The JSON
            // is sent as UTF-8 bytes.
            Post($"/admin/push/{Client}?gzip={gzip.ToString().ToLower()}", Encoding.UTF8.GetBytes(json));
        }

        public void Post(string path, byte[] body, string method = "POST")
        {
            new WebClient().UploadData(Url + path, method, body);
        }

        public JObject[] Received(string kind)
        {
            // When kind is null, the concatenation leaves "kind=" empty. WaitFor uses that call to
            // list every message received when it gives up.
            return JArray.Parse(new WebClient().DownloadString(Url + "/admin/received?kind=" + kind)).Cast<JObject>().ToArray();
        }

        /// <summary>
        /// The body of the first message of that kind received since the given time that matches.
        /// </summary>
        public JObject WaitFor(string kind, DateTime since, Func<JObject, bool> match = null, int timeoutMs = 20000)
        {
            var watch = Stopwatch.StartNew();
            // Fetches the whole list again on each pass, 200 ms apart, until timeoutMs runs out
            // (20 s by default).
            while (watch.ElapsedMilliseconds < timeoutMs)
            {
                // Drops entries older than since. A body that starts with "{" is parsed as JSON,
                // and any other body is wrapped as {"text": body}, so match always receives a
                // JObject.
                var found = Received(kind).Where(r => (DateTime)r["at"] >= since)
                    .Select(r => (JObject)(r["body"].ToString().StartsWith("{") ? JObject.Parse(r["body"].ToString()) : new JObject { ["text"] = r["body"] }))
                    .FirstOrDefault(b => match == null || match(b));
                if (found != null) return found;
                Thread.Sleep(200);
            }
            throw new TimeoutException("The cloud received no " + kind + "; it has " + string.Join(", ", Received(null).Select(r => r["kind"])));
        }

        public void Dispose()
        {
            // Runs when xUnit disposes the collection fixture after the last test in "cloud".
            _process.Kill();
        }
    }

    /// <summary>
    /// Each test class marked [Collection("cloud")] gets this one CloudStandIn through its
    /// constructor.
    /// </summary>
    [CollectionDefinition("cloud")]
    public class CloudCollection : ICollectionFixture<CloudStandIn>
    {
    }

    /// <summary>
    /// BoxOfficeApp as its start joins it, with its own config file and IPC name, and a tray
    /// program's IPC client named as the console session's.
    /// </summary>
    public class Till : IDisposable
    {
        public readonly Program App;
        public readonly IpcMessengerClient Gui;
        public readonly string ConfigFile;
        /// <summary>
        /// The client's handler adds to this queue and WaitFor takes from it. Messages that WaitFor
        /// skips are removed for good, so later calls never see them.
        /// </summary>
        private readonly BlockingCollection<IpcMessage> _fromApp = new BlockingCollection<IpcMessage>();

        public Till(string configFile = null, Action<LocalAppConfig> arrange = null)
        {
            // By default each Till gets a new temp config path, so no saved state carries over
            // from one test to the next. Passing configFile lets a test reuse one.
            ConfigFile = configFile ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            // A Guid hub name keeps this Till's IPC apart from any other Till or test host running
            // at the same time.
            var hub = "BoxOfficeApp" + Guid.NewGuid().ToString("N");
            App = new Program(ConfigFile, hub, TestLog.Log);
            // In the test host BoxOfficeApp.exe is not the entry assembly that gives the version.
            App.Config.Version = typeof(Program).Assembly.GetName().Version;
            // arrange sees the config after Version is set and before App.Start is called.
            arrange?.Invoke(App.Config);
            App.Start();
            Gui = new IpcMessengerClient(BelvoTiaIpc.GuiNameForSession(0), hub, BelvoTiaIpc.AppService, TestLog.Log);
            // The handler is attached before Start, so messages the app sends as soon as the
            // client connects are not lost.
            Gui.MessageReceived += (sender, e) => _fromApp.Add(e.Message);
            // The exception filter catches failures for i from 0 to 19. The 21st failed Start
            // therefore propagates, after about 5 seconds of 250 ms sleeps.
            for (var i = 0; ; i++)
            {
                try
                {
                    Gui.Start();
                    return;
                }
                catch (Exception) when (i < 20)
                {
                    Thread.Sleep(250);
                }
            }
        }

        public T WaitFor<T>(Func<T, bool> match = null, int timeoutMs = 20000) where T : IpcMessage
        {
            var watch = Stopwatch.StartNew();
            // Each take waits only for the time left. Math.Max keeps the wait at 0 once the time
            // is used up, so an empty queue then ends the loop at once.
            while (_fromApp.TryTake(out var message, Math.Max(0, timeoutMs - (int)watch.ElapsedMilliseconds)))
            {
                if (message is T wanted && (match == null || match(wanted))) return wanted;
            }
            throw new TimeoutException("BoxOfficeApp sent no " + typeof(T).Name);
        }

        public void Register(string client = CloudStandIn.Client, string token = CloudStandIn.Token)
        {
            Gui.Send(new RegisterMeMessage { ClientName = client, AppName = "Box office", RegistrationToken = token });
            // Returns only once the app reports that it is both connected and registered. Earlier
            // connection messages are discarded from the queue.
            WaitFor<SellaroConnectionChanged>(m => m.Connected && m.IsRegistered);
        }

        public void Dispose()
        {
            // The test's client is closed before the app's cloud connection and its own IPC side.
            Gui.Dispose();
            App.Sellaro.Stop();
            App.Gui.Dispose();
        }
    }
}
