using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace WeltaZo.Tests
{
    public class WeltaZoTests
    {
        private class Service : WeltaZo
        {
            public void Start(params string[] args) => OnStart(args);
            public bool PowerEvent(System.ServiceProcess.PowerBroadcastStatus status) => OnPowerEvent(status);
        }

        private static Process WaitForApp(WeltaZo service, Func<Process, bool> wanted)
        {
            for (var i = 0; i < 100; i++)
            {
                var app = service.GetAppProcess();
                if (app != null && wanted(app)) return app;
                Thread.Sleep(100);
            }
            throw new TimeoutException("BoxOfficeApp did not start");
        }

        [Fact]
        public void TheServiceRestartsTheAppWhenItExitsAndKillsItOnStop()
        {
            var service = new WeltaZo();
            service.StartApp();
            var first = WaitForApp(service, app => true);
            var firstId = first.Id;

            first.Kill();
            var second = WaitForApp(service, app => app.Id != firstId);

            service.StopApp();
            for (var i = 0; i < 50 && service.GetAppProcess() != null; i++) Thread.Sleep(100);
            Assert.Null(service.GetAppProcess());
            Assert.Throws<ArgumentException>(() => Process.GetProcessById(second.Id));
        }

        [Fact]
        public void StartedWithDebugItWritesTheDebugLog()
        {
            var debugLog = Path.Combine(Environment.CurrentDirectory, @"c:\Service.debug.log");
            File.Delete(debugLog);
            var service = new Service();
            try
            {
                service.Start("--debug");
                WaitForApp(service, app => true);
            }
            finally
            {
                service.StopApp();
                service.Start();
                service.StopApp();
            }

            var lines = File.ReadAllText(debugLog);
            Assert.Contains("OnStart(--debug)", lines);
            Assert.Contains("GetOrStartAppProcess()", lines);
            Assert.Contains("StopApp()", lines);
        }

        [Fact]
        public void AnUnknownPowerEventIsLoggedAndThrown()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new Service().PowerEvent((System.ServiceProcess.PowerBroadcastStatus)99));
        }
    }
}
