/*
 * GUI-to-service registration request. The outgoing RegisterMessage is built from the service's
 * AppConfig plus AppName only. ClientName and RegistrationToken are not passed by
 * CreateAppToSellaroMessage.
 */
using System;
using BelvoTia.Common.Data;
using BelvoTia.Common.Messages;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public class RegisterMeMessage : GuiToServiceMessage
    {
        public string AppName { get; set; }

        public string ClientName { get; set; }

        public string RegistrationToken { get; set; }

        public override void Accept(IGuiToServiceMessageVisitor visitor)
        {
            visitor.Visit(this);
        }

        public RegisterMessage CreateAppToSellaroMessage(AppConfig appConfig)
        {
            return new RegisterMessage(appConfig, AppName);
        }
    }
}
