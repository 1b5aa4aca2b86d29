/*
 * Legacy chip and pin provider choice; YesPay is the zero default.
 */
namespace Sellaro.BelvoTia.Library.LegacyAppConfigConversion
{
    public enum IntermediaryChipAndPinProvider
    {
        YesPay,
        Integral
    }
}
