/*
 * Wraps the user settings to send to the cloud; the reference is stored, not copied.
 */
namespace BelvoTia.Common.Messages
{
    public class UpdateServiceDetailsMessage : ServiceToSellaroMessage
    {
        public UpdateServiceDetailsMessage(AppUserSettings userSettings)
        {
            UserSettings = userSettings;
        }

        public AppUserSettings UserSettings { get; }
    }
}
