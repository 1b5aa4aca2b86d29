using System;
using System.Collections.Concurrent;
using Sellaro.IPC;
using Sellaro.IPC.Messages;

namespace ZaldeVel.Tests
{
    /// <summary>
    /// Stands in for BoxOfficeApp's end of the IPC link, keeping what the tray program sends.
    /// </summary>
    public class RecordingService : IIpcMessageSender
    {
        public readonly BlockingCollection<IpcMessage> Sent = new BlockingCollection<IpcMessage>();

        public void Send(IpcMessage message) => Sent.Add(message);

        public T Next<T>(Func<T, bool> match = null) where T : IpcMessage
        {
            while (Sent.TryTake(out var message, 20000))
                if (message is T wanted && (match == null || match(wanted))) return wanted;
            throw new TimeoutException("The tray program sent no " + typeof(T).Name);
        }
    }
}
