/*
 * Handles chip-and-pin requests by choosing a provider factory for each message and passing the
 * payment to a communicator. The communicator, receipt listener and the settings they were built
 * from are kept between calls. They are rebuilt only when the settings differ from the last ones.
 * Refresh must run before the payment call, since it creates the communicator on the first
 * message. Explicit disposal releases the listener.
 */
using System;
using Sellaro.IPC;
using ZaldeVel.ChipAndPin.ElementPayments;
using ZaldeVel.ChipAndPin.ElementPayments.TriPosConfiguration;
using ZaldeVel.ChipAndPin.Interface;
using log4net;
using Sellaro.Common.ChipAndPin;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;

namespace ZaldeVel.ChipAndPin
{
    internal class Manager : IDisposable
    {
        private ICommunicator _communicator;
        private IReceiptListener _listener;
        /// <summary>
        /// Settings the current communicator and listener were built from; compared with SameAs on
        /// each message.
        /// </summary>
        private ISettings _cachedSettings;
        private Interface.Factory _factory;

        private readonly IIpcMessageSender _service;
        private readonly ILog _log;

        private bool _disposed;

        internal Manager(IIpcMessageSender service, ILog log)
        {
            _service = service;
            _log = log;
        }

        internal void Process(DoChipAndPinMessage message)
        {
            _log.Info("Processing Chip and Pin message");
            Refresh(message);

            _communicator.DoPayment(message.Amount, message.TransactionCode, message.Callback,
                message.CustomerNotPresent);
        }

        private void Refresh(DoChipAndPinMessage message)
        {
            _log.Info("refreshing chip and pin settings");
            // A new factory is made for every message, even for the same provider; only the
            // settings comparison decides whether anything is rebuilt.
            _factory = GetFactory(message.ChipAndPinProvider);
            var latestSettings = _factory.CreateSettings(message);

            // Recreate communicator and receipt listener when the settings have changed to ensure the latest settings are used.
            if (_listener == null
                || _communicator == null
                || _cachedSettings == null
                || !_cachedSettings.SameAs(latestSettings))
            {
                _communicator = _factory.CreateCommunicator(latestSettings);
                // The old listener is disposed before its replacement is created, so two listeners
                // never run at the same time.
                _listener?.Dispose();
                _listener = _factory.CreateReceiptListener(latestSettings, _communicator);
                _cachedSettings = latestSettings;
            }
        }

        private Interface.Factory GetFactory(ChipAndPinProvider provider)
        {
            switch (provider)
            {
                case ChipAndPinProvider.YesPay:
                    return new YesPay.Factory(_service, _log);
                case ChipAndPinProvider.Integral:
                    return new Integral.Factory(_service, _log);
                case ChipAndPinProvider.Element:
                    // The Element path reads "triPOS.config" anew for each message and gives one
                    // reader to both the client factory and the factory.
                    var configurationReader = new TriPosConfigurationReader(_log, "triPOS.config");
                    return new ElementPayments.Factory(_service, new ElementClientFactory(configurationReader, _log),
                        configurationReader, new ElementPaymentMap(), new ElementReceiptMap(), _log);
                default:
                    // A provider outside these three cases throws here, so Process never reaches
                    // the payment.
                    throw new UnknownChipAndPinProviderException();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Manager()
        {
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            // Only an explicit Dispose call releases the listener; the finalizer passes false and
            // does nothing.
            if (!_disposed & disposing)
            {
                // Free managed resources
                if (_listener != null)
                {
                    _listener.Dispose();
                    _disposed = true;
                }
            }
        }

        #endregion

    }

    internal class UnknownChipAndPinProviderException : ApplicationException
    {
    }
}
