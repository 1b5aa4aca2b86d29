/*
 * Accepts print messages paired with a target printer, and can be disposed.
 */
using BelvoTia.Common.Data;

namespace BelvoTia.Printing.Queuing
{
    public interface ICustomPrintQueue
    {
        void Dispose();
        void Add(Messages.IPrintMessage printMessage, SellaroPrinter printer);
    }
}
