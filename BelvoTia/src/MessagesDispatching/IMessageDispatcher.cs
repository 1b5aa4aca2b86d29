/*
 * Contract for registering handlers by message type and dispatching raw string messages to them.
 */
using System;

namespace BelvoTia.MessagesDispatching
{
    public interface IMessageDispatcher
    {
        void AddHandler(Type messageType, object handler);
        void Dispatch(string message);
    }
}
