/*
 * Puts System.Net.WebClient behind the IWebClient interface. The factory returns a new
 * SystemWebClient on every Create call, and the caller owns and disposes each one.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace BelvoTia.API
{
	public interface IWebClient : IDisposable
	{
		byte[] DownloadData(Uri address);
		byte[] UploadData(Uri address, byte[] data);
		WebHeaderCollection Headers { get; set; }
		Task<string> UploadStringTaskAsync(Uri address, string method, string data);
		IWebProxy Proxy { get; set; }
	}

	/// <summary>
	/// Members are implemented explicitly, so each plain call inside them resolves to the inherited
	/// WebClient member, not back into the interface method.
	/// </summary>
	public class SystemWebClient : WebClient, IWebClient
	{
		byte[] IWebClient.DownloadData(Uri address)
		{
			return DownloadData(address);
		}

		byte[] IWebClient.UploadData(Uri address, byte[] data)
		{
			return UploadData(address, data);
		}

		WebHeaderCollection IWebClient.Headers
		{
			get => Headers;
			set => Headers = value;
		}

		Task<string> IWebClient.UploadStringTaskAsync(Uri address, string method, string data)
		{
			return UploadStringTaskAsync(address, method, data);
		}

		IWebProxy IWebClient.Proxy
		{
			get => Proxy;
			set => Proxy = value;
		}
	}

	public interface IWebClientFactory
	{
		IWebClient Create();
	}

	public class SystemWebClientFactory : IWebClientFactory
	{
		public IWebClient Create()
		{
			return new SystemWebClient();
		}
	}
}
