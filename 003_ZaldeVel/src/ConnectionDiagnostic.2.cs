namespace ZaldeVel
{
	/// <summary>
	/// Result of one diagnosis run; Unknown covers failures matching none of the specific causes.
	/// </summary>
	public enum DiagnosticFailure
	{
		NoInternetAccess,
		SlowInternet,
		UnableToReachSellaro,
		Unknown
	}

	/// <summary>
	/// Each failure has a matching notification, plus one for a connection restored successfully.
	/// </summary>
	public enum DiagnosticNotification
	{
		NewConnectionSuccessful,
		NoInternetAccessFailure,
		SlowInternetFailure,
		UnableToReachSellaroFailure,
		UnknownFailure
	}

	public interface IConnectionDiagnostic
	{
		DiagnosticFailure Diagnose();
	}
}
