/*
 * Asks the remote function app whether this installation is barred. It sends a GET with
 * identifying headers to the isappbarred endpoint and reads a JSON flag from the reply. It fails
 * open: a non-success status, an unreadable body or any exception is logged and answered with
 * false. Only an explicit true from the server returns true.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;
using Sellaro.BelvoTia.Library;
using BelvoTia.Messages;
using BelvoTia.Utilities;

namespace BelvoTia.API
{
	public class AppBarring : IAppBarring
	{
		private readonly LocalAppConfig _config;
		private readonly IHttpClient _httpClient;
		private readonly ILog _log;
        
		public AppBarring(LocalAppConfig config, IHttpClient httpClient, ILog log)
		{
			_config = config;
			_httpClient = httpClient;
			_log = log;
		}
        
		public async Task<bool> IsAppBarred()
		{
			try
			{
				HttpRequestMessage httpRequestMessage = new HttpRequestMessage
				{
					Method = HttpMethod.Get,
					RequestUri = ComposeIsAppBarredUri()
				};
				httpRequestMessage.Headers.Add("appId", _config.AppBlobId.ToString());
				httpRequestMessage.Headers.Add("clientName", _config.ClientName);
				httpRequestMessage.Headers.Add("x-functions-key", _config.IsAppBarredFunctionKey);
                
				HttpResponseMessage response = await _httpClient.SendAsync(httpRequestMessage);
                
				// Logged as soon as SendAsync returns, whatever the status code; the status is
				// checked next.
				_log.Info($"IsAppBarred request for appId {_config.AppBlobId} and clientName {_config.ClientName} sent successfully.");
                
				if (!response.IsSuccessStatusCode)
				{
					_log.Error($"Received {response.StatusCode} when checking if app is barred.");
					return false;
				}
                
				string responseString = await response.Content.ReadAsStringAsync();
				try
				{
					// A body of JSON null deserialises to null, so reading IsAppBarred throws into
					// the catch below, which also ends in false.
					IsAppBarredMessage isAppBarredMessage = JsonConvert.DeserializeObject<IsAppBarredMessage>(responseString);
					if (isAppBarredMessage.IsAppBarred)
					{
						_log.Warn($"IsAppBarred request for appId {_config.AppBlobId} and clientName {_config.ClientName} returned true, app will be requested to unregister.");
						return true;
					}
				}
				catch (Exception e)
				{
					_log.Error("Failed to deserialise isAppBarred response.", e);
				}
			}
			catch (Exception exception)
			{
				_log.Error("Unhandled exception occurred while checking if application is barred.", exception);
			}
            
			return false;
		}
        
		private Uri ComposeIsAppBarredUri()
		{
			var localUri = _config.BoxOfficeFunctionAppUri;

			// Setting Path replaces any path on the configured base URI and keeps its scheme, host
			// and port; the ping and remote log URIs are built the same way with other paths.
			UriBuilder uriBuilder = new UriBuilder(localUri)
			{
				Path = "api/isappbarred"
			};

			return uriBuilder.Uri;
		}
	}
}
