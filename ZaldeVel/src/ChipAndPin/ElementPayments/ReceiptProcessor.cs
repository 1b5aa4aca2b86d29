/*
 * Shared receipt flow for Element. Process maps the response to a print message and fills merchant
 * name, address and printer from settings. It then lets the subclass set its copy flags and sends
 * the message over IPC.
 */
using Sellaro.IPC;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using ZaldeVel.ChipAndPin.Interface;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public abstract class ReceiptProcessor : IReceiptProcessor
    {
        private readonly IIpcMessageSender _messageSender;
        private readonly IMap<ElementPaymentsResponse, PrintElementReceiptMessage> _receiptMap;
        /// <summary>
        /// Null unless settings is the Element Settings type, which Process then needs.
        /// </summary>
        private readonly Settings _settings;

        protected abstract void SetReceiptType(PrintElementReceiptMessage receiptMessage);

        protected ReceiptProcessor(IIpcMessageSender messageSender,
            IMap<ElementPaymentsResponse, PrintElementReceiptMessage> receiptMap, ISettings settings)
        {
            _messageSender = messageSender;
            _receiptMap = receiptMap;
            _settings = settings as Settings;
        }

        public void Process(ElementPaymentsResponse response)
        {
            PrintElementReceiptMessage receiptMessage = _receiptMap.Map(response);
            receiptMessage.MerchantName = _settings.MerchantName;
            receiptMessage.MerchantAddress = _settings.MerchantAddress;
            receiptMessage.Printer = _settings.PrinterId;

            // Runs last before sending, so a subclass can read the mapped fields, as the merchant
            // copy does.
            SetReceiptType(receiptMessage);

            _messageSender.Send(receiptMessage);
        }
    }
}
