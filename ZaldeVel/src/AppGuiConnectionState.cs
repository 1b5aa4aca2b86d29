/*
 * Tracks three connection facts: whether the GUI reaches the service over IPC, whether the service
 * reaches Sellaro, and whether the app is registered. It reflects them in the shared tray icon.
 * Each change redraws the tooltip and icon and passes the combined state to ConnectionNotifier,
 * which later calls Notify back through its event to show a balloon.
 */
using System.Windows.Forms;
using Sellaro.IPC;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;

namespace ZaldeVel
{
    internal class AppGuiConnectionState
    {
        private readonly NotifyIcon _notifyIcon;
        /// <summary>
        /// All three flags start false, so until both the IPC and Sellaro reports arrive, the state
        /// counts as disconnected and unregistered.
        /// </summary>
        private bool _connectedToService;
        private bool _connectedToSellaro;
        private bool _isRegistered;

        private readonly ConnectionNotifier _connectionNotifier;

        private const int _notifyTimeout = 1000;

        public AppGuiConnectionState(NotifyIcon notifyIcon, ConnectionNotifier connectionNotifier)
        {
            _notifyIcon = notifyIcon;
            _connectionNotifier = connectionNotifier;

            _connectionNotifier.NotificationEvent += Notify;
        }

        public void IpcConnectedChanged(IpcConnectedChangedEventArgs args)
        {
            _connectedToService = args.Connected;
            ConnectionStateChanged();
        }

        public void SellaroConnectionChanged(SellaroConnectionChanged message)
        {
            _connectedToSellaro = message.Connected;
            _isRegistered = message.IsRegistered;
            ConnectionStateChanged();
        }

        private void ConnectionStateChanged()
        {
            UpdateTrayIcon();

            // The state is connected only when all three flags hold. For example, with IPC up and
            // Sellaro connected but the app not registered, it still reports false, so a failure
            // balloon follows after the notifier's delay.
            var isConnected = _connectedToService && _isRegistered && _connectedToSellaro;
            _connectionNotifier.ConnectionStateChange(isConnected);
        }

        private void UpdateTrayIcon()
        {
            // The checks run in order: no IPC shows Not connected, IPC without Sellaro shows
            // Connecting, and otherwise the icon shows Connected. Registration does not affect the
            // icon.
            if (!_connectedToService)
            {
                _notifyIcon.Text = AppConstants.NotConnected;
                _notifyIcon.Icon = Properties.Resources.TrayAlertIcon;
                return;
            }
            if (!_connectedToSellaro)
            {
                _notifyIcon.Text = AppConstants.Connecting;
                _notifyIcon.Icon = Properties.Resources.TrayAlertIcon;
                return;
            }

            _notifyIcon.Text = AppConstants.Connected;
            _notifyIcon.Icon = Properties.Resources.TrayConnectedIcon;
        }

        private void Notify(DiagnosticNotification diagnosticNotification)
        {
            // Registration and service state override the diagnosis passed in, so an unregistered
            // app always gets the registration balloon, whatever the notifier found.
            if (!_isRegistered)
            {
                DisplayNotification(AppConstants.NotRegistered, AppConstants.EnsureRegistrationCorrect, true);
                return;
            }

            if (!_connectedToService)
            {
                DisplayNotification(AppConstants.NotConnected, AppConstants.EnsureServiceRunning, true);
                return;
            }

            // Once the app is registered and connected to the service, the diagnosis picks the
            // texts. For example, SlowInternetFailure shows the unable-to-connect title with the
            // slow-connection detail and a warning icon.
            switch (diagnosticNotification)
            {
                case DiagnosticNotification.NewConnectionSuccessful:
                    DisplayNotification(AppConstants.Connected, AppConstants.SuccessfulConnection, false);
                    break;
                case DiagnosticNotification.NoInternetAccessFailure:
                    DisplayNotification(AppConstants.UnSuccessfulConnection, AppConstants.NotConnectedToInternet, true);
                    break;
                case DiagnosticNotification.SlowInternetFailure:
                    DisplayNotification(AppConstants.UnSuccessfulConnection, AppConstants.SlowInternetConnection, true);
                    break;
                case DiagnosticNotification.UnableToReachSellaroFailure:
                    DisplayNotification(AppConstants.UnableToReachSellaro, AppConstants.CheckStatusPage, true);
                    break;
                // This covers UnknownFailure and any other value.
                default:
                    DisplayNotification(AppConstants.UnSuccessfulConnection, AppConstants.ContactSupportTeam, true);
                    break;
            }
        }

        private void DisplayNotification(string message, string details, bool isFailure)
        {
            _notifyIcon.BalloonTipTitle = message;
            _notifyIcon.BalloonTipText = details;
            _notifyIcon.BalloonTipIcon = isFailure ? ToolTipIcon.Warning : ToolTipIcon.Info;
            _notifyIcon.ShowBalloonTip(_notifyTimeout);
        }
    }
}
