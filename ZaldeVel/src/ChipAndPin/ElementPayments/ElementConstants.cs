/*
 * Holds a cardholder presence code with fixed values 0 and 1, and lowercase string constants for
 * Element status outcomes such as success, approved, declined and timeout.
 */
namespace ZaldeVel.ChipAndPin.ElementPayments
{
	public enum CardHolderPresentCode
	{
		Present = 0,
		NotPresent = 1
	}

	public static class ElementConstants
	{
		public const string	DiagnosticMessageDeclined 	= "declined";
		public const string ElementStatusCodeSuccess 	= "success";
		public const string ElementStatusCodeApproved  	= "approved";
		public const string ElementStatusCodeDeclined  	= "declined";
		public const string ElementStatusCodeCancelled	= "cancelled";
		public const string ElementStatusCodeTimeout	= "timeout";
		public const string ElementStatusCodeCardRemoved = "cardremoved";
	}
}
