/*
 * Unit tests of the chip-and-pin rules that need no terminal. The status and card mappers accept
 * provider strings in any case and fall back on unknown input. The triPOS authorization header is
 * fixed for fixed input and changes with the body, the path or the secret. The configuration
 * reader trims values and fails on a missing folder. Each provider's settings match only on the
 * fields that provider compares.
 */
using System;
using System.IO;
using System.Net.Http;
using log4net;
using Sellaro.BelvoTia.Payments;
using Xunit;
using ZaldeVel.ChipAndPin.ElementPayments;
using ZaldeVel.ChipAndPin.ElementPayments.MessageAuthorization;
using ZaldeVel.ChipAndPin.ElementPayments.TriPosConfiguration;

namespace ZaldeVel.Tests
{
    public class ChipAndPinRuleTests
    {
        [Fact]
        public void StatusCodesAndCardLogosMapWhateverTheirCase()
        {
            var status = new TransactionStatusMapper();
            // "SUCCESS" in capitals still maps to Success.
            Assert.Equal(TransactionStatus.Success, status.Map("SUCCESS"));
            Assert.Equal(TransactionStatus.CardRemoved, status.Map("CardRemoved"));
            // A status with no match, such as "PartiallyApproved", or a null status maps to
            // Faulted instead of throwing.
            Assert.Equal(TransactionStatus.Faulted, status.Map("PartiallyApproved"));
            Assert.Equal(TransactionStatus.Faulted, status.Map(null));

            var cards = new CardTypeMapper();
            Assert.Equal(CardType.American, cards.Map("AMEX"));
            Assert.Equal(CardType.Diners, cards.Map("Carte Blanche"));
            // In these cases "discover" maps to UnionPay and "Carte Blanche" to Diners. An empty
            // logo gives the enum's default value.
            Assert.Equal(CardType.UnionPay, cards.Map("discover"));
            Assert.Equal(default(CardType), cards.Map(""));
        }

        [Fact]
        public void TheAuthorizationSignatureCoversTheBodyPathAndSecret()
        {
            // Every argument except path, body and secret is fixed, nonce and timestamp included.
            // Two calls with the same three values must therefore give identical headers.
            Func<string, string, string, string> header = (path, body, secret) => AuthorizationHeaderFactory.Create(
                new HttpRequestMessage().Headers, new Uri("http://localhost:8080" + path), body, "post", "1.0",
                "nonce-1", "2026-12-13T10:00:00.0000000Z", "developer-key", secret).GetHeader();

            var signed = header("/api/v1/sale", "{\"LaneId\":\"9999\"}", "secret");

            Assert.Equal(signed, header("/api/v1/sale", "{\"LaneId\":\"9999\"}", "secret"));
            Assert.Contains("Credential=developer-key", signed);
            Assert.Contains("Nonce=nonce-1", signed);
            // The raw secret must not appear anywhere in the header text.
            Assert.DoesNotContain("secret", signed.Replace("Signature=", ""));
            // Changing any one of body, path or secret must change the header.
            Assert.NotEqual(signed, header("/api/v1/sale", "{\"LaneId\":\"9998\"}", "secret"));
            Assert.NotEqual(signed, header("/api/v1/refund", "{\"LaneId\":\"9999\"}", "secret"));
            Assert.NotEqual(signed, header("/api/v1/sale", "{\"LaneId\":\"9999\"}", "other secret"));
        }

        [Fact]
        public void TheDeveloperCredentialsAreReadFromTriPosConfig()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // The key is written with spaces around it.
            File.WriteAllText(Path.Combine(folder, "triPOS.config"),
                "<triPOS><developers><developer><developerKey> key-1 </developerKey><developerSecret>secret-1</developerSecret></developer></developers></triPOS>");
            var reader = new TriPosConfigurationReader(LogManager.GetLogger("test"), "triPOS.config");

            reader.Load(folder);

            // The reader returns the key with those spaces trimmed.
            Assert.Equal("key-1", reader.DeveloperKey);
            Assert.Equal("secret-1", reader.DeveloperSecret);
            // A folder that does not exist gives an IOException subtype, so ThrowsAny is used.
            Assert.ThrowsAny<IOException>(() => reader.Load(Path.Combine(folder, "missing")));
        }

        [Fact]
        public void EachProvidersSettingsMatchOnlyOnWhatItCompares()
        {
            var printer = Guid.NewGuid();
            var yesPay = new ChipAndPin.YesPay.Settings(printer, null, null);
            // Settings with both ports null match ones with 20000 and 10000 but not ones with
            // 10001 as the third argument, and never match Integral settings with the same
            // printer.
            Assert.True(yesPay.SameAs(new ChipAndPin.YesPay.Settings(printer, 20000, 10000)));
            Assert.False(yesPay.SameAs(new ChipAndPin.YesPay.Settings(printer, 20000, 10001)));
            Assert.False(yesPay.SameAs(new ChipAndPin.Integral.Settings(printer, "", "", false)));

            var integral = new ChipAndPin.Integral.Settings(printer, "Theatre", "1 High St", false);
            // Integral settings match despite a different merchant name, address and flag, but not
            // with a different printer.
            Assert.True(integral.SameAs(new ChipAndPin.Integral.Settings(printer, "Cinema", "2 Low St", true)));
            Assert.False(integral.SameAs(new ChipAndPin.Integral.Settings(Guid.NewGuid(), "Theatre", "1 High St", false)));

            var element = new Settings("/opt/tripos", 8080, "9999", "Theatre", "1 High St", printer);
            Assert.True(element.SameAs(new Settings("/opt/tripos", 8080, "9999", "Theatre", "1 High St", printer)));
            // For Element settings, a change in the port or the merchant address breaks the match.
            Assert.False(element.SameAs(new Settings("/opt/tripos", 8081, "9999", "Theatre", "1 High St", printer)));
            Assert.False(element.SameAs(new Settings("/opt/tripos", 8080, "9999", "Theatre", "2 Low St", printer)));
        }
    }
}
