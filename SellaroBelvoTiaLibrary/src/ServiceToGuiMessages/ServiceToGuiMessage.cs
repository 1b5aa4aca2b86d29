/*
 * Base IPC message; each subclass implements Accept so visitors dispatch on the concrete type.
 */
using System;
using Sellaro.IPC.Messages;

namespace Sellaro.BelvoTia.Library.ServiceToGuiMessages
{
    [Serializable]
    public abstract class ServiceToGuiMessage : IpcMessage
    {
        public abstract void Accept(IServiceToGuiMessageVisitor visitor);
    }
}
