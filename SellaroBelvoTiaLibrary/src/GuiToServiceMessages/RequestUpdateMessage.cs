/*
 * GUI-to-service message with no payload; its type alone selects the update handler on the
 * visitor.
 */
using System;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public class RequestUpdateMessage : GuiToServiceMessage
    {
        public override void Accept(IGuiToServiceMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
