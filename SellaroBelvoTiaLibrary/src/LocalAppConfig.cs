/*
 * Holds the local app's configuration in two parts. One part is read from the process's
 * appSettings on first use and cached. The other part is persisted: Json.NET serializes
 * EncryptedSecret, ClientName, GuiSessionIds, UserSettings and AppBlobId, because only those
 * public properties lack JsonIgnore. The auth secret is kept only in encrypted form through the
 * injected IEncryption. The URL getters put ClientName into config templates, so ClientName should
 * be set before they are read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Sellaro.BelvoTia.Library.Cryptography;

namespace Sellaro.BelvoTia.Library
{
    public class LocalAppConfig
    {
        [JsonIgnore]
        public IEncryption Encryption { get; set; }

        /// <summary>
        /// Starts with default user settings, so UserSettings is non-null until something replaces
        /// it.
        /// </summary>
        public LocalAppConfig(IEncryption encryption)
        {
            Encryption = encryption;
            UserSettings = new LocalAppUserSettings();
        }

        [JsonIgnore]
        public Uri BoxOfficeFunctionAppUri
        {
            get
            {
                // A cached or assigned value is returned without reading config. A missing key
                // gives null, and new Uri then throws.
                if (_boxOfficeFunctionAppUri != null)
                {
                    return _boxOfficeFunctionAppUri;
                }

                _boxOfficeFunctionAppUri = new Uri(AppSettings.Get("BoxOfficeFunctionAppUri"));

                return _boxOfficeFunctionAppUri;
            }
            set
            {
                _boxOfficeFunctionAppUri = value;
            }
        }

        [JsonIgnore]
        public string LoggingFunctionKey
        {
            get
            {
                // Null means not loaded, so a key absent from config is looked up again on every
                // read.
                if (_loggingFunctionKey != null)
                {
                    return _loggingFunctionKey;
                }

                _loggingFunctionKey = AppSettings.Get("LoggingFunctionKey");

                return _loggingFunctionKey;
            }
            set
            {
                _loggingFunctionKey = value;
            }
        }

        [JsonIgnore]
        public string IsAppBarredFunctionKey
        {
            get
            {
                if (_isAppBarredFunctionKey != null)
                {
                    return _isAppBarredFunctionKey;
                }

                _isAppBarredFunctionKey = AppSettings.Get("IsAppBarredFunctionKey");

                return _isAppBarredFunctionKey;
            }
            set
            {
                _isAppBarredFunctionKey = value;
            }
        }
        
        [JsonIgnore]
        public int PingFrequencyInSeconds
        {
            get
            {
                // Zero means not loaded, so a configured 0 is parsed again on every read.
                // int.Parse throws on a missing or non-numeric value.
                if (_pingFrequencyInSeconds != 0)
                {
                    return _pingFrequencyInSeconds;
                }

                _pingFrequencyInSeconds = int.Parse(AppSettings.Get("PingFrequencyInSeconds"));

                return _pingFrequencyInSeconds;
            }
            set
            {
                _pingFrequencyInSeconds = value;
            }
        }

        public string EncryptedSecret { get; set; }

        public string ClientName { get; set; }

        private int[] _guiSessionIds = null;
        /// <summary>
        /// A null backing array reads as empty. The setter copies the sequence into an array, so
        /// later changes to the caller's collection don't show.
        /// </summary>
        public IEnumerable<int> GuiSessionIds
        {
            get => _guiSessionIds ?? new int[] { };
            set => _guiSessionIds = value?.ToArray();
        }

        /// <summary>
        /// Registration is judged only by a non-blank stored secret; whether that secret decrypts
        /// is not checked.
        /// </summary>
        [JsonIgnore]
        public bool IsRegistered => !string.IsNullOrWhiteSpace(EncryptedSecret);

        [JsonIgnore]
        public string PathToGuiBinary => AppSettings.Get("PathToGuiExe");

        private Uri _updateInstallerUri = null;
        [JsonIgnore]
        public Uri InstallerUrl
        {
            get
            {
                if (_updateInstallerUri != null)
                {
                    return _updateInstallerUri;
                }

                // A missing key throws on Replace, and a null ClientName just removes the
                // placeholder. The prefix check is case-sensitive, so "HTTPS:" is rejected.
                var value = AppSettings.Get("SellaroUpdateUrl").Replace("{clientname}", ClientName);
                if (!value.StartsWith("https:"))
                    throw new Exception("sellaroUpdateUrl must start with https:");

                // The URL is cached after the first success, so a later ClientName change does not
                // alter it.
                _updateInstallerUri = new Uri(value);

                return _updateInstallerUri;
            }
            set => _updateInstallerUri = value; 
        }

        [JsonIgnore]
        private static NameValueCollection AppSettings => ConfigurationManager.AppSettings;
        public LocalAppUserSettings UserSettings { get; set; }
        
        private Version _version = null;
        [JsonIgnore]
        public Version Version
        {
            get
            {
                if (_version == null)
                {
                    // The version is null when there is no managed entry assembly, and a null
                    // result is looked up again on the next read.
                    _version = Assembly.GetEntryAssembly()?.GetName().Version;
                }

                return _version;
            }
            set => _version =  value;
        }

        [JsonIgnore]
        public Uri ApiUrl
        {
            get
            {
                // The URL is rebuilt on every read, so unlike InstallerUrl it follows the current
                // ClientName.
                var result = new Uri(AppSettings.Get("SellaroApiUrl").Replace("{clientname}", ClientName));
                if (result.Scheme != "https")
                    throw new Exception("result.Scheme must be https");
                return result;
            }
        }

        [JsonIgnore]
        public Uri BelvoTiaApiUrl => ApiUrl;

        public int AppBlobId { get; set; }

        private int _pingFrequencyInSeconds;
        private string _loggingFunctionKey;
        private string _isAppBarredFunctionKey;
        private Uri _boxOfficeFunctionAppUri;
        
        public void GenerateNewAuthSecret()
        {
            // 32 random bytes become a 44-character base64 string, which is the secret text. Each
            // call replaces the stored secret.
            byte[] randomBytes = new byte[32]; 
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(randomBytes);
            }

            string authText = Convert.ToBase64String(randomBytes);
            EncryptedSecret = Encryption.Encrypt(authText, DataProtectionScope.CurrentUser);
        }
        
        public string GetAuthSecret()
        {
            // Uses the same scope as GenerateNewAuthSecret. EncryptedSecret is null or blank until
            // a secret is generated or loaded.
            return Encryption.Decrypt(EncryptedSecret, DataProtectionScope.CurrentUser);
        }

    }
}
