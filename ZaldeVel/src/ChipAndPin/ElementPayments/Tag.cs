/*
 * One EMV tag key and value; the constants are keys to pass to Emv.GetTagValue.
 */
namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class Tag
    {
        public const string ApplicationPrimaryAccountSequenceNumber = "5F34";
        public const string ApplicationEffectiveDate = "5F25";
        public const string ApplicationExpirationDate = "5F24";

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
