/*
 * Supplies hub connection wrappers on demand through its single Get method.
 */
namespace BelvoTia.SignalR
{
    public interface IHubConnectionWrapperFactory
    {
        IHubConnectionWrapper Get();
    }
}
