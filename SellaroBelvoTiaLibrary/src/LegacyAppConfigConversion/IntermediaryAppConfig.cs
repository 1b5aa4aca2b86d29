/*
 * Settable intermediate shape for legacy app config data: GUI session ids, client name, secrets,
 * blob id and user settings.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Sellaro.BelvoTia.Library.LegacyAppConfigConversion
{
    public class IntermediaryAppConfig
    {
        public IEnumerable<int> GuiSessionIds
        {
            // Never returns null; an unset or null list reads as an empty array.
            get => _guiSessionIds ?? new int[0];
            // Copies the sequence into a new array, so later changes to the source are not seen;
            // null stays null.
            set => _guiSessionIds = value?.ToArray();
        }

        public string ClientName { get; set; }

        public string EncryptedSecret { get; set; }

        public int AppBlobId { get; set; }

        public IntermediaryAppUserSettings UserSettings { get; set; }

        public string AuthSecret { get; set; }

        private int[] _guiSessionIds;
    }
}
