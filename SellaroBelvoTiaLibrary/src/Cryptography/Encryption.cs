/*
 * Encrypts and decrypts strings with Windows DPAPI through ProtectedData. Text becomes UTF-16
 * bytes, is protected with no extra entropy, and is carried as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Sellaro.BelvoTia.Library.Cryptography
{
    public class Encryption : IEncryption
    {
        public string Encrypt(string str, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            byte[] bytes = ProtectedData.Protect(Encoding.Unicode.GetBytes(str), null, scope);
            return Convert.ToBase64String(bytes);
        }

        public string Decrypt(string str, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            // Unprotect only reverses Encrypt under the same scope, and for CurrentUser under the
            // same Windows user; otherwise it throws.
            var bytes = ProtectedData.Unprotect(Convert.FromBase64String(str), null, scope);

            return Encoding.Unicode.GetString(bytes);
        }
    }
}
