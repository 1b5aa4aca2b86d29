/*
 * Receipt data from an Integral terminal as the service sends it to the cloud, filled field by
 * field by the GUI message of the same name along with the identity fields.
 */
using System;
using BelvoTia.Common.ChipAndPin;

namespace BelvoTia.Common.Messages
{
    public class PrintIntegralReceiptMessage : ServiceToSellaroMessage
    {
        public Guid Printer { get; set; }
        /// <summary>
        /// The terminal's own receipt text, kept unchanged next to the parsed fields.
        /// </summary>
        public string RawReceipt { get; set; }
        public string SoftwareVersionInformation { get; set; }
        public decimal Amount { get; set; }
        public string ApplId { get; set; }
        public string ApplPan { get; set; }
        public string AuthCode { get; set; }
        public string MerchantAddress { get; set; }
        public string MerchantName { get; set; }
        public string MerchantId { get; set; }
        public bool CustomerCopy { get; set; }
        public bool SignatureSlip { get; set; }
        public ReceiptVerificationResponse VerificationResponse { get; set; }
        public string TerminalId { get; set; }
        public DateTime TransactionDateTime { get; set; }
        /// <summary>
        /// An int here, but a string on the Element message.
        /// </summary>
        public int TransactionReference { get; set; }
        public string TransactionSource { get; set; }
        public string TransactionType { get; set; }
    }
}
