/*
 * Builds PrinterSettings for a named OS printer. For the built-in PDF printer, when the
 * PrintToPDFLocation app setting is not blank, it first tries to create that folder. It then
 * prints to a file named after the document.
 */
using System;
using System.Configuration;
using System.IO;
using System.Drawing.Printing;
using Sellaro.BelvoTia.Library.PrinterService.Interfaces;

namespace Sellaro.BelvoTia.Library.PrinterService
{
    public class PrinterSettingsFactory : IPrinterSettingsFactory
    {
        private readonly log4net.ILog _log;
        private static string PrintToPdfLocation => ConfigurationManager.AppSettings["PrintToPDFLocation"]; 

        public PrinterSettingsFactory(log4net.ILog log)
        {
            _log = log;
        }

        public PrinterSettings Create(string printerName, string documentName)
        {
            var result = new PrinterSettings() { PrinterName = printerName };
            // Any other printer, or a blank setting, gets settings holding only the printer name.
            if (printerName != "Microsoft Print to PDF" ||
                string.IsNullOrWhiteSpace(PrintToPdfLocation)) return result;
            TryMakeDirectory(PrintToPdfLocation);
            result.PrintToFile = true;
            // With location D:\Out and document name Test, the file is D:\Out\Test.pdf.
            result.PrintFileName = Path.Combine(PrintToPdfLocation, documentName + ".pdf");
            return result;
        }

        private void TryMakeDirectory(string directoryName)
        {
            try
            {
                MakeDirectory(directoryName);
            }
            catch (Exception ex) when (ex is DirectoryNotFoundException || ex is ArgumentException)
            {
                _log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace how the directory is created.
        /// </summary>
        protected virtual void MakeDirectory(string directoryName)
        {
            Directory.CreateDirectory(directoryName);
        }
    }
}
