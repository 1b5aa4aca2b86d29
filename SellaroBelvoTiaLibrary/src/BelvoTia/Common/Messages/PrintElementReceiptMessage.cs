/*
 * Card receipt details of an Element transaction as the service sends them to the cloud. The GUI
 * message of the same name copies every property in one for one, together with the identity
 * fields. Nothing is checked here.
 */
using System;
using Sellaro.Common.ChipAndPin;

namespace BelvoTia.Common.Messages
{
    public class PrintElementReceiptMessage : ServiceToSellaroMessage
    {
        /// <summary>
        /// Decimal keeps the amount exact; no currency is carried with it.
        /// </summary>
        public decimal Amount { get; set; }
        public DateTime TransactionDateTime { get; set; }
        public string MerchantId { get; set; }
        public string MerchantName { get; set; }
        public string MerchantAddress { get; set; }
        public string DiagnosticMessage { get; set; }
        public bool SignatureSlip { get; set; }
        public string ApplId { get; set; }
        public string ApplEffectiveDate { get; set; }
        public string ApplExpirationDate { get; set; }
        public string ApplPAN { get; set; }
        public string ApplPreferredName { get; set; }
        public string ApplPANSequenceNumber { get; set; }
        public string AuthCode { get; set; }
        public string TerminalId { get; set; }
        public string TransactionType { get; set; }
        public string TransactionId { get; set; }
        public TransactionSourceEnum TransactionSource { get; set; }
        public bool CustomerCopy { get; set; }
        /// <summary>
        /// Names the configured printer by its Guid, not by operating-system name.
        /// </summary>
        public Guid Printer { get; set; }
        public string TransactionReference { get; set; }
        public string HostResponseCode { get; set; }
        public string HostResponseMessage { get; set; }
        public string CardLogo { get; set; }
    }
}
