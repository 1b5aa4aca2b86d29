/*
 * Payment kinds with fixed numeric values, where None is the zero default.
 */
namespace ZaldeVel.ChipAndPin.ElementPayments
{
	public enum PaymentType
	{
		None = 0,
		Credit = 1,
		Debit = 2,
		Gift = 3
	}
}
