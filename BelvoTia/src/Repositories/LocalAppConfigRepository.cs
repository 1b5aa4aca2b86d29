using System;
using System.IO;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.Cryptography;

namespace BelvoTia.Repositories
{
    /// <summary>
    /// Loads and saves the local app config to a defined path.
    /// </summary>
    public class LocalAppConfigRepository : ILocalAppConfigRepository
    {
        private readonly string _configFilePath;
        private readonly ILog _log;
        private readonly IEncryption _encryption;
                
        public event EventHandler Saved;
        public event EventHandler Loaded;

        public LocalAppConfigRepository(string configFilePath, ILog log, IEncryption encryption)
        {
            _configFilePath = configFilePath;
            _log = log;
            _encryption = encryption;
        }

        /// <summary>
        /// The file is written in full each time, replacing any earlier content, and Saved is
        /// raised afterwards only when asked for.
        /// </summary>
        public void Save(LocalAppConfig localAppConfig, bool raiseOnSaved = true)
        {
            string jsonConfig = JsonConvert.SerializeObject(localAppConfig);
            File.WriteAllText(_configFilePath, jsonConfig);

            if (raiseOnSaved)
            {
                Saved?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Loaded is raised even when reading failed and the defaults were returned.
        /// </summary>
        public LocalAppConfig Load()
        {
            var localAppConfig = new LocalAppConfig(_encryption); // An app config with defaults set
            localAppConfig = ReturnCurrentLocalAppConfig(localAppConfig); // A copy of the last good saved version
            Loaded?.Invoke(this, EventArgs.Empty);
            return localAppConfig;
        }

        private LocalAppConfig ReturnCurrentLocalAppConfig(LocalAppConfig localAppConfig)
        {
            // Recover as much as possible from the current AppConfig - if we can't load it as we know what a good config should look like, then return with a basic config
            try
            {
                // Deserialising creates a new object, so the encryption service has to be attached
                // again after reading. An empty file gives no object, and the defaults stay.
                localAppConfig = JsonConvert.DeserializeObject<LocalAppConfig>(File.ReadAllText(_configFilePath)) ?? localAppConfig;
                localAppConfig.Encryption = _encryption;
            }
            catch (Exception e)
            {
                _log.Error("An error has occured", e);
            }
                        
            return localAppConfig;
        }
    }
}
