/*
 * Element client contract: an API version string and an asynchronous sale call.
 */
using System;
using System.Threading.Tasks;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
	public interface IElementClient
	{
		string ApiVersion { get; }

		Task<ElementPaymentsResponse> Sale(ElementPaymentsRequest paymentRequest, Guid callback);
	}
}
