namespace Sellaro.Documents
{
    public enum BarcodeType
    {
        Code39,
        Code128,
        /// <summary>
        /// The FGL printer's name for Code128: one barcode under two names.
        /// </summary>
        Interleaved2Of5 = Code128,
        QRCode = 3
    }
}
