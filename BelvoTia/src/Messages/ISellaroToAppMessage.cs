namespace BelvoTia.Messages
{
    /// <summary>
    /// A message from the cloud that MessageDispatcher hands to its handler.
    /// </summary>
    public interface ISellaroToAppMessage
    {
    }
}
