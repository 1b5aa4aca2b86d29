/*
 * Turns a document barcode element into an Image, given an integer label height.
 */
using System.Drawing;
using Documents = Sellaro.Documents;

namespace Sellaro.BelvoTia.Library.PrinterService.Interfaces
{
    public interface IBarcodeImageRenderer
    {
        Image Render(Documents.BarcodeElement barcodeElement, int labelHeight);
    }
}
