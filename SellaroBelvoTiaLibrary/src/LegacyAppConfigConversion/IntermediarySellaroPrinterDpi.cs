/*
 * Legacy FGL print resolutions; Dpi200 is the zero default.
 */
namespace Sellaro.BelvoTia.Library.LegacyAppConfigConversion
{
    public enum IntermediarySellaroPrinterDpi
    {
        Dpi200,
        Dpi300,
        Dpi600
    }
}
