/*
 * Holds the proxy, the chip and pin terminal details, and the cloud's printers and cash drawers
 * for this installation. Both lists start empty rather than null when the object is constructed,
 * so callers can add to or enumerate them without a check.
 */
using System.Collections.Generic;

namespace BelvoTia.Common
{
    /// <summary>
    /// The user settings as the cloud keeps them.
    /// </summary>
    public class AppUserSettings
    {
        public string Address { get; set; }
        public string ChipAndPinName { get; set; }
        public string MerchantName { get; set; }
        public Sellaro.Common.ChipAndPin.ChipAndPinProvider? ChipAndPinProvider { get; set; }
        public System.Net.WebProxy WebProxy { get; set; }
        public int YesPayReceiptPort { get; set; }
        public int YesPayTerminalPort { get; set; }
        public List<Data.SellaroPrinter> SellaroPrinters { get; set; } = new List<Data.SellaroPrinter>();
        public List<Sellaro.Common.CashDrawer> SellaroCashDrawers { get; set; } = new List<Sellaro.Common.CashDrawer>();
    }
}
