/*
 * GUI-to-service message for a card receipt. It carries app identity, a target printer Guid,
 * transaction, merchant, card application and host response details, plus flags for a customer
 * copy and a signature slip. ConvertToAppToSellaroMessage copies every property one-to-one into
 * the BelvoTia.Common message of the same name. A property added here must also be added to that
 * initializer, or it is silently dropped on conversion.
 */
using System;
using BelvoTia.Common.Messages;
using Sellaro.Common.ChipAndPin;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public class PrintElementReceiptMessage : GuiToServiceMessage
    {
        public string AppId { get; set; }

        public string AuthSecret { get; set; }

        public int AppBlobId { get; set; }

        public Version AppVersion { get; set; }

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

        /// <summary>
        /// Here TransactionSource is an enum and TransactionReference a string.
        /// PrintIntegralReceiptMessage uses a string and an int for the same names, so values do
        /// not carry between the two without conversion.
        /// </summary>
        public TransactionSourceEnum TransactionSource { get; set; }

        public bool CustomerCopy { get; set; }

        /// <summary>
        /// The printer is identified by a Guid, not by an operating-system printer name.
        /// </summary>
        public Guid Printer { get; set; }

        public string TransactionReference { get; set; }

        public string HostResponseCode { get; set; }

        public string HostResponseMessage { get; set; }

        public string CardLogo { get; set; }

        public override void Accept(IGuiToServiceMessageVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Returns a new common-library message and leaves this one unchanged. Reference-type
        /// values such as AppVersion are shared with the new message, not cloned.
        /// </summary>
        public IServiceToSellaroMessage ConvertToAppToSellaroMessage()
        {
            return new global::BelvoTia.Common.Messages.PrintElementReceiptMessage
            {
                Amount = Amount,
                AppBlobId = AppBlobId,
                AppId = AppId,
                AppVersion = AppVersion,
                AuthSecret = AuthSecret,
                ApplEffectiveDate = ApplEffectiveDate,
                ApplExpirationDate = ApplExpirationDate,
                ApplId = ApplId,
                ApplPAN = ApplPAN,
                ApplPANSequenceNumber = ApplPANSequenceNumber,
                ApplPreferredName = ApplPreferredName,
                AuthCode = AuthCode,
                CardLogo = CardLogo,
                CustomerCopy = CustomerCopy,
                DiagnosticMessage = DiagnosticMessage,
                HostResponseCode = HostResponseCode,
                HostResponseMessage = HostResponseMessage,
                MerchantAddress = MerchantAddress,
                MerchantId = MerchantId,
                MerchantName = MerchantName,
                Printer = Printer,
                SignatureSlip = SignatureSlip,
                TerminalId = TerminalId,
                TransactionDateTime = TransactionDateTime,
                TransactionReference = TransactionReference,
                TransactionSource = TransactionSource,
                TransactionId = TransactionId,
                TransactionType = TransactionType
            };
        }
    }
}
