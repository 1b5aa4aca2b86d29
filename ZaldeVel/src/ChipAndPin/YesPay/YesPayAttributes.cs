namespace ZaldeVel.ChipAndPin.YesPay
{
    /// <summary>
    /// The keys of the YesPay terminal protocol's "key=value" lines. A message ends with the line
    /// "99=0".
    /// </summary>
    internal static class YesPayAttributes
    {
        public const string TransactionType = "0";
        public const string TransactionAmount = "1";
        public const string TransactionReference = "2";
        public const string CNP = "3";
        public const string EndOfMessage = "99";
    }
}
