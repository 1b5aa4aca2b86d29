using System;

namespace BelvoTia.Common.Data
{
    /// <summary>
    /// A printer as the cloud knows it (SellaroPrinterName and PrinterId), mapped to the operating
    /// system's printer; FGL printers take raw ticket commands instead of drawn pages.
    /// </summary>
    [Serializable]
    public class SellaroPrinter
    {
        public Guid PrinterId { get; set; }
        public string SellaroPrinterName { get; set; }
        public string OsPrinterName { get; set; }
        public bool PrintUsingFgl { get; set; }
        public SellaroPrinterDpi FglDpi { get; set; }
        public bool PrintReversed { get; set; }
        /// <summary>
        /// Offsets in hundredths of an inch, applied after any reversal.
        /// </summary>
        public float TranslateX { get; set; }
        public float TranslateY { get; set; }
    }
}
