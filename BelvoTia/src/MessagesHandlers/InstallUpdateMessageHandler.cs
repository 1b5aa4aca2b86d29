using System;
using BelvoTia.Messages;

namespace BelvoTia.MessagesHandlers
{
    /// <summary>
    /// Runs an update check when the cloud asks for one.
    /// </summary>
    public class InstallUpdateMessageHandler : IMessageHandler<InstallUpdateMessage>
    {
        private readonly AppUpdater _appUpdater;

        public InstallUpdateMessageHandler(AppUpdater appUpdater)
        {
            _appUpdater = appUpdater ?? throw new ArgumentNullException(nameof(appUpdater));
        }

        public void Handle(InstallUpdateMessage message)
        {
            // Not asked for by the user, so the update waits while the settings window is open.
            _appUpdater.CheckForUpdate(false);
        }
    }
}
