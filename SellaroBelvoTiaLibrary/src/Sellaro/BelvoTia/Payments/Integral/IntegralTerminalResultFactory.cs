/*
 * Turns an Integral terminal's transaction info into the result reported to the cloud. It copies
 * the fields one to one, translates the response code into a TransactionStatus, and logs the
 * reference, the raw code and the outcome.
 */
using log4net;

namespace Sellaro.BelvoTia.Payments.Integral
{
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

        /// <summary>
        /// Matching is exact and case-sensitive. "Authorised" becomes Approved and "Referred"
        /// counts as Declined. "None", null or any other text, such as "authorised", becomes
        /// Faulted.
        /// </summary>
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
