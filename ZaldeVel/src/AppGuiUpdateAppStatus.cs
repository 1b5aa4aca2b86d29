/*
 * Turns update-status messages from the service into balloon tips on the shared tray icon. It
 * picks a title and detail pair from AppConstants for each status and uses a warning icon for the
 * two failure statuses.
 */
using System.Windows.Forms;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;

namespace ZaldeVel
{
    internal class AppGuiUpdateAppStatus
    {
        private readonly NotifyIcon _notifyIcon;

        /// <summary>
        /// This value is passed to ShowBalloonTip as the timeout in milliseconds.
        /// </summary>
        private const int _notifyTimeoutMs = 1000;

        public AppGuiUpdateAppStatus(NotifyIcon notifyIcon)
        {
            _notifyIcon = notifyIcon;
        }

        public void UpdateAppStatusChanged(UpdateAppStatusMessage message)
        {
            Notify(message.UpdateAppStatus);
        }

        private void Notify(UpdateAppStatus updateAppStatus)
        {
            // A status outside these six cases shows nothing.
            switch (updateAppStatus)
            {
                case UpdateAppStatus.CheckingForUpdates:
                    DisplayNotification(AppConstants.CheckingForUpdate, AppConstants.CheckingForUpdateDetail, false);
                    break;
                case UpdateAppStatus.UpdateNotAvailable:
                    DisplayNotification(AppConstants.NoUpdatesAvailable, AppConstants.NoUpdatesAvailableDetail, false);
                    break;
                case UpdateAppStatus.InstallingAvailableUpdate:
                    DisplayNotification(AppConstants.InstallingUpdates, AppConstants.InstallingUpdatesDetail, false);
                    break;
                // ErrorCheckingForUpdates and UpdateFailed are the only statuses shown as
                // failures, with a warning icon; the others use the information icon.
                case UpdateAppStatus.ErrorCheckingForUpdates:
                    DisplayNotification(AppConstants.UpdateCheckFailed, AppConstants.UpdateCheckFailedDetails, true);
                    break;
                case UpdateAppStatus.UpdateSuccessful:
                    DisplayNotification(AppConstants.UpdatesSuccessful, AppConstants.UpdatesSuccessfulDetail, false);
                    break;
                case UpdateAppStatus.UpdateFailed:
                    DisplayNotification(AppConstants.UpdateFailed, AppConstants.UpdateFailedDetail, true);
                    break;
            }
        }

        private void DisplayNotification(string message, string details, bool isFailure)
        {
            // Sets the balloon title, text and icon on the same icon that AppGuiConnectionState
            // uses, so an update balloon and a connection balloon replace each other's texts.
            _notifyIcon.BalloonTipTitle = message;
            _notifyIcon.BalloonTipText = details;
            _notifyIcon.BalloonTipIcon = isFailure ? ToolTipIcon.Warning : ToolTipIcon.Info;
            _notifyIcon.ShowBalloonTip(_notifyTimeoutMs);
        }
    }
}
