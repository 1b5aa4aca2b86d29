/*
 * Checks connectivity and answers with one DiagnosticFailure value; that enum has no member for
 * success.
 */
namespace ZaldeVel
{
	public interface IConnectionDiagnostic
	{
		DiagnosticFailure Diagnose();
	}
}
