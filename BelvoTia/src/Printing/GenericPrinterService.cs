/*
 * Prints a multi-page job by one of two paths chosen per printer: render its pages to FGL commands
 * and pass them to a Windows driver opened on the job's OS printer name, or build a PrintDocument,
 * attach printer settings and call DoPrint. The service itself keeps only its injected
 * collaborators, and each call creates its own driver or document.
 */
using Sellaro.BelvoTia.Library.PrinterService.Interfaces;

namespace BelvoTia.Printing
{
	public class GenericPrinterService
	{
		private readonly IPrintDocumentFactory _printDocumentFactory;
		private readonly IPrinterSettingsFactory _printerSettingsFactory;
		private readonly BelvoTia.Printing.FGL.IWindowsDriverFactory _windowsDriverFactory;
		private readonly BelvoTia.Printing.FGL.IFglRenderer _fglRenderer;

		public GenericPrinterService(IPrintDocumentFactory printDocumentFactory, IPrinterSettingsFactory printerSettingsFactory, BelvoTia.Printing.FGL.IWindowsDriverFactory windowsDriverFactory, BelvoTia.Printing.FGL.IFglRenderer fglRenderer)
		{
			_printDocumentFactory = printDocumentFactory;
			_printerSettingsFactory = printerSettingsFactory;
			_windowsDriverFactory = windowsDriverFactory;
			_fglRenderer = fglRenderer;
		}

		public void Print(BelvoTia.Printing.Queuing.MultiPagePrintJob job)
		{
			// FGL printers get rendered page commands sent straight to the Windows driver; others
			// go through a PrintDocument.
			if (job.Printer.PrintUsingFgl)
			{
				PrintUsingFgl(job);
				return;
			}
			PrintUsingPrintDocument(job);
		}

		private void PrintUsingFgl(BelvoTia.Printing.Queuing.MultiPagePrintJob job)
		{
			// All pages are rendered before the driver is created, so a rendering failure throws
			// before any driver is opened.
			var fglPages = _fglRenderer.Render(job.Document.Pages, job.Printer);
			var driver = _windowsDriverFactory.Create(job.Printer.OsPrinterName, CreateDocName());
			driver.PrintPages(fglPages);
		}

		/// <summary>
		/// Always the fixed name "document".
		/// </summary>
		private static string CreateDocName()
		{
			return "document";
		}

		private void PrintUsingPrintDocument(BelvoTia.Printing.Queuing.MultiPagePrintJob job)
		{
			var printDocument = _printDocumentFactory
					.MakePrintDocument(job.Document, job.Printer);

			// Settings are built after the document exists because they take its DocumentName.
			printDocument.PrinterSettings = _printerSettingsFactory
				.Create(job.Printer.OsPrinterName, printDocument.DocumentName);

			// DoPrint runs only after PrinterSettings is assigned, so those settings apply to this
			// print.
			printDocument.DoPrint();
		}
	}
}
