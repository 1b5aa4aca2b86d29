/*
 * A receipt the terminal already formatted, sent with its provider and the target printer's id.
 */
using System;
using Sellaro.Common.ChipAndPin;

namespace BelvoTia.Common.Messages
{
    public class PrintRecieptMessage : ServiceToSellaroMessage
    {
        public Guid Printer { get; set; }
        public ChipAndPinProvider Provider { get; set; }
        public string RawReceipt { get; set; }
        public string SoftwareVersionInformation { get; set; }
    }
}
