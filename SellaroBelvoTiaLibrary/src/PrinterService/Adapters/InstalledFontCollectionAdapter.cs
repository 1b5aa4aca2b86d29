/*
 * Puts the fonts installed on the machine behind IInstalledFontCollectionAdapter. One
 * InstalledFontCollection is built in the constructor, and both properties read from that same
 * instance.
 */
using System.Drawing;
using System.Drawing.Text;
using Sellaro.BelvoTia.Library.PrinterService.Interfaces;

namespace Sellaro.BelvoTia.Library.PrinterService.Adapters
{
    public class InstalledFontCollectionAdapter : IInstalledFontCollectionAdapter
    {
        private readonly InstalledFontCollection _installedFontCollection;
        
        public InstalledFontCollection InstalledFontCollection => _installedFontCollection;

        public InstalledFontCollectionAdapter()
        {
            _installedFontCollection = new InstalledFontCollection();
        }

        public FontFamily[] Families => _installedFontCollection.Families;
    }
}
