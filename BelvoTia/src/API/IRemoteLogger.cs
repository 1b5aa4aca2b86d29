/*
 * Contract for sending an exception with a UTC time to remote logging.
 */
using System;
using System.Threading.Tasks;

namespace BelvoTia.API
{
	public interface IRemoteLogger
	{
		Task LogError(Exception exception, DateTime utcDateTime);
	}
}
