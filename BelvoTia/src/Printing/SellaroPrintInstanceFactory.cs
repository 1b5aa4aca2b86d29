/*
 * Hands out print instances, creating at most one per printer key and reusing it afterwards. The
 * key combines the printing mode (FGL or Windows) with the OS printer name, so one device can hold
 * a separate instance for each mode. Dispose releases every cached instance.
 */
using System;
using System.Collections.Generic;
using log4net;
using BelvoTia.Common.Data;
using BelvoTia.Printing.FGL;
using BelvoTia.Printing.WindowsStd;

namespace BelvoTia.Printing
{
    /// <summary>
    /// Creates an ISellaroPrintInstance based on some printer definitions
    /// </summary>
    public class SellaroPrintInstanceFactory : IDisposable
    {
        private readonly ILog _log;
        private readonly Dictionary<string, ISellaroPrintInstance> _printers = new Dictionary<string, ISellaroPrintInstance>();

        public SellaroPrintInstanceFactory(ILog log)
        {
            _log = log;
        }

        public ISellaroPrintInstance CreateFor(SellaroPrinter printer, int printHangTimeoutMs)
        {
            // Only the first call for a key builds an instance, using that call's printer settings
            // and timeout. Later calls return the cached instance unchanged.
            if (!_printers.TryGetValue(PrinterKey(printer), out var ret))
            {
                ret = CreatePrinter(printer, printHangTimeoutMs);
                _printers.Add(PrinterKey(printer), ret);
            }

            return ret;
        }

        private string PrinterKey(SellaroPrinter printer)
        {
            // Example: an FGL printer named "P1" gives the key "FGL:P1".
            return (printer.PrintUsingFgl ? "FGL:" : "WIN:") + printer.OsPrinterName;
        }

        private ISellaroPrintInstance CreatePrinter(SellaroPrinter printer, int printHangTimeoutMs)
        {
            // Only the Windows printer receives printHangTimeoutMs.
            return printer.PrintUsingFgl
                ? (ISellaroPrintInstance)new BoccaFglPrinter(printer, _log)
                : new GenericWindowsPrinter(printer, _log, printHangTimeoutMs);
        }

        public void Dispose()
        {
            foreach (var item in _printers.Values)
            {
                // An exception from one instance is swallowed so that the remaining instances are
                // still disposed.
                try
                {
                    item.Dispose();
                }
                catch (Exception)
                {
                }
            }
            GC.SuppressFinalize(this);
        }
    }
}
