/*
 * Levels that RemoteLogger sends by name in a request header.
 */
namespace BelvoTia.API
{
	public enum RemoteLogLevel
	{
		Error = 0,
		Information = 1,
		Warning = 2
	}
}
