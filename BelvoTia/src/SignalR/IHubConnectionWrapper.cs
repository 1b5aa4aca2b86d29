/*
 * Wraps a SignalR hub connection: start with a cancellation token, close, a connection id, a
 * nullable state, and events for messages, closing, reconnecting and reconnected.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;

namespace BelvoTia.SignalR
{
    public interface IHubConnectionWrapper
    {
        Task StartAsync(CancellationToken token);
        event EventHandler<MessageArgs> OnReceiveMessage;
        event EventHandler<ConnectionFailureMessageArgs> OnClosed;
        event EventHandler OnReconnected;
        event EventHandler<ConnectionFailureMessageArgs> OnReconnecting;
        string ConnectionId { get; }
        HubConnectionState? HubConnectionState { get; }
        void Close();
    }
}
