/*
 * Keeps a SignalR hub connection open for the app and passes each received message to the
 * dispatcher. Start first checks whether the app is barred. It then gets a wrapper from the
 * factory and retries StartAsync forever with exponential back-off, until it succeeds or Stop
 * cancels it. Only after a successful connect are the wrapper's events wired and the ping
 * scheduler started. Each established or re-established connection pings with its connection ID. A
 * one-minute timer started on reconnecting reports remotely while the connection stays down. Stop
 * cancels pending attempts, waits for them to end and tears everything down so Start can run
 * again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Microsoft.AspNetCore.SignalR.Client;
using Sellaro.BelvoTia.Library;
using BelvoTia.API;
using BelvoTia.MessagesDispatching;
using BelvoTia.Logging;
using BelvoTia.Repositories;
using ITimer = BelvoTia.Utilities.ITimer;
using BelvoTia.Scheduling;
using Polly;

namespace BelvoTia.SignalR
{
    /// <summary>
    /// Establishes a connection to a SignalR Hub and keeps it open.
    /// 
    /// If the connection is closed or fails, it is responsible for resuming the connection.
    /// Uses a retry policy with exponential back off.
    /// </summary>
    public class AppSignalRClient : IAppSignalRClient
    {
        private IHubConnectionWrapper _connectionWrapper;
        private readonly IHubConnectionWrapperFactory _connectionFactory;
        private readonly ILog _log;
        private readonly IMessageDispatcher _sellaroToAppMessageDispatcher;
        private readonly IRetryDelayProvider _retryDelayProvider;
        private readonly IAppPinger _ping;
        private readonly LocalAppConfig _localAppConfig;
        private readonly IScheduler _scheduler;
        private readonly IRemoteLogger _remoteLogger;
        private readonly ITimer _failureLogTimer;
        private readonly IAppBarring _appBarring;
        private readonly ILocalAppConfigRepository _localAppConfigRepository;
        /// <summary>
        /// Holds one token source per retry loop started by StartConnection. Stop cancels every one
        /// of them.
        /// </summary>
        private readonly List<CancellationTokenSource> _cancellationTokenSources;
        /// <summary>
        /// True while the retry loop in StartConnection runs. Start throws while it is set, and
        /// Stop waits for it to clear.
        /// </summary>
        private bool _connecting;
        /// <summary>
        /// Set at the start of Start and cleared only by Stop, so a second Start is ignored even if
        /// the first one returned because the app is barred.
        /// </summary>
        private bool _started;
        /// <summary>
        /// Interval of the failure log timer in milliseconds, which is 60 seconds.
        /// </summary>
        private const int FailureTimerInterval = 60000;
        /// <summary>
        /// Connection errors go to the remote logger only once the retry count exceeds this value,
        /// that is from the sixth retry onward.
        /// </summary>
        private const int MaxRetriesPriorToRemoteLogging = 5;

        public event EventHandler LostConnection;
        public event EventHandler ConnectionEstablished;

        public AppSignalRClient(IHubConnectionWrapperFactory connectionFactory, ILog log, 
            IMessageDispatcher sellaroToAppMessageDispatcher, IRetryDelayProvider retryDelayProvider,
            IAppPinger ping, LocalAppConfig localAppConfig, IScheduler scheduler,
            IRemoteLogger remoteLogger, ITimer failureLogTimer, IAppBarring appBarring, ILocalAppConfigRepository localAppConfigRepository)
        {
            _connectionFactory = connectionFactory;
            _log = log;
            _sellaroToAppMessageDispatcher = sellaroToAppMessageDispatcher;
            _retryDelayProvider = retryDelayProvider;
            _ping = ping;
            _localAppConfig = localAppConfig;
            _scheduler = scheduler;
            _remoteLogger = remoteLogger;
            _cancellationTokenSources = new List<CancellationTokenSource>();
            _failureLogTimer = failureLogTimer;
            _appBarring = appBarring;
            _localAppConfigRepository = localAppConfigRepository;

            // The timer is configured once here. OnReconnecting starts it, and FailureLogTimeout
            // or Stop stops it.
            _failureLogTimer.Interval = FailureTimerInterval;
            _failureLogTimer.Elapsed += (o, e) => FailureLogTimeout();
        }

        public async Task Start()
        {
            if (_connecting)
            {
                throw new InvalidOperationException("The start method cannot be called whilst the connection is being established, call stop first.");
            }

            if (_started)
            {
                _log.Warn("Called Start and the client was already started, returning");
                return;
            }

            _started = true;

            // A barred app returns here without connecting, after its secret has been cleared and
            // saved.
            if (await IsAppBarred())
            {
                return;
            }
            _connectionWrapper = _connectionFactory.Get();
            // When StartConnection returns false, for example after Stop cancels it, no event
            // handlers or ping timer are set up.
            if (await StartConnection())
            {
                ConfigureConnectionWrapper();
                ConfigurePingTimer();
            }
        }

        private async Task<bool> IsAppBarred()
        {
            try
            {
                // A barred app is unregistered by clearing its encrypted secret and saving the
                // config, which raises the repository's Saved event.
                if (await _appBarring.IsAppBarred())
                {
                    _localAppConfig.EncryptedSecret = null;
                    _localAppConfigRepository.Save(_localAppConfig, true);
                    _log.Warn($"App has been determined to be barred and has been unregistered.");
                    return true;
                }
            }
            catch (Exception e)
            {
                // A failed check is logged and treated as not barred, so connecting goes ahead.
                _log.Error("Unhandled exception occurred while checking if app is barred.", e);
            }

            return false;
        }

        private void ConfigureConnectionWrapper()
        {
            _connectionWrapper.OnReceiveMessage += OnReceivedMessage();
            _connectionWrapper.OnClosed += OnConnectionClosed();
            _connectionWrapper.OnReconnected += OnReconnected();
            _connectionWrapper.OnReconnecting += OnReconnecting();
        }

        /// <summary>
        /// The failure timer is started each time reconnecting is raised.
        /// </summary>
        private EventHandler<ConnectionFailureMessageArgs> OnReconnecting()
        {
            return (sender, args) =>
            {
                // The timer is started every time reconnecting is raised, so a reconnect that
                // never completes is reported every minute by FailureLogTimeout.
                _failureLogTimer.Start();
                _log.Warn($"Connection to SignalR has been lost (exception: {args.ExceptionMessage}), reconnecting...");
                LostConnection?.Invoke(this, EventArgs.Empty);
                // If the app's been barred stop attempting to reconnect
                if (IsAppBarred().Result)
                {
                    Stop();
                }
                
            };
        }

        private EventHandler OnReconnected()
        {
            return (sender, args) =>
            {
                // Reconnects go through the same path as the first connect, so a ping with the new
                // connection ID and the ConnectionEstablished event happen again.
                RaiseConnectionEstablishedEvent();
            };
        }

        private EventHandler<ConnectionFailureMessageArgs> OnConnectionClosed()
        {
            return (sender, args) =>
            {
                // A close only logs and raises LostConnection. No new connection attempt is
                // started here.
                _log.Warn($"Connection to SignalR has been lost (exception: {args.ExceptionMessage}).");
                LostConnection?.Invoke(this, EventArgs.Empty);
            };
        }

        private EventHandler<MessageArgs> OnReceivedMessage()
        {
            return (sender, messageArgs) =>
            {
                _log.Debug($"Message received from SignalR: {messageArgs.Message}");
                _sellaroToAppMessageDispatcher.Dispatch(messageArgs.Message);
            };
        }

        private void ConfigurePingTimer()
        {
            // PingFrequencyInSeconds is read once at this point, so a later config change takes
            // effect only after Stop and Start.
            _scheduler.Start(TimeSpan.FromSeconds(_localAppConfig.PingFrequencyInSeconds));
            _scheduler.IntervalElapsed += OnIntervalElapsed;
        }

        private async Task<bool> StartConnection()
        {
            var tokenSource = new CancellationTokenSource();
            _cancellationTokenSources.Add(tokenSource);
            var token = tokenSource.Token;

            var context = new Context("RetryContext");
            context.Add(nameof(CancellationTokenSource), tokenSource);

            _connecting = true;
            int retries = 0;
            // ExecuteAndCaptureAsync returns a result instead of throwing. Result is the bool
            // returned by EstablishConnection, or false if the policy ended with an exception such
            // as cancellation. The nth retry waits ExponentialBackoff(n), for example 200 ms for
            // the first retry and 400 ms for the second.
            var result = await Policy.Handle<Exception>()
                            .WaitAndRetryForeverAsync(
                                attempt => _retryDelayProvider.ExponentialBackoff(attempt),
                                async (exception, time) =>
                                {
                                    // retries is incremented before the handler runs, so the first
                                    // failure is reported as retry 1.
                                    await Task.Run(() => { HandleConnectionError(exception, ++retries, DateTime.UtcNow);}, token);
                                })
                            .ExecuteAndCaptureAsync((ctx, ct) => EstablishConnection(token), context, tokenSource.Token);

            // Cleared once the loop ends, whether by success or by cancellation, which releases
            // the wait in Stop.
            _connecting = false;
            return result.Result;
        }
       
        private async Task<bool> EstablishConnection(CancellationToken token)
        {
            // Checked before each attempt, so once Stop has cancelled, the loop ends with false
            // instead of trying again.
            if (token.IsCancellationRequested)
            {
                return false;
            }

            await _connectionWrapper.StartAsync(token);
            // The event is raised only after StartAsync completes without throwing.
            RaiseConnectionEstablishedEvent();
            return true;
        }

        private void HandleConnectionError(Exception exception, int retries, DateTime utcDateTime)
        {
            // An InvalidOperationException while the hub is not Disconnected means the current
            // connection is in the wrong state to start. A new wrapper is built from the factory,
            // reading the current config again, and the next retry uses it. A null wrapper also
            // takes this path, because its state is then null.
            if (exception.GetType() == typeof(InvalidOperationException) &&
                _connectionWrapper?.HubConnectionState != HubConnectionState.Disconnected)
            {
                _log.Error($"Failed to connect to SignalR hub as it is in the incorrect state (currently: {_connectionWrapper?.HubConnectionState}) to transition. Exception: {exception.Message}. Hub connection will be rebuilt and connection retried...");
                _connectionWrapper = _connectionFactory.Get();
                return;
            }

            var innerException = exception.InnerException;
            // Each inner exception is logged, from the outermost down to the deepest, before the
            // exception itself.
            while(innerException != null)
            {
                _log.Error($"An error occurred while establishing a connection to SignalR (exception: {innerException.Message})");
                innerException = innerException.InnerException;
            }

            _log.Error($"An error occurred while establishing a connection to SignalR (exception: {exception.Message}), retrying...");
            if (retries > MaxRetriesPriorToRemoteLogging)
            {
                _remoteLogger.LogError(exception, utcDateTime);
            }
        }

        public void Stop()
        {
            foreach (var cancellationTokenSource in _cancellationTokenSources)
            {
                cancellationTokenSource.Cancel();
            }

            // Stop blocks the calling thread, checking every 100 ms, until the retry loop has
            // cleared _connecting.
            while(_connecting)
            {
                Thread.Sleep(100);
            }
            // The attempts have ended, so their token sources are done with.
            _cancellationTokenSources.Clear();
            _ping?.ClearAuthSecret();
            
            if (_connectionWrapper != null)
            {
                _connectionWrapper.OnReceiveMessage -= OnReceivedMessage();
                _connectionWrapper.OnClosed -= OnConnectionClosed();
                _connectionWrapper.OnReconnected -= OnReconnected();
                _connectionWrapper.OnReconnecting -= OnReconnecting();
                _connectionWrapper?.Close();
            }

            _failureLogTimer.Stop();
            _scheduler.IntervalElapsed -= OnIntervalElapsed;
            _scheduler.Stop();
            // Clearing _started lets a later Start connect again.
            _started = false;
        }

        private void RaiseConnectionEstablishedEvent()
        {
            _log.Info($"New SignalR connection established with connection id: {_connectionWrapper.ConnectionId}");
            // The ping is sent with the connection ID before ConnectionEstablished is raised.
            _ping.Ping(_connectionWrapper.ConnectionId);
            ConnectionEstablished?.Invoke(this, EventArgs.Empty);
        }

        private void OnIntervalElapsed(object source, EventArgs e)
        {
            // In the case of connection timeouts the null-checker below is there to protect the thread from
            // crashing from the parallel timer. Accessing the raw exception isn't possible from here as this resides within the invoke()
            // method block. ConnectionId is the property that fires the exception and bubbles up to the thread.
            if (_connectionWrapper == null || string.IsNullOrWhiteSpace(_connectionWrapper.ConnectionId))
            {
                return;
            }
            
            _ping.Ping(_connectionWrapper.ConnectionId);
        }

        public void FailureLogTimeout()
        {
            // If connected the timer isn't relevant (as this event only gets hit if disconnected!).
            if (_connectionWrapper.HubConnectionState == HubConnectionState.Connected)
            {
                // Once connected, the timer stops itself, and reporting resumes only when
                // OnReconnecting starts it again.
                _failureLogTimer.Stop();
                return;
            }

            var message = "Stuck waiting to connect to SignalR...";
            _log.Warn(message);
            // Otherwise, each tick while not connected logs a warning and sends a remote error
            // stamped with the current UTC time.
            _remoteLogger.LogError(new Exception(message), DateTime.UtcNow);
        }
    }
}
