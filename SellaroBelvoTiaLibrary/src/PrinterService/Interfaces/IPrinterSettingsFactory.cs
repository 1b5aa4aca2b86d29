/*
 * Creates PrinterSettings from an OS printer name and a document name.
 */
using System.Drawing.Printing;

namespace Sellaro.BelvoTia.Library.PrinterService.Interfaces
{
    public interface IPrinterSettingsFactory
    {
        PrinterSettings Create(string printerName, string documentName);
    }
}
