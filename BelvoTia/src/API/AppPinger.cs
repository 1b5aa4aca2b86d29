/*
 * Posts a ping to the function app's ping endpoint. The auth secret, app id, client name and OS
 * and framework versions go as headers, and the app version goes as a JSON body, plus the
 * connection id when one is given. The secret is read from config on the first ping and cached
 * until ClearAuthSecret drops it, so the next ping reads it again. Each ping runs under a Polly
 * retry policy, and failures after the last try are logged, not thrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using log4net;
using Polly;
using Sellaro.BelvoTia.Library;

namespace BelvoTia.API
{
    public class AppPinger : IAppPinger
    {
        private readonly LocalAppConfig _config;
        private readonly IWebClientFactory _webClientFactory;
        private readonly ILog _log;
        /// <summary>
        /// Not readonly: Ping fills it lazily and ClearAuthSecret resets it to null.
        /// </summary>
        private string _authSecret;
        private readonly string _osVersion;
        private readonly string _frameworkVersion;
        
        public AppPinger(LocalAppConfig config, IWebClientFactory webClientFactory, string osVersion, string frameworkVersion, ILog log)
        {
            _config = config;
            _webClientFactory = webClientFactory;
            _log = log;
            _osVersion = osVersion;
            _frameworkVersion = frameworkVersion;
        }

        public void ClearAuthSecret()
        {
            _authSecret = null;
        }
        
        public async Task Ping(string connectionId)
        {
            try
            {
                // Read outside the retry policy, so a failure here is not retried and goes
                // straight to the catch blocks below.
                if (_authSecret == null)
                {
                    _authSecret = _config.GetAuthSecret();
                }

                // RetryAsync(5) means one attempt plus up to five retries; the callback only logs
                // the failed attempt's exception before the next one starts.
                await Policy
                    .Handle<Exception>()
                    .RetryAsync
                    (
                        5,
                        async (exception, retryNumber) =>
                        {
                            await Task.Run(() =>
                            {
                                _log.Error("Failed to ping,retrying", exception);
                            });
                        }
                    )
                    .ExecuteAsync
                    (
                        async () =>
                        {
                            _log.Info(string.IsNullOrEmpty(connectionId)
                                ? "Sending Ping message with no connectionId, version " + _config.Version
                                : "Sending Ping message with connectionId: " + connectionId + ", version " + _config.Version);

                            // Each attempt gets a fresh client, so the headers go into an empty
                            // collection every time and never duplicate across retries.
                            using (IWebClient webClient = _webClientFactory.Create())
                            {
                                if (_config.UserSettings?.WebProxy != null)
                                {
                                    webClient.Proxy = _config.UserSettings.WebProxy;
                                }
                                
                                webClient.Headers.Add("secret", _authSecret);
                                webClient.Headers.Add("appId", _config.AppBlobId.ToString());
                                webClient.Headers.Add("clientName", _config.ClientName);
                                webClient.Headers.Add("osVersion", _osVersion);
                                webClient.Headers.Add("frameworkVersion", _frameworkVersion);

                                string data = GetPingBody(connectionId);
                                Uri functionAppUri = ComposePingUri();
                                await webClient.UploadStringTaskAsync(functionAppUri, "POST", data);
                            }

                            _log.Info("Ping message with connectionId: " + connectionId + " sent successfully");
                        }
                    );
            }
            catch (IOException e)
            {
                // Receives whatever the final attempt threw: IO failures are logged as a warning,
                // anything else as an error.
                _log.Warn("Failed to send Ping message after 5 retries, exception: " + e.Message);
            }
            catch (Exception e)
            {
                _log.Error("Unhandled exception occurred while sending Ping message after 5 retries", e);
            }
        }

        private string GetPingBody(string connectionId)
        {
            // Null and empty are treated alike: both give a body with only the version property.
            if (string.IsNullOrEmpty(connectionId))
            {
                return JsonConvert.SerializeObject(new
                {
                    version = _config.Version.ToString()
                });
            }

            // The anonymous member takes the parameter's name, so connectionId "abc" gives
            // {"connectionId":"abc","version":"..."}.
            return JsonConvert.SerializeObject(new
            {
                connectionId,
                version = _config.Version.ToString()
            });
        }
        
        private Uri ComposePingUri()
        {
            var localUri = _config.BoxOfficeFunctionAppUri;

            UriBuilder uriBuilder = new UriBuilder(localUri)
            {
                Path = "api/ping"
            };

            return uriBuilder.Uri;
        }
    }
}
