/*
 * Sends one IPC message; the settings window depends only on this.
 */
namespace Sellaro.IPC
{
    public interface IIpcMessageSender
    {
        void Send(Messages.IpcMessage message);
    }
}
