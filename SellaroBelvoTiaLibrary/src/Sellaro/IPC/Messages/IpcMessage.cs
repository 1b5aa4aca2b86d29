using System;

namespace Sellaro.IPC.Messages
{
    /// <summary>
    /// Base of everything sent between BoxOfficeApp and the tray programs; subclasses must be
    /// serializable.
    /// </summary>
    [Serializable]
    public abstract class IpcMessage
    {
        /// <summary>
        /// The name of the sender, stamped by the sending side.
        /// </summary>
        public string From { get; set; }
    }
}
