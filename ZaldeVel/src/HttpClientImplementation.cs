/*
 * Exposes HttpClient's one-argument SendAsync through IHttpClient, which ConnectionDiagnostic
 * receives in AppGui.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace ZaldeVel
{
    public class HttpClientImplementation : HttpClient, IHttpClient
    {
        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            return base.SendAsync(request);
        }
    }
}
