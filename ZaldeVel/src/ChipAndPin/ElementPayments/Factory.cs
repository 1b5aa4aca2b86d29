/*
 * Element implementation of the chip-and-pin factory. CreateSettings copies the Element fields of
 * a DoChipAndPinMessage into Settings. CreateCommunicator then loads the TriPos configuration from
 * that settings' path and builds a client, both receipt processors and the Communicator that uses
 * them. The receipt listener it returns has only an empty Dispose, since receipts are sent by the
 * processors inside Communicator.
 */
using Sellaro.IPC;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using Sellaro.BelvoTia.Payments.ElementPayments;
using ZaldeVel.ChipAndPin.ElementPayments.TriPosConfiguration;
using ZaldeVel.ChipAndPin.Interface;
using log4net;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    internal class Factory : Interface.Factory
    {
        private readonly IElementClientFactory _elementClientFactory;
        private readonly IMap<ElementPaymentsResponse, ElementPaymentsPaymentResult> _responseMapper;
        private readonly IMap<ElementPaymentsResponse, PrintElementReceiptMessage> _receiptMapper;
        private readonly ITriPosConfigurationReader _triPosConfigurationReader;

        public Factory(IIpcMessageSender service,
            IElementClientFactory elementClientFactory,
            ITriPosConfigurationReader triPosConfigurationReader,
            IMap<ElementPaymentsResponse, ElementPaymentsPaymentResult> responseMapper,
            IMap<ElementPaymentsResponse, PrintElementReceiptMessage> receiptMapper,
            ILog log)
            : base(service, log)
        {
            _elementClientFactory = elementClientFactory;
            _triPosConfigurationReader = triPosConfigurationReader;
            _responseMapper = responseMapper;
            _receiptMapper = receiptMapper;
        }

        /// <summary>
        /// Builds settings from the message; CreateCommunicator and the receipt processors expect
        /// exactly this type.
        /// </summary>
        internal override ISettings CreateSettings(DoChipAndPinMessage message)
        {
            return new Settings(
                message.ElementConfigPath,
                message.ElementApiPort,
                message.ElementLaneId,
                message.ElementMerchantName,
                message.ElementMerchantAddress,
                message.Printer);
        }

        internal override ICommunicator CreateCommunicator(ISettings settings)
        {
            var elementSettings = settings as Settings;

            // Load must come before GetClient, because the client factory reads the developer key
            // and secret from this same reader.
            _triPosConfigurationReader.Load(elementSettings.ElementConfigPath);
            IElementClient elementClient = _elementClientFactory.GetClient(settings);

            // Both processors share one receipt map and one settings object; only their receipt
            // flags differ.
            IReceiptProcessor customerReceiptProcessor = new CustomerReceiptProcessor(Service, _receiptMapper, settings);
            IReceiptProcessor merchantReceiptProcessor = new MerchantReceiptProcessor(Service, _receiptMapper, settings);

            // The merchant processor comes before the customer one here, matching the order of
            // Communicator's constructor parameters.
            return new Communicator(Service, elementClient, _responseMapper, Log, 
                settings, merchantReceiptProcessor, customerReceiptProcessor);
        }

        internal override IReceiptListener CreateReceiptListener(ISettings settings, ICommunicator communicator)
        {
            return new NoOpReceiptListener();
        }
    }
}
