using BelvoTia.Common.Data;

namespace BelvoTia.Common.Messages
{
    /// <summary>
    /// Asks the cloud to register this installation under AppConfig's client name.
    /// </summary>
    public class RegisterMessage : ServiceToSellaroMessage
    {
        public RegisterMessage(AppConfig appConfig, string appName)
        {
            AppConfig = appConfig;
            AppName = appName;
        }

        public AppConfig AppConfig { get; }
        public string AppName { get; }
    }
}
