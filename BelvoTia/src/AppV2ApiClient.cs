/*
 * Posts this app's messages to the cloud API as JSON and tracks whether the SignalR link is up. A
 * SignalR client must be assigned through AppSignalRClient before Start or Stop, since both call
 * it directly, and its connect and lost events drive IsConnected. Send first stamps each message
 * with the installation's identity and secret. Register sends the message as given, with a
 * registrationToken header.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using log4net;
using Newtonsoft.Json;
using BelvoTia.Common.Messages;
using BelvoTia.SignalR;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.Extensions;

namespace BelvoTia
{
    /// <summary>
    /// The link to the cloud: the SignalR connection that brings its messages, and the v2 API at
    /// SellaroApiUrl that takes this app's messages, each POSTed as JSON to the address named after
    /// its type.
    /// </summary>
    public class AppV2ApiClient : IAppV2ApiClient
    {
        private readonly LocalAppConfig _config;
        private readonly ILog _log;
        private IAppSignalRClient _appSignalRClient;

        public AppV2ApiClient(LocalAppConfig config, ILog log)
        {
            _config = config;
            _log = log;
        }

        public IAppSignalRClient AppSignalRClient
        {
            set
            {
                _appSignalRClient = value;
                _appSignalRClient.ConnectionEstablished += (sender, args) => SetConnected(true);
                _appSignalRClient.LostConnection += (sender, args) => SetConnected(false);
            }
        }

        public bool IsConnected { get; private set; }

        public event Action ConnectedChanged;

        /// <summary>
        /// Returns at once; the SignalR client keeps retrying until it connects or is stopped.
        /// </summary>
        public void Start()
        {
            // A faulted start is only logged; IsConnected changes only when the client raises one
            // of its events.
            _appSignalRClient.Start().ContinueWith(
                task => _log.Error("Starting the SignalR connection failed", task.Exception),
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        public void Stop()
        {
            _appSignalRClient.Stop();
            // Set here rather than waiting for LostConnection, so listeners hear of the stop at
            // once.
            SetConnected(false);
        }

        public string Send(IServiceToSellaroMessage message)
        {
            // AppId and AppBlobId carry the same number, once as text and once as an integer.
            message.AppId = _config.AppBlobId.ToString();
            message.AuthSecret = _config.GetAuthSecret();
            message.AppBlobId = _config.AppBlobId;
            message.AppVersion = _config.Version;
            // The type name is resolved against ApiUrl as a relative URI. If the base ends in a
            // slash, UpdateServiceDetailsMessage is appended to its path; otherwise it replaces
            // the last segment.
            return Post(new Uri(_config.ApiUrl, message.GetType().Name), message, null);
        }

        /// <summary>
        /// Answers "clientName:appId"; an unknown client name fails with 404 and a wrong token with
        /// 401.
        /// </summary>
        public string Register(RegisterMessage message, string registrationToken)
        {
            return Post(new Uri(_config.ApiUrl, "register"), message, registrationToken);
        }

        private string Post(Uri address, IServiceToSellaroMessage message, string registrationToken)
        {
            var request = (HttpWebRequest)WebRequest.Create(address);
            request.Method = "POST";
            request.ContentType = "application/json";
            if (_config.UserSettings?.WebProxy != null)
            {
                request.Proxy = _config.UserSettings.WebProxy;
            }

            if (registrationToken != null)
            {
                request.Headers.Add("registrationToken", registrationToken);
            }

            _log.Info(message.LogSummaryForHttpRequest(request));
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }

            // GetResponse throws a WebException for error statuses such as 401 or 404. On success
            // the whole body is returned as text.
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private void SetConnected(bool connected)
        {
            // Repeated events with the same state are dropped, so ConnectedChanged fires only on a
            // real change.
            if (IsConnected == connected) return;
            IsConnected = connected;
            ConnectedChanged?.Invoke();
        }
    }
}
