/*
 * Connection and identity values for the TriPos API: fixed application fields, plus the port, key
 * and secret given at construction.
 */
using System;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class ElementConfiguration
    {
        public string ApplicationId => "YOUR_APPLICATION_ID"; 
        public string ApplicationName => "BoxOffice App";
        public string AuthorisationVersion => "1.0"; 
        public string ApplicationVersion => "2.1.0";
        public bool ShouldReturnLogs => false;

        public Uri RootApiPath { get; }
        public string DeveloperKey { get; }
        public string DeveloperSecret { get; }

        public ElementConfiguration(int apiPort, string developerKey, string developerSecret)
        {
            DeveloperKey = developerKey;
            DeveloperSecret = developerSecret;
            // The trailing slash keeps relative paths such as sale under /api/v1/.
            RootApiPath = new Uri($"http://localhost:{apiPort}/api/v1/");
        }
    }
}
