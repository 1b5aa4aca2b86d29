/*
 * Signature outcomes numbered implicitly from zero, so Unknown is the default and reordering
 * members changes every later value.
 */
namespace ZaldeVel.ChipAndPin.ElementPayments
{
	public enum SignatureStatusCode
	{
		Unknown,
		SignatureRequired,
		SignaturePresent,
		SignatureRequiredCancelledByCardholder,
		SignatureRequiredNotSupportedByPinPad,
		SignatureRequiredPinPadError,
		SignatureNotRequiredByThresholdAmount,
		SignatureNotRequiredByPaymentType,
		SignatureNotRequiredByTransactionType,
		SignatureRequiredButPromptSuppressedByMerchant
	}
}
