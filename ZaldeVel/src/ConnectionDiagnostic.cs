/*
 * Classifies a connection problem with two blocking HTTP checks in turn: a timed GET to a public
 * site, then a GET of the API's health path. The first check that fails decides the result, and
 * Unknown is returned when both pass.
 */
using System;
using System.Diagnostics;
using System.Net.Http;

namespace ZaldeVel
{
    public class ConnectionDiagnostic : IConnectionDiagnostic
    {
        private readonly IHttpClient _httpClient;
        private readonly string _apiUrl;
        /// <summary>
        /// In milliseconds. A first request taking 1500 ms or longer counts as slow, even when it
        /// succeeds.
        /// </summary>
        private const int _internetSpeedTolerance = 1500;

        public ConnectionDiagnostic(IHttpClient httpClient, string apiUrl)
        {
            _httpClient = httpClient;
            _apiUrl = apiUrl;
        }

        public DiagnosticFailure Diagnose()
        {
            var googleRequest = new HttpRequestMessage(HttpMethod.Get, "https://www.google.com");

            try
            {
                var timer = new Stopwatch();
                timer.Start();

                // Blocking on the task wraps failures in AggregateException, which the filters
                // below match by InnerException. Any other exception reaches the caller.
                _httpClient.SendAsync(googleRequest).Wait();

                timer.Stop();

                if (timer.ElapsedMilliseconds >= _internetSpeedTolerance) return DiagnosticFailure.SlowInternet;
            }
            // A request that times out is cancelled rather than failed.
            catch (AggregateException diagnosticException) when (diagnosticException.InnerException is HttpRequestException || diagnosticException.InnerException is OperationCanceledException)
            {
                return DiagnosticFailure.NoInternetAccess;
            }
            
            try
            {
                var healthRequest = new HttpRequestMessage(HttpMethod.Get, $"{_apiUrl}health");
                var healthResponse = _httpClient.SendAsync(healthRequest).Result;

                if (!healthResponse.IsSuccessStatusCode) return DiagnosticFailure.UnableToReachSellaro;
                
            }
            catch (AggregateException diagnosticException) when (diagnosticException.InnerException is HttpRequestException || diagnosticException.InnerException is OperationCanceledException)
            {
                return DiagnosticFailure.UnableToReachSellaro;
            }

            // Reached only when both checks passed.
            return DiagnosticFailure.Unknown;
        }
    }
}
