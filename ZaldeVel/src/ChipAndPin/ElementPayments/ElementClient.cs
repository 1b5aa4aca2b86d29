/*
 * Sends a sale to the local TriPos API and returns its parsed reply. Sale serializes the request
 * and builds a tp-authorization header from the body, method, URI, a new GUID and a UTC timestamp.
 * It then adds fixed application headers and a request id, and posts to the sale endpoint. A
 * non-success HTTP status throws ElementPaymentException; otherwise the body is deserialized into
 * ElementPaymentsResponse.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ZaldeVel.ChipAndPin.ElementPayments.MessageAuthorization;
using Newtonsoft.Json;
using log4net;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class ElementClient : IElementClient
    {
        private readonly ElementConfiguration _configuration;
        private readonly HttpClient _httpClient;
        private readonly ILog _log;

        public ElementClient(ElementConfiguration configuration, HttpClient httpClient, ILog log)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));

            _log = log;
        }
        
        public string ApiVersion => "v1";

        public async Task<ElementPaymentsResponse> Sale(ElementPaymentsRequest request, Guid callback)
        {
            var endpoint = new Uri(_configuration.RootApiPath, "sale");

            JsonContent<ElementPaymentsRequest> content = new JsonContent<ElementPaymentsRequest>(request);
            // The body is read as text first so that the exact string being sent is what the
            // authorization header is built from.
            string contentString = await content.ReadAsStringAsync();
            
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, endpoint)
            {
                Content = content
            };

            // The timestamp uses the round-trip O format in UTC, and the GUID is new on each call.
            AuthorizationHeader authorizationHeader = AuthorizationHeaderFactory.Create(message.Headers, message.RequestUri, contentString,
                message.Method.Method, _configuration.AuthorisationVersion, Guid.NewGuid().ToString(), DateTime.UtcNow.ToString("O"),
                _configuration.DeveloperKey, _configuration.DeveloperSecret);
            message.Headers.Add("tp-authorization", authorizationHeader.GetHeader());

            SetCommonHeaders(message.Headers);
            // The callback doubles as the request id, so these log lines and the API request can
            // be matched.
            message.Headers.Add("tp-request-id", callback.ToString());

            _log.Debug($"Sending request to TriPos API to take payment for callback: {callback}.");
            _log.Debug($"Element Payment - Transaction Request: {request}");

            HttpResponseMessage response = await _httpClient.SendAsync(message);
            // Only the HTTP layer is checked here; a declined card still comes back with a success
            // status.
            if (!response.IsSuccessStatusCode)
            {
                _log.Warn($"Error response: {response.StatusCode} received from TriPos API for callback: {callback}.");
                throw new ElementPaymentException(callback.ToString(), response.StatusCode, response.ReasonPhrase);
            }
            _log.Debug($"Success response received from TriPos API for callback: {callback}. This may not mean the payment was successful.");

            string responseContent = await response.Content.ReadAsStringAsync();
            _log.Debug($"Element Payment - Transaction Response: {responseContent}");

            return JsonConvert.DeserializeObject<ElementPaymentsResponse>(responseContent);
        }
        
        private void SetCommonHeaders(System.Net.Http.Headers.HttpHeaders headers)
        {
            headers.Add("tp-application-id", _configuration.ApplicationId);
            headers.Add("tp-application-name", _configuration.ApplicationName);
            headers.Add("tp-application-version", _configuration.ApplicationVersion);
            headers.Add("tp-return-logs", _configuration.ShouldReturnLogs ? "true" : "false");
        }
    }
}
