using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.CSharp;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using Xunit;

namespace BoxOfficeApp.Tests
{
    [Collection("cloud")]
    public class UpdateTests
    {
        private readonly CloudStandIn _cloud;

        public UpdateTests(CloudStandIn cloud)
        {
            _cloud = cloud;
        }

        /// <summary>
        /// The running app is 1.0.0.0, so 1.0.0 is no update and 2.0.0 is one.
        /// </summary>
        private void Publish(string version, byte[] installer)
        {
            _cloud.Post("/admin/installer?version=" + version, installer);
        }

        private static UpdateAppStatus[] Stages(Till till, int count)
        {
            // Takes the next count status messages in the order they arrive, each with the default
            // 20 s timeout. Any other message types that arrive between them are discarded.
            return Enumerable.Range(0, count).Select(i => till.WaitFor<UpdateAppStatusMessage>().UpdateAppStatus).ToArray();
        }

        [Fact]
        public void AnInstallUpdateMessageDownloadsAndRunsThePublishedInstaller()
        {
            var marker = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".installed");
            var installer = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe");
            // Compiles a small executable whose Main writes "2.0.0" into the marker file. The
            // marker path is spliced into a verbatim string literal.
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = installer },
                "class Installer { static void Main() { System.IO.File.WriteAllText(@\"" + marker + "\", \"2.0.0\"); } }");
            Assert.Empty(compiled.Errors);
            Publish("1.0.0", new byte[] { 1 });
            using (var till = new Till())
            {
                till.Register();
                Publish("2.0.0", File.ReadAllBytes(installer));
                try
                {
                    _cloud.Push("{\"Type\":\"InstallUpdate\"}");

                    Assert.Equal(new[] { UpdateAppStatus.CheckingForUpdates, UpdateAppStatus.InstallingAvailableUpdate, UpdateAppStatus.UpdateSuccessful }, Stages(till, 3));
                    // Waits up to 10 s (50 passes of 200 ms) for the installer to write the
                    // marker, because it may run after the success status has arrived.
                    for (var i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(200);
                    Assert.Equal("2.0.0", File.ReadAllText(marker));
                }
                finally
                {
                    // Restores 1.0.0 even if the asserts failed, so later tests in the collection
                    // find no update.
                    Publish("1.0.0", new byte[] { 1 });
                }
            }
        }

        [Fact]
        public void AManualCheckSaysWhenThereIsNoUpdate()
        {
            Publish("1.0.0", new byte[] { 1 });
            using (var till = new Till())
            {
                till.Register();

                // This message from the tray side asks for a check on demand; it is the manual
                // check.
                till.Gui.Send(new RequestUpdateMessage());

                Assert.Equal(new[] { UpdateAppStatus.CheckingForUpdates, UpdateAppStatus.UpdateNotAvailable }, Stages(till, 2));
            }
        }

        [Fact]
        public void AnUnaskedUpdateWaitsWhileTheSettingsWindowIsOpen()
        {
            Publish("1.0.0", new byte[] { 1 });
            using (var till = new Till())
            {
                till.Register();
                // Marks the settings window as open. The 500 ms pause gives the app time to act on
                // it before since is taken and the push is sent.
                till.Gui.Send(new GuiActiveStateChangeMessage(true));
                Thread.Sleep(500);
                var since = DateTime.UtcNow;

                _cloud.Push("{\"Type\":\"InstallUpdate\"}");
                Thread.Sleep(2000);
                Assert.DoesNotContain(_cloud.Received("update"), r => (DateTime)r["at"] >= since);

                till.Gui.Send(new GuiActiveStateChangeMessage(false));
                _cloud.WaitFor("update", since);
                Assert.Equal(new[] { UpdateAppStatus.CheckingForUpdates, UpdateAppStatus.UpdateNotAvailable }, Stages(till, 2));
            }
        }
    }
}
