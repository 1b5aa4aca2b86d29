/*
 * Flat, settable mirror of legacy user settings. It holds address and merchant name, available and
 * configured printers and cash drawers, the chip and pin choice, a web proxy and two YesPay ports.
 */
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;

namespace Sellaro.BelvoTia.Library.LegacyAppConfigConversion
{

    public class IntermediaryAppUserSettings
    {
        public string Address { get; set; }

        public IEnumerable<byte> AvailableCashDrawers { get; set; }

        public IEnumerable<string> AvailablePrinters { get; set; }

        public string ChipAndPinName { get; set; }

        /// <summary>
        /// Nullable, so a missing choice stays distinct from YesPay, the enum's zero value.
        /// </summary>
        public IntermediaryChipAndPinProvider? ChipAndPinProvider { get; set; }

        public string MerchantName { get; set; }

        public List<IntermediaryCashDrawer> SellaroCashDrawers { get; set; }

        public List<IntermediarySellaroPrinter> SellaroPrinters { get; set; }

        public WebProxy WebProxy { get; set; }


        public int YesPayReceiptPort { get; set; }

        public int YesPayTerminalPort { get; set; }
    }
}
