/*
 * Immutable GUI-to-service message that reports one flag, whether the GUI is active, and
 * dispatches itself to the visitor's matching Visit overload.
 */
using System;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public class GuiActiveStateChangeMessage : GuiToServiceMessage
    {
        private readonly bool _isGuiActive;

        public GuiActiveStateChangeMessage(bool isGuiActive)
        {
            _isGuiActive = isGuiActive;
        }
        public bool IsGuiActive => _isGuiActive;

        public override void Accept(IGuiToServiceMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
