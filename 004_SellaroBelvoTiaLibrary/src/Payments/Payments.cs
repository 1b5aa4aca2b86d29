using log4net;

namespace Sellaro.BelvoTia.Payments
{
    public enum CardType
    {
        American,
        Visa,
        Mastercard,
        Diners,
        JCB,
        UnionPay
    }

    /// <summary>
    /// The outcome of a card payment as the cloud records it; Faulted is a reply that names no
    /// known outcome.
    /// </summary>
    public enum TransactionStatus
    {
        Faulted,
        Success,
        Approved,
        Declined,
        Cancelled,
        Timeout,
        CardRemoved
    }

    public enum TransactionType
    {
        Payment
    }
}

namespace Sellaro.BelvoTia.Payments.ElementPayments
{
    /// <summary>
    /// An Element sale as reported to the cloud, serialised to JSON.
    /// </summary>
    public class ElementPaymentsPaymentResult
    {
        public ElementPaymentsReference MerchantRef { get; set; }
        public TransactionStatus Status { get; set; }
        public string MaskedCardNumber { get; set; }
        public string CardHolderName { get; set; }
        public CardType CardType { get; set; }
        public string StatusCode { get; set; }
        public string Callback { get; set; }
    }

    public class ElementPaymentsReference
    {
        public string AuthorisationCode { get; set; }
        public TransactionType TransactionType { get; set; }
        public string TransactionId { get; set; }
    }
}

namespace Sellaro.BelvoTia.Payments.Integral
{
    /// <summary>
    /// What an Integral terminal reports of a transaction, taken from either client library by
    /// TransactionInfoMapper. ResponseCode is one of Authorised, Declined, Cancelled, Referred or
    /// None.
    /// </summary>
    public class IntegralTransactionInfo
    {
        public string ResponseCode { get; set; }
        public string AuthorisationCode { get; set; }
        public string PanLast4Digits { get; set; }
        public string MerchantNumber { get; set; }
        public int TransactionReference { get; set; }
        public string CustomerVerification { get; set; }
        public string DataEntryMethod { get; set; }
        public string ApplicationId { get; set; }
    }

    /// <summary>
    /// An Integral payment as reported to the cloud, serialised to JSON.
    /// </summary>
    public class IntegralTerminalResult
    {
        public TransactionStatus Status { get; set; }
        public string AuthorisationCode { get; set; }
        public string MaskedCardNumber { get; set; }
        public string MerchantNumber { get; set; }
        public int TransactionReference { get; set; }
        public string CustomerVerification { get; set; }
        public string EntryMethod { get; set; }
        public string ApplicationId { get; set; }
    }

    public static class IntegralTerminalResultFactory
    {
        public static IntegralTerminalResult Create(IntegralTransactionInfo info, ILog log)
        {
            var result = new IntegralTerminalResult
            {
                Status = ToStatus(info.ResponseCode),
                AuthorisationCode = info.AuthorisationCode,
                MaskedCardNumber = info.PanLast4Digits,
                MerchantNumber = info.MerchantNumber,
                TransactionReference = info.TransactionReference,
                CustomerVerification = info.CustomerVerification,
                EntryMethod = info.DataEntryMethod,
                ApplicationId = info.ApplicationId
            };
            log.Info($"Integral transaction {info.TransactionReference}: response {info.ResponseCode}, status {result.Status}");
            return result;
        }

        private static TransactionStatus ToStatus(string responseCode)
        {
            switch (responseCode)
            {
                case "Authorised":
                    return TransactionStatus.Approved;
                case "Declined":
                case "Referred":
                    return TransactionStatus.Declined;
                case "Cancelled":
                    return TransactionStatus.Cancelled;
                default:
                    return TransactionStatus.Faulted;
            }
        }
    }
}
