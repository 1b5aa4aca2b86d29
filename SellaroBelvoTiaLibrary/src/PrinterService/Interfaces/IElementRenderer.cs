/*
 * Renders a single document element onto a Graphics surface supplied beforehand through
 * SetGraphics.
 */
using System.Drawing;
using Sellaro.Documents;

namespace Sellaro.BelvoTia.Library.PrinterService.Interfaces
{
    public interface IElementRenderer
    {
        void Render(DocumentElement element, RotationMode rotationMode);

        void SetGraphics(Graphics graphics);
    }
}
