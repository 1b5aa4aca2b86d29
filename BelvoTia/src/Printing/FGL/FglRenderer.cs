/*
 * Builds FGL text for a set of document pages and returns it without sending anything to a
 * printer, one string per page in input order. A 1-by-1 bitmap supplies the Graphics that the
 * transform stack needs. Each document is wrapped in Push and Pop and gets the printer's document
 * transform. Each element is then rendered by an FglDocumentRendererVisitor at the printer's FGL
 * dpi. Non-blank element output goes on its own line, and a print-and-cut or print-without-cut
 * command closes each page.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using log4net;
using BelvoTia.Common.Data;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library;

namespace BelvoTia.Printing.FGL
{
    public class FglRenderer : IFglRenderer
    {
        private readonly ILog _log;

        public FglRenderer(ILog log)
        {
            _log = log;
        }

        public IEnumerable<string> Render(IEnumerable<Document> documentPages, SellaroPrinter printer)
        {
            // Just need an instance of a graphics object to be able to measure the sizes and 
            // retreive the transform. This arbitrary bitmap won't be used for drawing. 
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                var transform = new GraphicsTransformStack(graphics);
                var pageFgls = new List<string>();
                foreach (var document in documentPages)
                {
                    transform.Push();
                    pageFgls.Add(RenderDocument(document, transform, printer));
                    transform.Pop();
                }

                // The list is complete before the bitmap and Graphics are disposed, so the
                // returned strings do not refer to them.
                return pageFgls;
            }
        }

        private string RenderDocument(Document document,
            GraphicsTransformStack transform, SellaroPrinter printer)
        {
            transform.Apply(document, printer);

            var queryVisitor = new FglDocumentRendererVisitor(printer.FglDpi, transform, _log);
            var fgl = new StringBuilder();

            foreach (var element in document.Elements)
            {
                transform.Push();
                var elementFgl = element.Accept(queryVisitor);
                if (!string.IsNullOrWhiteSpace(elementFgl))
                    fgl.AppendLine(elementFgl);
                transform.Pop();
            }

            // The closing command has no trailing line break, unlike the element lines above it.
            fgl.Append(PrintCommand(document));

            return fgl.ToString();
        }

        private static string PrintCommand(Document document)
        {
            return document.CutAfter ? Fgl.PrintAndCut : Fgl.PrintNoCut;
        }
    }
}
