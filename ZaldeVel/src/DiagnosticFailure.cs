/*
 * Lists why a connection check failed, as IConnectionDiagnostic.Diagnose returns it.
 */
namespace ZaldeVel
{
	public enum DiagnosticFailure
	{
		NoInternetAccess,
		SlowInternet,
		UnableToReachSellaro,
		Unknown
	}
}
