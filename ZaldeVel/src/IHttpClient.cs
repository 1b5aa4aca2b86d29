/*
 * Abstraction that sends one HTTP request asynchronously and returns the response message.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace ZaldeVel
{
	public interface IHttpClient
	{
		Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
	}
}
