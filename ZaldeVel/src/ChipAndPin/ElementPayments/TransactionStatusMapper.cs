/*
 * Turns an Element status code string into a TransactionStatus through one case-insensitive
 * switch.
 */
using Sellaro.BelvoTia.Payments;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class TransactionStatusMapper : IMap<string, TransactionStatus>
    {
        /// <summary>
        /// Matching ignores case; a status code that names no known outcome, or none, is Faulted.
        /// </summary>
        public TransactionStatus Map(string source)
        {
            // Only the source is lowered, so a match needs each ElementConstants code to be
            // written in lowercase; ToLower uses the current culture, and a null source skips
            // every case.
            switch (source?.ToLower())
            {
                case ElementConstants.ElementStatusCodeSuccess:
                    return TransactionStatus.Success;
                case ElementConstants.ElementStatusCodeApproved:
                    return TransactionStatus.Approved;
                case ElementConstants.ElementStatusCodeDeclined:
                    return TransactionStatus.Declined;
                case ElementConstants.ElementStatusCodeCancelled:
                    return TransactionStatus.Cancelled;
                case ElementConstants.ElementStatusCodeTimeout:
                    return TransactionStatus.Timeout;
                case ElementConstants.ElementStatusCodeCardRemoved:
                    return TransactionStatus.CardRemoved;
                default:
                    return TransactionStatus.Faulted;
            }
        }
    }
}
