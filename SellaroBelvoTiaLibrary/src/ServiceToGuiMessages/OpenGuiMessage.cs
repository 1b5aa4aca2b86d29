/*
 * Carries a LocalAppUserSettings instance from service to GUI; Accept routes it to the visitor's
 * OpenGuiMessage overload.
 */
using System;

namespace Sellaro.BelvoTia.Library.ServiceToGuiMessages
{
    [Serializable]
    public class OpenGuiMessage : ServiceToGuiMessage
    {
        public LocalAppUserSettings UserSettings { get; }

        public OpenGuiMessage(LocalAppUserSettings userSettings)
        {
            UserSettings = userSettings;
        }

        public override void Accept(IServiceToGuiMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
