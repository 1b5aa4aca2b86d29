/*
 * Identifies one Element transaction by authorisation code, type and transaction id.
 */
namespace Sellaro.BelvoTia.Payments.ElementPayments
{
    public class ElementPaymentsReference
    {
        public string AuthorisationCode { get; set; }
        public TransactionType TransactionType { get; set; }
        public string TransactionId { get; set; }
    }
}
