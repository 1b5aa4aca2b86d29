/*
 * Contract for pinging the server and dropping a cached auth secret.
 */
using System.Threading.Tasks;

namespace BelvoTia.API
{
    public interface IAppPinger
    {
        Task Ping(string connectionId);
        
        void ClearAuthSecret();
    }
}
