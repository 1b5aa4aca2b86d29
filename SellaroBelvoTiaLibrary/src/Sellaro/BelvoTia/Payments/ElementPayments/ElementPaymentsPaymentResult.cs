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
}
