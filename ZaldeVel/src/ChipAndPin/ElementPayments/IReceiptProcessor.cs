/*
 * Receipt processing contract: takes one Element payment response and returns nothing.
 */
namespace ZaldeVel.ChipAndPin.ElementPayments
{
	public interface IReceiptProcessor
	{
		void Process(ElementPaymentsResponse response);
	}
}
