namespace Sellaro.BelvoTia.Payments.Integral
{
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
}
