/*
 * Debounces connection changes into notifications. A loss is reported only if it lasts 30 seconds,
 * and then the diagnostic decides which failure to raise; a recovery is reported once. Callers
 * feed every state change to ConnectionStateChange, and the timer's Elapsed event calls
 * FailureTimeout.
 */
using System.Timers;

namespace ZaldeVel
{
    public class ConnectionNotifier
    {
        private readonly IConnectionDiagnostic _connectionDiagnostic;
        private readonly ITimer _failureNotifyTimer;
        /// <summary>
        /// This is null until the first notification, so the first connected state always raises
        /// NewConnectionSuccessful.
        /// </summary>
        private DiagnosticNotification? _lastRaisedNotification;
        private bool _waitingToNotifyFailure;
        private const int _notifyFailureDelay = 30000;

        public delegate void NotificationEventHandler(DiagnosticNotification diagnosticNotification);
        public event NotificationEventHandler NotificationEvent;

        public ConnectionNotifier(IConnectionDiagnostic connectionDiagnostic, ITimer failureNotifyTimer)
        {
            _connectionDiagnostic = connectionDiagnostic;
            _failureNotifyTimer = failureNotifyTimer;
            _failureNotifyTimer.Elapsed += (o, e) => FailureTimeout();
            _failureNotifyTimer.Interval = _notifyFailureDelay;
            _waitingToNotifyFailure = false;
        }

        public void ConnectionStateChange(bool isConnected)
        {
            if (isConnected)
            {
                if (_waitingToNotifyFailure)
                {
                    _failureNotifyTimer.Stop();
                    _waitingToNotifyFailure = false;
                }

                // After a success, repeated connected reports raise nothing, but a reconnect after
                // a failure notification does. For example, connected, then lost for 10 s, then
                // connected again raises only the first success.
                if (_lastRaisedNotification != DiagnosticNotification.NewConnectionSuccessful) RaiseNotification(DiagnosticNotification.NewConnectionSuccessful);
            }
            else
            {
                // Further disconnected reports do not restart the timer, so the 30 seconds count
                // from the first loss.
                if (_waitingToNotifyFailure) return;
                _failureNotifyTimer.Start();
                _waitingToNotifyFailure = true;
            }
        }

        public void FailureTimeout()
        {
            // A timeout that fires as the connection comes back is stale: no failure is awaited.
            if (!_waitingToNotifyFailure) return;
            // Diagnose runs on the thread that delivers Elapsed, and its result picks the failure;
            // unrecognised results become UnknownFailure.
            switch (_connectionDiagnostic.Diagnose())
            {
                case DiagnosticFailure.NoInternetAccess:
                    RaiseNotification(DiagnosticNotification.NoInternetAccessFailure);
                    break;
                case DiagnosticFailure.SlowInternet:
                    RaiseNotification(DiagnosticNotification.SlowInternetFailure);
                    break;
                case DiagnosticFailure.UnableToReachSellaro:
                    RaiseNotification(DiagnosticNotification.UnableToReachSellaroFailure);
                    break;
                default:
                    RaiseNotification(DiagnosticNotification.UnknownFailure);
                    break;
            }
        }

        private void RaiseNotification(DiagnosticNotification notification)
        {
            // Stopping the timer here keeps it from firing again once a failure is raised, since
            // the timer started by a loss is still running.
            if (_waitingToNotifyFailure)
            {
                _failureNotifyTimer.Stop();
                _waitingToNotifyFailure = false;
            }
            _lastRaisedNotification = notification;
            NotificationEvent?.Invoke(notification);
        }
    }
}
