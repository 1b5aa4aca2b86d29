/*
 * GUI-to-service message holding the SellaroPrinter to test, fixed at construction.
 * TestPrinterService.Print takes the same type and prints a one-page sample to it.
 */
using System;
using BelvoTia.Common.Data;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public class TestPrintMessage : GuiToServiceMessage
    {
        private readonly SellaroPrinter _printer;

        public TestPrintMessage(SellaroPrinter printer)
        {
            _printer = printer;
        }

        public SellaroPrinter Printer => _printer;

        public override void Accept(IGuiToServiceMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
