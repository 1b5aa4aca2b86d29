/*
 * Holds fixed IPC name constants and builds the GUI name for a Windows session, so session 3
 * yields "Client 3".
 */
using System.Diagnostics;
using System.Security.Principal;

namespace Sellaro.BelvoTia.Library
{
    public static class BelvoTiaIpc
    {
        public const string HubIdentifier = "BoxOfficeApp";
        public const string AppService = "Service";

        public static string MyGuiName => GuiNameForSession(Process.GetCurrentProcess().SessionId);

        public static string GuiNameForSession(int sessionId)
        {
            return "Client " + sessionId;
        }
    }
}
