/*
 * An immutable message with two flags set once in the constructor: whether connected and whether
 * registered. Accept routes it to the visitor.
 */
using System;

namespace Sellaro.BelvoTia.Library.ServiceToGuiMessages
{
    [Serializable]
    public class SellaroConnectionChanged : ServiceToGuiMessage
    {
        public SellaroConnectionChanged(bool connected, bool isRegistered)
        {
            Connected = connected;
            IsRegistered = isRegistered;
        }

        public bool Connected { get; }
        public bool IsRegistered { get; }

        public override void Accept(IServiceToGuiMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
