/*
 * Contract for asking the server whether this app is barred.
 */
using System.Threading.Tasks;

namespace BelvoTia.API
{
	public interface IAppBarring
	{
		Task<bool> IsAppBarred();
	}
}
