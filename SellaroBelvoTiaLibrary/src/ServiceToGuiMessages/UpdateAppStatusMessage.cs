/*
 * An immutable message carrying one UpdateAppStatus value set in the constructor; Accept passes it
 * to the visitor's matching overload.
 */
using System;

namespace Sellaro.BelvoTia.Library.ServiceToGuiMessages
{
    [Serializable]
    public class UpdateAppStatusMessage : ServiceToGuiMessage
    {
        public UpdateAppStatusMessage(UpdateAppStatus updateAppStatus)
        {
            UpdateAppStatus = updateAppStatus;
        }

        public UpdateAppStatus UpdateAppStatus { get; }

        public override void Accept(IServiceToGuiMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
