/*
 * Builds a new Element client on each call. It takes the port from the Element settings and the
 * developer key and secret from the TriPos configuration reader, which must already be loaded;
 * Factory.CreateCommunicator calls Load first.
 */
using System.Net.Http;
using ZaldeVel.ChipAndPin.ElementPayments.TriPosConfiguration;
using ZaldeVel.ChipAndPin.Interface;
using log4net;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class ElementClientFactory : IElementClientFactory
    {
        private readonly ITriPosConfigurationReader _triPosConfigurationReader;
        private readonly ILog _log;

        public ElementClientFactory(ITriPosConfigurationReader triPosConfigurationReader, ILog log)
        {
            _triPosConfigurationReader = triPosConfigurationReader;
            _log = log;
        }

        public IElementClient GetClient(ISettings settings)
        {
            return new ElementClient(
                new ElementConfiguration(
                    (settings as Settings).ElementApiPort,
                    _triPosConfigurationReader.DeveloperKey,
                    _triPosConfigurationReader.DeveloperSecret
                ), 
                new HttpClient(),
                _log);
        }
    } 
}
