/*
 * Contract for starting and stopping the SignalR client, with events for losing and establishing a
 * connection.
 */
using System;
using System.Threading.Tasks;

namespace BelvoTia.SignalR
{
    public interface IAppSignalRClient
    {
        Task Start();
        
        event EventHandler LostConnection;
        
        event EventHandler ConnectionEstablished;

        void Stop();
    }
}
