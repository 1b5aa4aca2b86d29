/*
 * Carries no data; receiving this message type is itself the whole request.
 */
namespace BelvoTia.Messages
{

    public class InstallUpdateMessage : ISellaroToAppMessage
    {
    }
}
