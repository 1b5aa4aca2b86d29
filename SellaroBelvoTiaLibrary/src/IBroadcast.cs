/*
 * Sink for messages of type T. Being contravariant, a broadcaster for a base message type can
 * stand in for a derived one.
 */
namespace Sellaro.BelvoTia.Library
{
    public interface IBroadcast<in T>
    {
        void Broadcast(T message);
    }
}
