/*
 * Contract for sending one HTTP request and awaiting its response.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace BelvoTia.Utilities
{
    public interface IHttpClient
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
    }
}
