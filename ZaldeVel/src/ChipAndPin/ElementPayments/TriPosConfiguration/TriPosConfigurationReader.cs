using System.IO;
using System.Linq;
using System.Xml.Linq;
using log4net;

namespace ZaldeVel.ChipAndPin.ElementPayments.TriPosConfiguration
{
    /// <summary>
    /// Reads the developer key and secret from the triPOS service's XML configuration file in the
    /// folder where the service is installed: the first developerKey and developerSecret elements
    /// in it.
    /// </summary>
    public class TriPosConfigurationReader : ITriPosConfigurationReader
    {
        private readonly ILog _log;
        private readonly string _fileName;

        public TriPosConfigurationReader(ILog log, string fileName)
        {
            _log = log;
            _fileName = fileName;
        }

        public string DeveloperKey { get; private set; }

        public string DeveloperSecret { get; private set; }

        public void Load(string elementConfigPath)
        {
            var file = Path.Combine(elementConfigPath, _fileName);
            _log.Info("Reading the triPOS developer credentials from " + file);
            var config = XDocument.Load(file);
            DeveloperKey = config.Descendants("developerKey").First().Value.Trim();
            DeveloperSecret = config.Descendants("developerSecret").First().Value.Trim();
        }
    }
}
