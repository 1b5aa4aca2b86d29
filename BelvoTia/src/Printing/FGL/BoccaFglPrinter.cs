/*
 * Turns each document into FGL text and sends it straight to the printer through a WindowsDriver,
 * which the constructor opens on the printer's OS name. For each document, the transform stack
 * gets a document-level transform. Each element is then rendered by an FglDocumentRendererVisitor
 * between its own Push and Pop, and a print command ends the text. After each page is sent,
 * whatever the printer has returned is read and written to the debug log. Dispose releases the
 * driver.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using log4net;
using BelvoTia.Common.Data;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library;

namespace BelvoTia.Printing.FGL
{
    internal class BoccaFglPrinter : ISellaroPrintInstance
    {
        private readonly ILog _log;
        private readonly SellaroPrinter _printer;
        private readonly WindowsDriver _driver;

        public BoccaFglPrinter(SellaroPrinter printer, ILog log)
        {
            _printer = printer;
            _log = log;
            _driver = new WindowsDriver(printer.OsPrinterName, "document", _log);
        }

        public void Print(IEnumerable<Document> documents)
        {
            // Just need an instance of a graphics object to be able to measure the sizes and 
            // retreive the transform. This arbitrary bitmap won't be used for drawing. 
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                var transform = new GraphicsTransformStack(graphics);

                foreach (var document in documents)
                {
                    // Each Push is paired with a Pop around one document, so the transform applied
                    // for it is undone before the next document starts.
                    transform.Push();
                    PrintDocument(document, transform);
                    transform.Pop();
                }
            }
        }

        private void PrintDocument(Document document, GraphicsTransformStack transform)
        {
            transform.Apply(document, _printer);

            var queryVisitor = new FglDocumentRendererVisitor(_printer.FglDpi, transform, _log);
            var fgl = new StringBuilder();

            foreach (var element in document.Elements)
            {
                transform.Push();
                var elementFgl = element.Accept(queryVisitor);
                // Elements whose FGL is null, empty or whitespace add nothing; every other element
                // gets a line of its own.
                if (!string.IsNullOrWhiteSpace(elementFgl))
                    fgl.AppendLine(elementFgl);
                transform.Pop();
            }

            // The command is appended with no trailing line break: "<p>" when CutAfter is true,
            // "<q>" otherwise.
            fgl.Append(PrintCommand(document));

            PrintDocument(fgl.ToString());
        }

        private static string PrintCommand(Document document)
        {
            return document.CutAfter ? Fgl.PrintAndCut : Fgl.PrintNoCut;
        }

        private void PrintDocument(string fgl)
        {
            _driver.PrintPage(fgl);
            ClearTicketAcksEtcFromPrinterOutputBuffer(_driver);
        }

        private void ClearTicketAcksEtcFromPrinterOutputBuffer(WindowsDriver driver)
        {
            // The reply is read after every page and only logged, as a comma-separated list of
            // character codes.
            var unknown = driver.ReadPrinter();
            _log.Debug(string.Join(", ", unknown.Select(s => (int)s)));
        }

        // IDisposable
        public void Dispose()
        {
            _driver.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
