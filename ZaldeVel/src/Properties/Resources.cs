using System.Drawing;

namespace ZaldeVel.Properties
{
    /// <summary>
    /// The tray icons, embedded in the assembly; the art is a blank placeholder. Each is loaded
    /// once, so setting the tray icon to the one it already shows changes nothing.
    /// </summary>
    internal static class Resources
    {
        internal static readonly Icon TrayAlertIcon = Load("TrayAlertIcon");

        internal static readonly Icon TrayConnectedIcon = Load("TrayConnectedIcon");

        private static Icon Load(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("ZaldeVel.Properties." + name + ".ico"))
            {
                return new Icon(stream);
            }
        }
    }
}
