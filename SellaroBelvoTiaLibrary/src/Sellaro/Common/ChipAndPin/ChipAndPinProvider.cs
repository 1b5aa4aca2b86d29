/*
 * Names which card terminal integration the user settings select.
 */
namespace Sellaro.Common.ChipAndPin
{
    public enum ChipAndPinProvider
    {
        YesPay,
        Integral,
        Element
    }
}
