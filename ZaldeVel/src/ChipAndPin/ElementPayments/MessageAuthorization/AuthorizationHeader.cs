using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;

namespace ZaldeVel.ChipAndPin.ElementPayments.MessageAuthorization
{
    /// <summary>
    /// The tp-authorization header: an HMAC-SHA256, keyed with the developer secret, of the
    /// request's method, path, the headers it already has, nonce, date and a SHA-256 of its body.
    /// The triPOS service computes the same from the secret it keeps for the developer key.
    /// </summary>
    public class AuthorizationHeader
    {
        private readonly string _header;

        internal AuthorizationHeader(string header)
        {
            _header = header;
        }

        public string GetHeader()
        {
            return _header;
        }
    }

    public static class AuthorizationHeaderFactory
    {
        public static AuthorizationHeader Create(HttpHeaders headers, Uri requestUri, string content, string method,
            string version, string nonce, string requestDate, string developerKey, string developerSecret)
        {
            var signed = headers.OrderBy(h => h.Key, StringComparer.OrdinalIgnoreCase)
                .Select(h => new { Name = h.Key.ToLowerInvariant(), Value = string.Join(",", h.Value) }).ToList();
            var canonical = string.Join("\n", new[] { method.ToUpperInvariant(), requestUri.AbsolutePath }
                .Concat(signed.Select(h => h.Name + ":" + h.Value))
                .Concat(new[] { nonce, requestDate, Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(content ?? ""))) }));
            string signature;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(developerSecret ?? "")))
            {
                signature = Hex(hmac.ComputeHash(Encoding.UTF8.GetBytes(canonical)));
            }

            return new AuthorizationHeader(
                $"Version={version}, Algorithm=HMAC-SHA256, Credential={developerKey}, " +
                $"SignedHeaders={string.Join(";", signed.Select(h => h.Name))}, Nonce={nonce}, " +
                $"RequestDate={requestDate}, Signature={signature}");
        }

        private static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }
    }
}
