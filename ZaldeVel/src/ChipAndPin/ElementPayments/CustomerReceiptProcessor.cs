/*
 * Customer copy of an Element receipt. The shared ReceiptProcessor maps and sends it, and this
 * override marks it as the customer copy with no signature slip.
 */
using Sellaro.IPC;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using ZaldeVel.ChipAndPin.Interface;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class CustomerReceiptProcessor : ReceiptProcessor
    {
        public CustomerReceiptProcessor(IIpcMessageSender messageSender,
            IMap<ElementPaymentsResponse, PrintElementReceiptMessage> receiptMap, ISettings settings) 
            : base(messageSender, receiptMap, settings)
        {
        }

        protected override void SetReceiptType(PrintElementReceiptMessage receiptMessage)
        {
            receiptMessage.CustomerCopy = true;
            receiptMessage.SignatureSlip = false;
        }
    }
}
