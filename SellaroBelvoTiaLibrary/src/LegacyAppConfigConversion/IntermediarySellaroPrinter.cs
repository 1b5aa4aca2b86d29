/*
 * Legacy printer entry: OS and display names, a Guid id, FGL use and DPI, reversed printing, and X
 * and Y offsets as floats.
 */
using System;

namespace Sellaro.BelvoTia.Library.LegacyAppConfigConversion
{
    public class IntermediarySellaroPrinter
    {
        public IntermediarySellaroPrinterDpi FglDpi { get; set; }

        public string OsPrinterName { get; set; }

        public bool PrintReversed { get; set; }

        public bool PrintUsingFgl { get; set; }

        public Guid PrinterId { get; set; }

        public string SellaroPrinterName { get; set; }

        public float TranslateX { get; set; }

        public float TranslateY { get; set; }
    }
}
