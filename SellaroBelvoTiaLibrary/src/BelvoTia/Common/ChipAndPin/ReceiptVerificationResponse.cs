namespace BelvoTia.Common.ChipAndPin
{
    /// <summary>
    /// How the card holder was verified, as printed on a card receipt.
    /// </summary>
    public enum ReceiptVerificationResponse
    {
        None,
        PinEntered,
        SignatureVerified,
        PinAndSignatureVerified,
        NotKnown,
        Declined,
        Cancelled,
        Referred,
        NoResponse
    }
}
