/*
 * Carries the data for one card payment: the amount, the provider and that provider's terminal,
 * merchant and lane settings, a printer id and a callback id. Accept passes it to the visitor
 * overload for this type, so handlers need no casts.
 */
using System;
using BelvoTia.Common.Data;
using Sellaro.Common.ChipAndPin;

namespace Sellaro.BelvoTia.Library.ServiceToGuiMessages
{
    [Serializable]
    public class DoChipAndPinMessage : ServiceToGuiMessage
    {
        public Money Amount { get; set; }
        public Guid Callback { get; set; }
        public ChipAndPinProvider ChipAndPinProvider { get; set; }
        public Guid Printer { get; set; }
        public string TransactionCode { get; set; }
        /// <summary>
        /// The terminal ports are nullable here, unlike in the user settings.
        /// </summary>
        public int? YesPayReceiptPort { get; set; }
        public int? YesPayTerminalPort { get; set; }
        public string IntegralMerchantName { get; set; }
        public string IntegralMerchantAddress { get; set; }
        public bool IntegralGuardianV14 { get; set; }
        public bool CustomerNotPresent { get; set; }
        public string ElementLaneId { get; set; }
        public string ElementConfigPath { get; set; }
        public int ElementApiPort { get; set; }
        public string ElementMerchantName { get; set; }
        public string ElementMerchantAddress { get; set; }

        public override void Accept(IServiceToGuiMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
