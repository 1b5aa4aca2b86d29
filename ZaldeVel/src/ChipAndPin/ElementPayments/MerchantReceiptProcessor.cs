/*
 * Merchant copy of an Element receipt, which adds a signature slip except on a declined sale.
 */
using Sellaro.IPC;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using ZaldeVel.ChipAndPin.Interface;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class MerchantReceiptProcessor : ReceiptProcessor
    {
        public MerchantReceiptProcessor(IIpcMessageSender messageSender, 
            IMap<ElementPaymentsResponse, PrintElementReceiptMessage> receiptMap, ISettings settings) 
            : base(messageSender, receiptMap, settings)
        {
        }

        protected override void SetReceiptType(PrintElementReceiptMessage receiptMessage)
        {
            receiptMessage.CustomerCopy = false;
            // The slip decision reads the diagnostic text the receipt map already set, so it must
            // run after mapping, as ReceiptProcessor.Process does.
            receiptMessage.SignatureSlip = ShouldPrintSignatureSlipOnMerchantReceipt(receiptMessage);
        }

        /// <summary>
        /// A null DiagnosticMessage also differs from the declined text and so prints the slip.
        /// </summary>
        private bool ShouldPrintSignatureSlipOnMerchantReceipt(PrintElementReceiptMessage receiptMessage)
        {
            // Any other diagnostic text than the one ElementReceiptMap writes for a declined sale
            // still prints the slip.
            return receiptMessage.DiagnosticMessage != ElementConstants.DiagnosticMessageDeclined;
        }
    }
}
