// Stand-in for Integral's V14 .NET client library (Integral.Library.GuardianClient), which drives a
// card terminal this machine lacks: the members the tray program calls. It plays the terminal in
// the process: a sale whose amount ends in 99 pence is declined, and any other is authorised
// with PIN. Each sale leaves a merchant and a customer
// receipt of that sale, which ReceiptProvider reads until the next sale begins.
using System.Collections.Generic;
using System.Threading;

namespace Integral.Library.GuardianClient
{
    public class TillInformation
    {
        public string MerchantName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string TillNumber { get; set; }
    }

    public class TransactionInfo
    {
        public enum TRANSINFO_RESPONSECODE
        {
            NoResponse,
            Authorised,
            Declined,
            Cancelled,
            Referred
        }

        public enum TRANSINFO_CUSTOMERVERIFICATION
        {
            None,
            Pin,
            Signature,
            PinAndSignature
        }

        public enum TRANSINFO_DATAENTRYMETHOD
        {
            Keyed,
            Swiped,
            Icc,
            Contactless
        }

        public string EmvAppicationId { get; set; }
        public string PanLast4Digits { get; set; }
        public string AuthorisationCode { get; set; }
        public string MerchantNo { get; set; }
        public TRANSINFO_RESPONSECODE ResponseCode { get; set; }
        public TRANSINFO_CUSTOMERVERIFICATION CustomerVerification { get; set; }
        public int TransactionRefNo { get; set; }
        public TRANSINFO_DATAENTRYMETHOD DataEntryMethod { get; set; }
    }

    public class TransactionHook
    {
        private static int _lastReference;

        public enum TRANSACTIONHOOK_TRANSACTIONTYPE
        {
            Sale,
            Refund
        }

        /// <summary>
        /// Runs the transaction for amount pence; answers whether the terminal authorised it.
        /// </summary>
        public bool Process(TRANSACTIONHOOK_TRANSACTIONTYPE transactionType, int amount, string reference,
            ref TillInformation tillInformation, ref TransactionInfo transactionInfo)
        {
            var outcome = amount % 100 == 99 ? TransactionInfo.TRANSINFO_RESPONSECODE.Declined : TransactionInfo.TRANSINFO_RESPONSECODE.Authorised;
            var authorised = outcome == TransactionInfo.TRANSINFO_RESPONSECODE.Authorised;
            tillInformation.TillNumber = "T1";
            transactionInfo.TransactionRefNo = Interlocked.Increment(ref _lastReference);
            transactionInfo.ResponseCode = outcome;
            transactionInfo.CustomerVerification = authorised ? TransactionInfo.TRANSINFO_CUSTOMERVERIFICATION.Pin : TransactionInfo.TRANSINFO_CUSTOMERVERIFICATION.None;
            transactionInfo.DataEntryMethod = TransactionInfo.TRANSINFO_DATAENTRYMETHOD.Icc;
            transactionInfo.EmvAppicationId = "A0000000031010";
            transactionInfo.PanLast4Digits = "0119";
            transactionInfo.MerchantNo = "M" + tillInformation.MerchantName?.Length.ToString("D4");
            transactionInfo.AuthorisationCode = authorised ? "A" + transactionInfo.TransactionRefNo.ToString("D5") : "";

            var text = $"{tillInformation.MerchantName}\n{transactionType} {amount / 100}.{amount % 100:D2} GBP\nREF {reference}\n{outcome.ToString().ToUpper()}";
            ReceiptProvider.Receipts = new List<(ReceiptProvider.INTEGRAL_RECEIPTTYPE, string)>
            {
                (authorised ? ReceiptProvider.INTEGRAL_RECEIPTTYPE.MerchantAuthorised : ReceiptProvider.INTEGRAL_RECEIPTTYPE.MerchantDeclined, "MERCHANT COPY\n" + text),
                (authorised ? ReceiptProvider.INTEGRAL_RECEIPTTYPE.CustomerAuthorised : ReceiptProvider.INTEGRAL_RECEIPTTYPE.CustomerDeclined, "CUSTOMER COPY\n" + text)
            };
            return authorised;
        }
    }

    public class ReceiptProvider
    {
        internal static volatile List<(INTEGRAL_RECEIPTTYPE Type, string Text)> Receipts = new List<(INTEGRAL_RECEIPTTYPE, string)>();

        public enum INTEGRAL_RECEIPTTYPE
        {
            Unknown,
            MerchantAuthorised,
            MerchantDeclined,
            MerchantCancelled,
            CustomerAuthorised,
            CustomerDeclined,
            CustomerCancelled
        }

        public void InitialiseReceipts()
        {
        }

        public int GetReceiptCount() => Receipts.Count;

        public string GetReceiptText(int index) => Receipts[index].Text;

        public INTEGRAL_RECEIPTTYPE GetReceiptType(int index) => Receipts[index].Type;

        /// <summary>
        /// PIN-verified sales need no signature.
        /// </summary>
        public bool IsSignatureRequired(int index) => false;
    }
}
