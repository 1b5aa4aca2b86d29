/*
 * Contract for the server API client: it starts and stops, reports connection state with a change
 * event, and registers and sends messages, each returning a string.
 */
using System;
using BelvoTia.Common.Messages;
using BelvoTia.SignalR;

namespace BelvoTia
{
    public interface IAppV2ApiClient
    {
        IAppSignalRClient AppSignalRClient { set; }

        bool IsConnected { get; }

        event Action ConnectedChanged;

        void Start();

        string Send(IServiceToSellaroMessage message);

        string Register(RegisterMessage message, string registrationToken);

        void Stop();
    }
}
