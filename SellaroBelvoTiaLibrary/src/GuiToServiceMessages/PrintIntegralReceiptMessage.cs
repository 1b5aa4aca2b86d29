/*
 * GUI-to-service receipt message for the Integral path. Alongside the app identity and a target
 * printer Guid, it holds the raw receipt text, software version, transaction and merchant details,
 * and a ReceiptVerificationResponse. ConvertToAppToSellaroMessage copies each property into the
 * common-library message of the same name.
 */
using System;
using BelvoTia.Common.ChipAndPin;
using BelvoTia.Common.Messages;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public class PrintIntegralReceiptMessage : GuiToServiceMessage
    {
        public string AppId { get; set; }

        public string AuthSecret { get; set; }

        public int AppBlobId { get; set; }

        public Version AppVersion { get; set; }

        public Guid Printer { get; set; }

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

        /// <summary>
        /// This is already a BelvoTia.Common type, so conversion passes it through without any
        /// mapping.
        /// </summary>
        public ReceiptVerificationResponse VerificationResponse { get; set; }

        public string TerminalId { get; set; }

        public DateTime TransactionDateTime { get; set; }

        /// <summary>
        /// An int here, where the element receipt message uses a string for TransactionReference.
        /// </summary>
        public int TransactionReference { get; set; }

        public string TransactionSource { get; set; }

        public string TransactionType { get; set; }

        public override void Accept(IGuiToServiceMessageVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// A field-for-field copy with no validation; any new property must also be added to this
        /// initializer.
        /// </summary>
        public IServiceToSellaroMessage ConvertToAppToSellaroMessage()
        {
            return new global::BelvoTia.Common.Messages.PrintIntegralReceiptMessage
            {
                AppBlobId = AppBlobId,
                AppVersion = AppVersion,
                AppId = AppId,
                ApplPan = ApplPan,
                Amount = Amount,
                ApplId = ApplId,
                AuthCode = AuthCode,
                AuthSecret = AuthSecret,
                CustomerCopy = CustomerCopy,
                MerchantName = MerchantName,
                MerchantAddress = MerchantAddress,
                MerchantId = MerchantId,
                Printer = Printer,
                RawReceipt = RawReceipt,
                SignatureSlip = SignatureSlip,
                SoftwareVersionInformation = SoftwareVersionInformation,
                TerminalId = TerminalId,
                TransactionDateTime = TransactionDateTime,
                TransactionReference = TransactionReference,
                TransactionSource = TransactionSource,
                TransactionType = TransactionType,
                VerificationResponse = VerificationResponse
            };
        }
    }
}
