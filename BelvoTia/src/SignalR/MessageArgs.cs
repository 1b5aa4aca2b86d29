/*
 * Event arguments carrying one string message received from the SignalR hub.
 */
using System;

namespace BelvoTia.SignalR
{
    public class MessageArgs : EventArgs
    {
        public MessageArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
