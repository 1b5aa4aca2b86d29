/*
 * Only one transaction type exists: Payment, with value zero.
 */
namespace Sellaro.BelvoTia.Payments
{
    public enum TransactionType
    {
        Payment
    }
}
