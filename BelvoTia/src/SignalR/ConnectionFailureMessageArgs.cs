/*
 * Event arguments carrying the message of the exception behind a connection failure. The message
 * may be null when there was no exception.
 */
using System;

namespace BelvoTia.SignalR
{
    public class ConnectionFailureMessageArgs : EventArgs
    {
        public ConnectionFailureMessageArgs(string exceptionMessage)
        {
            ExceptionMessage = exceptionMessage;
        }

        public string ExceptionMessage { get; }
    }
}
