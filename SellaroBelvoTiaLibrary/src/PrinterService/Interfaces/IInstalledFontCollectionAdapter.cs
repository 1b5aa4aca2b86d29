/*
 * Exposes both the installed font families and the underlying collection through one interface.
 */
using System.Drawing;
using System.Drawing.Text;

namespace Sellaro.BelvoTia.Library.PrinterService.Interfaces
{
    public interface IInstalledFontCollectionAdapter
    {
        FontFamily[] Families { get; }
        InstalledFontCollection InstalledFontCollection { get; }
    }
}
