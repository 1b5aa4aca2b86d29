/*
 * Draws one page of a document onto a supplied Graphics surface.
 */
using System.Drawing;
using Documents = Sellaro.Documents;

namespace Sellaro.BelvoTia.Library.PrinterService.Interfaces
{
    public interface IPageRenderer
    {
        void Render(Documents.Document document, Graphics graphics);
    }
}
