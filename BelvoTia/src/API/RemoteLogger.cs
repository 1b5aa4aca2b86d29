/*
 * Sends exceptions to the function app's logclientmessage endpoint as plain-text POST bodies.
 * LogError posts the outer exception, then each inner exception in turn, all with the same
 * timestamp and the Error level. Each post has its own Polly retry policy of one attempt plus five
 * retries. A post that still fails stops the walk, and the exception is logged locally instead of
 * thrown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using log4net;
using Polly;
using Sellaro.BelvoTia.Library;

namespace BelvoTia.API
{
	public class RemoteLogger : IRemoteLogger
	{
		private readonly LocalAppConfig _config;
		private readonly IWebClientFactory _webClientFactory;
		private readonly ILog _log;

		public RemoteLogger(LocalAppConfig config, IWebClientFactory webClientFactory, ILog log)
		{
			_config = config;
			_webClientFactory = webClientFactory;
			_log = log;
		}

		public async Task LogError(Exception exception, DateTime utcDateTime)
		{
			try
			{
				await PostLog(exception.ToString(), utcDateTime, RemoteLogLevel.Error);
				
				Exception innerException = exception.InnerException;

				// Follows the InnerException chain to its end; an exception with no inner one
				// gives a single post.
				while (innerException != null)
				{
					await PostLog(innerException.ToString(), utcDateTime, RemoteLogLevel.Error);
					innerException = innerException.InnerException;
				}
			}
			catch (Exception e)
			{
				_log.Error($"Unhandled exception occurred while remote logging error", e);
			}
		}

		private async Task PostLog(string logMessage, DateTime utcDateTime, RemoteLogLevel logLevel)
		{
			await Policy
				.Handle<Exception>()
				.RetryAsync
				(
					5,
					async (exception, retryNumber) =>
					{
						await Task.Run(() =>
						{
							_log.Error("Failed to send remote log message, retrying", exception);
						});
					}
				)
				.ExecuteAsync
				(
					async () =>
					{
						// Each attempt gets a new client, so its headers start empty on every
						// retry.
						using (IWebClient webClient = _webClientFactory.Create())
						{
							if (_config.UserSettings?.WebProxy != null)
							{
								webClient.Proxy = _config.UserSettings.WebProxy;
							}
							
							webClient.Headers.Add("appId", _config.AppBlobId.ToString());
							webClient.Headers.Add("clientName", _config.ClientName);
							// Sends the enum name, so RemoteLogLevel.Error gives the header value
							// Error, not 0.
							webClient.Headers.Add("logMessageLevel", logLevel.ToString());
							webClient.Headers.Add("x-functions-key", _config.LoggingFunctionKey);

							// The body is the timestamp as yyyy-MM-dd HH:mm:ss.fff in invariant
							// culture, one space, then the message; the DateTime is formatted as
							// given, with no conversion to UTC.
							string data = utcDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + logMessage;
							Uri functionAppUri = ComposeRemoteLoggerUri();
							await webClient.UploadStringTaskAsync(functionAppUri, "POST", data);
						}
					}
				);
		}
        
		private Uri ComposeRemoteLoggerUri()
		{
			var localUri = _config.BoxOfficeFunctionAppUri;

			UriBuilder uriBuilder = new UriBuilder(localUri)
			{
				Path = "api/logclientmessage"
			};

			return uriBuilder.Uri;
		}
	}
}
