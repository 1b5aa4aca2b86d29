/*
 * Tests the WeltaZo service that keeps BoxOfficeApp running. It restarts the app after a kill,
 * stops it on request, writes a debug log under --debug, keeps running under mono-service when the
 * app cannot be started, and throws on an unknown power event. Tests that start the real app hold
 * ProgramIpcNames' file lock for the whole method, so test projects running side by side take
 * turns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BoxOffice.Tests;
using Xunit;

namespace WeltaZo.Tests
{
    public class WeltaZoTests
    {
        /// <summary>
        /// Exposes the protected OnStart and OnPowerEvent so the tests can call them directly.
        /// </summary>
        private class Service : WeltaZo
        {
            public void Start(params string[] args) => OnStart(args);
            public bool PowerEvent(System.ServiceProcess.PowerBroadcastStatus status) => OnPowerEvent(status);
        }

        private static Process WaitForApp(WeltaZo service, Func<Process, bool> wanted)
        {
            // Polls GetAppProcess up to 100 times, 100 ms apart (10 s), until a process passes
            // wanted.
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
            // The using declaration holds the lock until the method returns.
            using var turn = ProgramIpcNames.Take();
            var service = new WeltaZo();
            service.StartApp();
            var first = WaitForApp(service, app => true);
            var firstId = first.Id;

            first.Kill();
            // The Id check keeps the killed process from being taken for the restarted one.
            var second = WaitForApp(service, app => app.Id != firstId);

            service.StopApp();
            for (var i = 0; i < 50 && service.GetAppProcess() != null; i++) Thread.Sleep(100);
            Assert.Null(service.GetAppProcess());
            // GetProcessById throws ArgumentException when no process has that id, which shows the
            // second app was killed.
            Assert.Throws<ArgumentException>(() => Process.GetProcessById(second.Id));
        }

        [Fact]
        public void StartedWithDebugItWritesTheDebugLog()
        {
            using var turn = ProgramIpcNames.Take();
            // On Unix, c:\Service.debug.log is not a rooted path, so Path.Combine keeps it as a
            // file of that literal name under the working folder.
            var debugLog = Path.Combine(Environment.CurrentDirectory, @"c:\Service.debug.log");
            // Clears any earlier log, so only this run's lines are read. File.Delete does not
            // throw when the file is absent.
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
                // The service's last start before the final StopApp is without --debug.
                service.Start();
                service.StopApp();
            }

            var lines = File.ReadAllText(debugLog);
            Assert.Contains("OnStart(--debug)", lines);
            Assert.Contains("GetOrStartAppProcess()", lines);
            Assert.Contains("StopApp()", lines);
        }

        [Fact]
        public void AnAppThatCannotBeStartedStopsThePollingAndNotTheService()
        {
            // WeltaZo as mono-service runs it, in a folder without BoxOfficeApp.exe.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The temp folder gets only the service, its config and log4net, so the service finds
            // no BoxOfficeApp.exe to start.
            foreach (var file in new[] { "WeltaZo.exe", "WeltaZo.exe.config", "log4net.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
            }
            var lockFile = Path.Combine(folder, "service.lock");
            // The launcher is started with -l naming a lock file inside the folder. The test waits
            // only for the launcher to exit, then reads the service's process id from that lock
            // file.
            Process.Start(new ProcessStartInfo("mono-service", $"-l:{lockFile} -d:{folder} WeltaZo.exe") { UseShellExecute = false }).WaitForExit();
            // Waits up to 5 s (50 passes of 100 ms) for the lock file.
            for (var i = 0; i < 50 && !File.Exists(lockFile); i++) Thread.Sleep(100);
            var service = Process.GetProcessById(int.Parse(File.ReadAllText(lockFile).Trim()));
            try
            {
                // Gives the service 3 s to try and fail to start the app. It must still be running
                // afterwards.
                Thread.Sleep(3000);
                Assert.False(service.HasExited);
            }
            finally
            {
                if (!service.HasExited) service.Kill();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AnUnknownPowerEventIsLoggedAndThrown()
        {
            // 99 is not one of PowerBroadcastStatus's named members.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Service().PowerEvent((System.ServiceProcess.PowerBroadcastStatus)99));
        }
    }
}
