/*
 * Connection diagnostic outcomes, numbered from zero: one success and four failure kinds.
 */
namespace ZaldeVel
{
	public enum DiagnosticNotification
	{
		NewConnectionSuccessful,
		NoInternetAccessFailure,
		SlowInternetFailure,
		UnableToReachSellaroFailure,
		UnknownFailure
	}
}
