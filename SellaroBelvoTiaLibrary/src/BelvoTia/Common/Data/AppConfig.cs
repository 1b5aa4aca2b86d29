using System.Collections.Generic;

namespace BelvoTia.Common.Data
{
    /// <summary>
    /// The installation's registration and settings as they are sent to the cloud.
    /// </summary>
    public class AppConfig
    {
        public string ClientName { get; set; }
        public int AppBlobId { get; set; }
        public string EncryptedSecret { get; set; }
        public IEnumerable<int> GuiSessionIds { get; set; }
        public AppUserSettings UserSettings { get; set; }
    }
}
