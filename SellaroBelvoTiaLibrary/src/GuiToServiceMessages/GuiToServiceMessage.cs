/*
 * Base for GUI-to-service IPC messages; each subclass routes itself to its own visitor overload.
 */
using System;
using Sellaro.IPC.Messages;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public abstract class GuiToServiceMessage : IpcMessage
    {
        public abstract void Accept(IGuiToServiceMessageVisitor visitor);
    }
}
