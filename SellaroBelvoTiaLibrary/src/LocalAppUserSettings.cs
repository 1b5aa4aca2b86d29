/*
 * Holds serializable per-user settings for printers, the card terminal, cash drawers, the proxy
 * and the transport choice. The constructor fills defaults: the printer and cash-drawer lists
 * start empty, and the terminal ports, lane id, config path and API port get values. GetPrinter
 * looks up a configured printer by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTia.Common.Data;
using Sellaro.Common;
using Sellaro.Common.ChipAndPin;

namespace Sellaro.BelvoTia.Library
{
    [Serializable]
    public class LocalAppUserSettings
    {
        /// <summary>
        /// Has no default, so it stays null until assigned; AvailableCashDrawers is the same.
        /// </summary>
        public IEnumerable<string> AvailablePrinters { get; set; }
        public string ChipAndPinName { get; set; }
        /// <summary>
        /// Nullable, so "none chosen" stays distinct from every provider value.
        /// </summary>
        public ChipAndPinProvider? ChipAndPinProvider { get; set; }
        public List<SellaroPrinter> SellaroPrinters { get; set; }

        public int YesPayReceiptPort { get; set; }
        public int YesPayTerminalPort { get; set; }
        public System.Net.WebProxy WebProxy { get; set; }

        public string IntegralMerchantName { get; set; }
        public string IntegralMerchantAddress { get; set; }
        public bool IntegralUseGuardian14 { get; set; }
        public List<CashDrawer> SellaroCashDrawers { get; set; }
        public IEnumerable<byte> AvailableCashDrawers { get; set; }

        public string ElementLaneId { get; set; }
        public string ElementConfigPath { get; set; }
        public int ElementApiPort { get; set; }
        public string ElementMerchantName { get; set; }
        public string ElementMerchantAddress { get; set; }

        public bool UseLongPollingTransport { get; set; }

        public LocalAppUserSettings()
        {
            // These values stand only until a property is assigned, which replaces them outright.
            YesPayTerminalPort = 10000;
            YesPayReceiptPort = 20000;
            SellaroPrinters = new List<SellaroPrinter>();
            SellaroCashDrawers = new List<CashDrawer>();
            ElementLaneId = "9999";
            ElementConfigPath = @"C:\Program Files (x86)\Vantiv\triPOS Service";
            ElementApiPort = 8080;
        }
        
        /// <summary>
        /// First throws InvalidOperationException when no printer has this id, and also when
        /// SellaroPrinters is empty.
        /// </summary>
        public SellaroPrinter GetPrinter(Guid printerId)
        {
            return SellaroPrinters.First(p => p.PrinterId == printerId);
        }
    }
}
