/*
 * Copies the terminal response fields into a receipt message, then fills the EMV and
 * host-processor fields only when those sections are present, and marks an unsuccessful sale with
 * the declined diagnostic text. A private switch translates the entry mode and throws on values it
 * does not know.
 */
using Sellaro.Common.ChipAndPin;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    /// <summary>
    /// Builds the printable receipt from a terminal response; the receipt processors then set
    /// merchant details and receipt type.
    /// </summary>
    public class ElementReceiptMap : IMap<ElementPaymentsResponse, PrintElementReceiptMessage>
    {
        public PrintElementReceiptMessage Map(ElementPaymentsResponse source)
        {
            // The effective and expiration dates start as empty strings, so the receipt still has
            // values when the response carries no EMV tags; ApplId is null when Emv is absent, and
            // the transaction id fills both TransactionId and TransactionReference.
            var receipt = new PrintElementReceiptMessage
            {
                Amount = (decimal)source.TotalAmount,
                AuthCode = source.ApprovalNumber,
                CardLogo = source.CardLogo,
                MerchantId = source.MerchantId,
                TerminalId = source.TerminalId,
                TransactionId = source.TransactionId,
                TransactionDateTime = source.TransactionDateTime,
                TransactionType = source.PaymentType.ToString(),
                TransactionSource = Map(source.EntryMode),
                TransactionReference = source.TransactionId,
                ApplId = source.Emv?.ApplicationIdentifier,
                ApplEffectiveDate = string.Empty,
                ApplExpirationDate = string.Empty,
                DiagnosticMessage = string.Empty,
                ApplPAN = source.AccountNumber,
                SignatureSlip = false
            };

            if (!IsTransactionSuccessful(source))
            {
                // MerchantReceiptProcessor checks for this text to drop the signature slip.
                receipt.DiagnosticMessage = ElementConstants.DiagnosticMessageDeclined;
            }

            // Tag lookups run only when a tag collection exists, but the preferred name is copied
            // whenever the EMV section itself is present.
            if (source.Emv != null)
            {
                if (source.Emv.Tags != null)
                {
                    receipt.ApplPANSequenceNumber = source.Emv.GetTagValue(Tag.ApplicationPrimaryAccountSequenceNumber);
                    receipt.ApplEffectiveDate = source.Emv.GetTagValue(Tag.ApplicationEffectiveDate);
                    receipt.ApplExpirationDate = source.Emv.GetTagValue(Tag.ApplicationExpirationDate);
                }
                receipt.ApplPreferredName = source.Emv.ApplicationPreferredName;
            }

            // Without a processor section, the host response code and message are not set here.
            if (source.Processor != null)
            {
                receipt.HostResponseCode = source.Processor.HostResponseCode;
                receipt.HostResponseMessage = source.Processor.HostResponseMessage;
            }
            
            return receipt;
        }

        private static bool IsTransactionSuccessful(ElementPaymentsResponse response)
        {
            // A null StatusCode throws here; the comparison ignores case.
            string statusCode = response.StatusCode.ToLower();

            // Any status outside the two accepted constants, such as an empty string, counts as
            // unsuccessful and marks the receipt declined.
            return statusCode == ElementConstants.ElementStatusCodeSuccess || statusCode == ElementConstants.ElementStatusCodeApproved;
        }

        /// <summary>
        /// This static overload takes an EntryMode, so the call inside the initializer resolves
        /// here and not to the public Map that takes a whole response.
        /// </summary>
        private static TransactionSourceEnum Map(EntryMode entryMode)
        {
            switch (entryMode)
            {
                case EntryMode.ContactIcc:
                    return TransactionSourceEnum.ContactIcc;
                case EntryMode.ContactlessIcc:
                    return TransactionSourceEnum.ContactlessIcc;
                case EntryMode.Keyed:
                    return TransactionSourceEnum.Keyed;
                case EntryMode.Swiped:
                    return TransactionSourceEnum.Swiped;
                case EntryMode.ContactlessMsd:
                    // Contactless magstripe is printed as contactless chip, since the receipt has
                    // no separate value for it.
                    return TransactionSourceEnum.ContactlessIcc;
                default:
                    // Unknown entry modes throw, which stops both receipts for this sale.
                    throw new System.InvalidOperationException($"Could not map EntryMode: {entryMode} to a known TransactionSourceEnum value.");
            }
        }
    }
}
