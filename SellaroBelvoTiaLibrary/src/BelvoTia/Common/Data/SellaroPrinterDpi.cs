namespace BelvoTia.Common.Data
{
    public enum SellaroPrinterDpi
    {
        x203,
        x304,
        x600,
        /// <summary>
        /// Older names of x304 and x600.
        /// </summary>
        _300 = x304,
        _600 = x600,
        _1200
    }
}
