/*
 * Adds no fields; Send posts it under its own type name.
 */
namespace BelvoTia.Common.Messages
{
    public class AuthenticateAndOpenGuiMessage : ServiceToSellaroMessage
    {
    }
}
