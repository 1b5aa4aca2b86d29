/*
 * Carries one received IPC message to MessageReceived handlers on either side of the link.
 */
using System;

namespace Sellaro.IPC
{
    public class IpcMessageEventArgs : EventArgs
    {
        public IpcMessageEventArgs(Messages.IpcMessage message)
        {
            Message = message;
        }

        public Messages.IpcMessage Message { get; }
    }
}
