/*
 * How the card data was read: contact, contactless, keyed or swiped.
 */
namespace Sellaro.Common.ChipAndPin
{
    public enum TransactionSourceEnum
    {
        ContactIcc,
        ContactlessIcc,
        Keyed,
        Swiped
    }
}
