/*
 * Exception type carrying only a message about a failed connection.
 */
using System;

namespace BelvoTia.SignalR
{
    public class ConnectionFailedException : Exception
    {
        public ConnectionFailedException(string message) : base(message)
        {
        }
    }
}
