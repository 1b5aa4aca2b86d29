/*
 * Contract for reversible string encryption whose DPAPI scope defaults to the current user.
 */
using System.Security.Cryptography;

namespace Sellaro.BelvoTia.Library.Cryptography
{
    public interface IEncryption
    {
        string Encrypt(string str, DataProtectionScope scope = DataProtectionScope.CurrentUser);
        string Decrypt(string str, DataProtectionScope scope = DataProtectionScope.CurrentUser);
    }
}
