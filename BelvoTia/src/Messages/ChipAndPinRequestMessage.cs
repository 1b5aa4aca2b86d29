/*
 * Carries a chip-and-PIN request: a decimal amount, a transaction code, a customer-not-present
 * flag and two Guid references.
 */
using System;

namespace BelvoTia.Messages
{
    public class ChipAndPinRequestMessage : ISellaroToAppMessage
    {
        public bool CustomerNotPresent { set; get; }
        public decimal Amount { set; get; }
        public Guid Callback { set; get; }
        public Guid Printer { set; get; }
        public string TransactionCode { get; set; }
    }
}
