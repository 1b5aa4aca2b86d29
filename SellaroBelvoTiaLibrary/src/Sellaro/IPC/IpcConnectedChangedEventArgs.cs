/*
 * Carries whether the IPC link has just come up (true) or been lost (false).
 */
using System;

namespace Sellaro.IPC
{
    public class IpcConnectedChangedEventArgs : EventArgs
    {
        public IpcConnectedChangedEventArgs(bool connected)
        {
            Connected = connected;
        }

        public bool Connected { get; }
    }
}
