using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using log4net;
using Sellaro.BelvoTia.Library;

namespace BelvoTia
{
    /// <summary>
    /// Runs update installers and starts and stops the tray program named by PathToGuiExe.
    /// </summary>
    public class ProcessManager : IProcessManager
    {
        private readonly LocalAppConfig _config;
        private readonly ILog _log;

        public ProcessManager(LocalAppConfig config, ILog log)
        {
            _config = config;
            _log = log;
        }

        /// <summary>
        /// Saves the installer to the temporary folder and starts it without waiting, since it may
        /// replace and restart this program.
        /// </summary>
        public void InstallUpdate(Stream installerStream)
        {
            var installer = Path.Combine(Path.GetTempPath(), "BoxOfficeAppInstaller.exe");
            using (var file = File.Create(installer))
            {
                installerStream.CopyTo(file);
            }

            _log.Info("Starting the installer " + installer);
            Process.Start(new ProcessStartInfo(installer) { UseShellExecute = false });
        }

        public void StartGuiProcess()
        {
            _log.Info("Starting " + _config.PathToGuiBinary);
            Process.Start(new ProcessStartInfo(_config.PathToGuiBinary) { UseShellExecute = false });
        }

        public void KillGuiProcesses()
        {
            foreach (var process in GuiProcesses())
            {
                process.Kill();
            }
        }

        /// <summary>
        /// Session 0 holds services and has no desktop, so a tray program there cannot be seen.
        /// </summary>
        public Task KillAllSessionLessGuis()
        {
            return Task.Run(() =>
            {
                foreach (var process in GuiProcesses().Where(p => p.SessionId == 0))
                {
                    _log.Info("Killing the session-less tray program " + process.Id);
                    process.Kill();
                }
            });
        }

        private Process[] GuiProcesses()
        {
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(_config.PathToGuiBinary));
        }
    }
}
