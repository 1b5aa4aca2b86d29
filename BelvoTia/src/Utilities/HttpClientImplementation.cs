/*
 * HttpClient exposing a single-argument SendAsync for the IHttpClient interface, which passes the
 * request to the base client.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace BelvoTia.Utilities
{
    public class HttpClientImplementation : HttpClient, IHttpClient
    {
        public new Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            return base.SendAsync(request);
        }
    }
}
