/*
 * Handles one message type; because T is contravariant, a handler for a base message type also
 * serves derived ones.
 */
using BelvoTia.Messages;

namespace BelvoTia.MessagesHandlers
{
    public interface IMessageHandler<in T> where T : ISellaroToAppMessage
    {
        void Handle(T message);
    }
}
