/*
 * Checks two things about LocalAppConfig. Generating an auth secret registers the app and stores
 * the secret only in encrypted form. Reading either address throws unless it is https.
 */
using System;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.Cryptography;
using Xunit;

namespace SellaroBelvoTiaLibrary.Tests
{
    public class LocalAppConfigTests
    {
        [Fact]
        public void ANewSecretIsKeptOnlyEncryptedAndReadsBackWhole()
        {
            var config = new LocalAppConfig(new Encryption());
            Assert.False(config.IsRegistered);

            config.GenerateNewAuthSecret();
            var secret = config.GetAuthSecret();

            Assert.True(config.IsRegistered);
            // The secret is the Base64 text of 32 random bytes.
            Assert.Equal(32, Convert.FromBase64String(secret).Length);
            Assert.DoesNotContain(secret, config.EncryptedSecret);

            var first = config.EncryptedSecret;
            config.GenerateNewAuthSecret();
            // Each call produces a new secret, and a new stored ciphertext.
            Assert.NotEqual(first, config.EncryptedSecret);
            Assert.NotEqual(secret, config.GetAuthSecret());
        }

        [Fact]
        public void TheApiAndUpdateAddressesMustBeHttps()
        {
            // The test's App.config names both with http.
            var config = new LocalAppConfig(new Encryption()) { ClientName = "venue" };

            // The http values from App.config make both getters throw.
            Assert.Throws<Exception>(() => config.ApiUrl);
            Assert.Throws<Exception>(() => config.InstallerUrl);

            // An https address that is set directly is accepted and reads back unchanged.
            config.InstallerUrl = new Uri("https://localhost/update/venue");
            Assert.Equal("https://localhost/update/venue", config.InstallerUrl.AbsoluteUri);
        }
    }
}
