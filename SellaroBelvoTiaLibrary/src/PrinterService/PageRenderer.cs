/*
 * Draws a page by pointing the element renderer at its Graphics, then rendering the elements in
 * list order so later ones paint over earlier ones.
 */
using System.Drawing;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library.PrinterService.Interfaces;

namespace Sellaro.BelvoTia.Library.PrinterService
{
    public class PageRenderer : IPageRenderer
    {
        private readonly IElementRenderer _elementRenderer;

        public PageRenderer(IElementRenderer elementRenderer)
        {
            _elementRenderer = elementRenderer;
        }

        public void Render(Document document, Graphics graphics)
        {
            _elementRenderer.SetGraphics(graphics);
            document.Elements.ForEach(e => _elementRenderer.Render(e, document.RotationMode));
        }
    }
}
