/*
 * Adapts an IPC messenger server to IBroadcast by passing each message straight to the server's
 * own Broadcast.
 */
using Sellaro.IPC;
using Sellaro.IPC.Messages;

namespace Sellaro.BelvoTia.Library
{
    public class BroadcastIpcMessage : IBroadcast<IpcMessage>
    {
        private readonly IpcMessengerServer _server;

        public BroadcastIpcMessage(IpcMessengerServer server)
        {
            _server = server;
        }

        public void Broadcast(IpcMessage message)
        {
            _server.Broadcast(message);
        }
    }
}
