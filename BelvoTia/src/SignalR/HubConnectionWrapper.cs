/*
 * Adapts a SignalR HubConnection to IHubConnectionWrapper. It turns the hub's "sendMessage" calls
 * and its Closed, Reconnected and Reconnecting callbacks into ordinary .NET events, so the client
 * can be tested against the interface.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;

namespace BelvoTia.SignalR
{
    /// <summary>
    /// A wrapper for HubConnection, to make it testable - the SignalR implementation does not expose an interface.
    /// </summary>
    public class HubConnectionWrapper : IHubConnectionWrapper
    {
        private readonly HubConnection _hubConnection;

        public string ConnectionId => _hubConnection?.ConnectionId;

        public HubConnectionState? HubConnectionState => _hubConnection?.State;

        public void Close()
        {
            // StopAsync is started but not awaited, so Close returns before the connection has
            // actually stopped.
            _hubConnection.StopAsync();
        }

        public HubConnectionWrapper(HubConnection hubConnection)
        {
            _hubConnection = hubConnection;
            // Each string the hub sends under the method name "sendMessage" is raised as
            // OnReceiveMessage.
            _hubConnection.On<string>("sendMessage", message =>
            {
                OnReceiveMessage?.Invoke(this, new MessageArgs(message));
            });
            // These handlers run on the thread pool through Task.Run. A close or reconnect without
            // an exception gives a null ExceptionMessage.
            _hubConnection.Closed += async (error) => await Task.Run(() => OnClosed?.Invoke(this, new ConnectionFailureMessageArgs(error?.Message)));
            _hubConnection.Reconnected += async (error) => await Task.Run(() => OnReconnected?.Invoke(this, EventArgs.Empty));
            _hubConnection.Reconnecting += async (error) => await Task.Run(() => OnReconnecting?.Invoke(this, new ConnectionFailureMessageArgs(error?.Message)));
        }

        public Task StartAsync(CancellationToken token)
        {
            return _hubConnection.StartAsync(token);
        }

        public event EventHandler<MessageArgs> OnReceiveMessage;

        public event EventHandler<ConnectionFailureMessageArgs> OnClosed;

        public event EventHandler OnReconnected;

        public event EventHandler<ConnectionFailureMessageArgs> OnReconnecting;
    }
}
