/*
 * Builds a SignalR hub connection from the current app config and wraps it in a
 * HubConnectionWrapper. The URL, auth secret, client name and app ID are read each time Get is
 * called, so a connection built after the config changes uses the new values.
 */
using System;
using log4net;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Sellaro.BelvoTia.Library;
using BelvoTia.Logging;

namespace BelvoTia.SignalR
{
    /// <summary>
    /// Creates a HubConnectionWrapper
    /// </summary>
    public class HubConnectionWrapperFactory : IHubConnectionWrapperFactory
    {
        private readonly LocalAppConfig _config;
        private readonly ILog _log;

        public HubConnectionWrapperFactory(LocalAppConfig config, ILog log)
        {
            _config = config;
            _log = log;
        }

        public IHubConnectionWrapper Get()
        {
            Uri url = _config.BoxOfficeFunctionAppUri;
            string secret = _config.GetAuthSecret();
            string clientName = _config.ClientName;
            int appId = _config.AppBlobId;

            var connection =
                new HubConnectionBuilder()
                    .WithUrl(url, o =>
                    {
                        // The credentials are sent as request headers named secret, clientName and
                        // appId.
                        o.Headers.Add("secret", secret);
                        o.Headers.Add("clientName", clientName);
                        o.Headers.Add("appId", appId.ToString());

                        if (_config.UserSettings?.WebProxy != null)
                        {
                            o.Proxy = _config.UserSettings.WebProxy;
                        }

                        // Long polling is forced only when the setting is true. Otherwise SignalR
                        // chooses the transport itself.
                        if (_config.UserSettings?.UseLongPollingTransport ?? false)
                        {
                            o.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.LongPolling;
                        }
                    })
                    .ConfigureLogging(logging =>
                    {
                        logging.AddProvider(new Log4NetLoggingProvider(_log));
                        // SignalR client logs go to log4net at Information and above. The SignalR
                        // and HTTP connection categories also pass Debug messages.
                        logging.SetMinimumLevel(LogLevel.Information);
                        logging.AddFilter("Microsoft.AspNetCore.SignalR", LogLevel.Debug);
                        logging.AddFilter("Microsoft.AspNetCore.Http.Connections", LogLevel.Debug);
                    })
                    .WithAutomaticReconnect(new SignalRConnectionRetryPolicy())
                    .Build();

            return new HubConnectionWrapper(connection);
        }
    }
}
