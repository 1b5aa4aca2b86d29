/*
 * Prints a list of page documents through the framework's print events, one page per PrintPage.
 * CurrentPageNumber is shared 1-based state: QueryPageSettings sizes the paper for the current
 * page. PrintPage then sets orientation, draws the page and advances the counter, asking for more
 * pages while the counter does not exceed PageCount. Pages and PageRenderer must be set, and the
 * IExtendedGraphics constructor used, before DoPrint.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using BelvoTia.Common.Data;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library.PrinterService.Interfaces;

namespace Sellaro.BelvoTia.Library.PrinterService
{
    public class PrintDocument : System.Drawing.Printing.PrintDocument, IPrintDocument
    {
        private readonly IExtendedGraphics _extendedGraphics;

        public int CurrentPageNumber;

        /// <summary>
        /// Skip(n − 1).First() picks the 1-based page, and it throws once the counter passes the
        /// last page.
        /// </summary>
        private Document CurrentPage => Pages.Skip(CurrentPageNumber - 1).First();

        public int PageCount => Pages.Count;

        public PrintDocument()
        {
            Pages = new List<Document>();
            CurrentPageNumber = 1;
        }

        public PrintDocument(IExtendedGraphics extendedGraphics) : this()
        {
            _extendedGraphics = extendedGraphics;
        }

        public SellaroPrinter Printer { get; set; }

        public void DoPrint()
        {
            // With no pages, nothing is printed and no handlers are attached.
            if (!Pages.Any())
            {
                return;
            }

            // Each call adds these handlers again and does not reset the page counter.
            QueryPageSettings += (o, e) => SetPageSettings(e, CurrentPage);
            PrintPage += (sender, e) =>
            {
                var graphics = e.Graphics;
                SetPageOrientation(graphics, CurrentPage);
                PageRenderer.Render(CurrentPage, graphics);
                CurrentPageNumber++;
                e.HasMorePages = CurrentPageNumber <= PageCount;
            };

            Print();
        }

        private void SetPageOrientation(System.Drawing.Graphics graphics, Document page)
        {
            _extendedGraphics.SetGraphics(graphics);
            _extendedGraphics.ApplyOrientation(page);
            _extendedGraphics.Apply(page, Printer);
        }

        private static void SetPageSettings(QueryPageSettingsEventArgs e, Document page)
        {
            e.PageSettings.Landscape = page.Orientation == DocumentOrientation.Landscape90Degrees;
            // Paper size is in hundredths of an inch, so a 100 × 150 mm page becomes 394 × 591.
            e.PageSettings.PaperSize = new PaperSize("Custom", MeasurementConversions.ToDocumentUnits(page.Width),
                MeasurementConversions.ToDocumentUnits(page.Height));
        }

        public IList<Document> Pages { get; set; }

        public IPageRenderer PageRenderer { get; set; }

    }
}
