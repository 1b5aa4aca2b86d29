/*
 * Checks the cloud for a new installer and installs it, broadcasting each stage to the tray
 * programs. CheckForUpdate holds a lock for the whole download and install, so checks run one
 * after another. A 404 ends the check as no update, and any other failure is reported as an error.
 * While the settings window is active, an unrequested check only sets a held flag, which
 * GuiActiveStateChanged replays once the window goes inactive.
 */
using System;
using System.IO;
using System.Net;
using log4net;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using Sellaro.IPC.Messages;
using BelvoTia.API;

namespace BelvoTia
{
    /// <summary>
    /// Downloads the installer that the cloud publishes for this client and hands it to the
    /// process manager, telling the tray programs each stage. The cloud answers 404 while there is
    /// no update. An update the user did not ask for waits while the settings window is open.
    /// </summary>
    public class AppUpdater
    {
        private readonly LocalAppConfig _config;
        private readonly IWebClientFactory _webClientFactory;
        private readonly IBroadcast<IpcMessage> _gui;
        private readonly IProcessManager _processManager;
        private readonly ILog _log;
        /// <summary>
        /// Serialises whole checks, so a replayed held check and a cloud-requested one cannot
        /// download or install at the same time.
        /// </summary>
        private readonly object _checking = new object();
        /// <summary>
        /// Volatile because both flags are read and written outside the lock.
        /// </summary>
        private volatile bool _guiActive;
        private volatile bool _updateHeld;

        public AppUpdater(LocalAppConfig config, IWebClientFactory webClientFactory, IBroadcast<IpcMessage> gui,
            IProcessManager processManager, ILog log)
        {
            _config = config;
            _webClientFactory = webClientFactory;
            _gui = gui;
            _processManager = processManager;
            _log = log;
        }

        public void CheckForUpdate(bool userRequested = false)
        {
            // Tested before taking the lock, so a check that is already running is never held. A
            // user request skips the hold even while the window is open.
            if (_guiActive && !userRequested)
            {
                _log.Info("The settings window is open, so the update waits until it closes");
                _updateHeld = true;
                return;
            }

            lock (_checking)
            {
                // Cleared inside the lock so that a later window close does not start another
                // check for the update this one serves.
                _updateHeld = false;
                Notify(UpdateAppStatus.CheckingForUpdates);
                byte[] installer;
                try
                {
                    installer = DownloadInstaller();
                }
                catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                {
                    _log.Info("No update is available");
                    Notify(UpdateAppStatus.UpdateNotAvailable);
                    return;
                }
                catch (Exception e)
                {
                    _log.Error("Checking for an update failed", e);
                    Notify(UpdateAppStatus.ErrorCheckingForUpdates);
                    return;
                }

                Notify(UpdateAppStatus.InstallingAvailableUpdate);
                try
                {
                    _processManager.InstallUpdate(new MemoryStream(installer));
                    // With the ProcessManager that Program passes in, success means the installer
                    // was started, not that it finished.
                    Notify(UpdateAppStatus.UpdateSuccessful);
                }
                catch (Exception e)
                {
                    _log.Error("Installing the update failed", e);
                    Notify(UpdateAppStatus.UpdateFailed);
                }
            }
        }

        /// <summary>
        /// Closing the settings window runs an update that was held while it was open.
        /// </summary>
        public void GuiActiveStateChanged(bool isGuiActive)
        {
            _guiActive = isGuiActive;
            if (!isGuiActive && _updateHeld)
            {
                // Runs the held check on the caller's thread; _guiActive is already false, so it
                // passes the hold test.
                CheckForUpdate();
            }
        }

        private byte[] DownloadInstaller()
        {
            using (IWebClient webClient = _webClientFactory.Create())
            {
                if (_config.UserSettings?.WebProxy != null)
                {
                    webClient.Proxy = _config.UserSettings.WebProxy;
                }

                webClient.Headers.Add("appId", _config.AppBlobId.ToString());
                webClient.Headers.Add("clientName", _config.ClientName);
                webClient.Headers.Add("version", _config.Version?.ToString());
                _log.Info("Checking for an update at " + _config.InstallerUrl);
                return webClient.DownloadData(_config.InstallerUrl);
            }
        }

        private void Notify(UpdateAppStatus status)
        {
            _gui.Broadcast(new UpdateAppStatusMessage(status));
        }
    }
}
