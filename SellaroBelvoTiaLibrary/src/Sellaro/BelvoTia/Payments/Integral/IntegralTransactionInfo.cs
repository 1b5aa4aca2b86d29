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
}
