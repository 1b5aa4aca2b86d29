using System.Collections.Generic;
using BelvoTia.Common.Data;

namespace BelvoTia.Printing.FGL
{
    internal static class Fgl
    {
        public const string StatusRequest = "<S1>";
        public const string PrintNoCut = "<q>";
        public const string PrintAndCut = "<p>";
        public const string IncludeBarcodeLabel = "<BI>";
        public const string Ladder = "L";
        public const string PicketFence = "P";
        public const string BarcodeTypeCode39 = "n";
        public const string BarcodeTypeCode128 = "o";

        /// <summary>
        /// Dots per inch for each resolution setting, used to convert millimetres to printer dots.
        /// </summary>
        public static readonly Dictionary<SellaroPrinterDpi, double> Dpi =
            new Dictionary<SellaroPrinterDpi, double>
            {
                {SellaroPrinterDpi.x203, 203.2},
                {SellaroPrinterDpi.x304, 304.9},
                {SellaroPrinterDpi.x600, 600.0}
            };

        // See FGL Getting started section 2.8 "Language element (Print Orientation)"
        // and 6.25.5. Right is the Windows desktop, while vertical makes the FGL match
        // the device orientation.
        public static readonly Dictionary<int, string> Rotation = new Dictionary<int, string>
        {
            {0, "<NR>"},
            {90, "<RR>"},
            {180, "<RU>"},
            {270, "<RL>"}
        };
    }
}
