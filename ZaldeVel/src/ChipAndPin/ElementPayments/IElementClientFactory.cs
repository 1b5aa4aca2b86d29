/*
 * Factory contract that returns an Element client for given settings.
 */
using ZaldeVel.ChipAndPin.Interface;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
	public interface IElementClientFactory
	{
		IElementClient GetClient(ISettings settings);
	}
}
