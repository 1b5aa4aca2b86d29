/*
 * Card schemes a payment result can name, numbered from zero in declaration order.
 */
namespace Sellaro.BelvoTia.Payments
{
    public enum CardType
    {
        American,
        Visa,
        Mastercard,
        Diners,
        JCB,
        UnionPay
    }
}
