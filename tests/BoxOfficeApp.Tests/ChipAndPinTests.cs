/*
 * Tests the chip and pin path in both directions. A card request pushed from the cloud either
 * comes back as NotConfigured or goes to the tray program as a DoChipAndPinMessage. Results and
 * receipts sent by the tray program are expected at the cloud unchanged. Every check is keyed on a
 * callback Guid made by the test, so records left by other tests in the shared cloud collection
 * are ignored.
 */
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using Sellaro.Common.ChipAndPin;
using Xunit;

namespace BoxOfficeApp.Tests
{
    [Collection("cloud")]
    public class ChipAndPinTests
    {
        private readonly CloudStandIn _cloud;

        public ChipAndPinTests(CloudStandIn cloud)
        {
            _cloud = cloud;
        }

        private void PushRequest(Guid callback)
        {
            // The amount 12.5 is sent as a decimal. The payment test expects it as TinyValue 1250,
            // in hundredths.
            _cloud.Push(new JObject { ["Type"] = "ChipAndPinRequest", ["Amount"] = 12.5m, ["Callback"] = callback, ["TransactionCode"] = "T-1", ["Printer"] = Guid.NewGuid() }.ToString());
        }

        /// <summary>
        /// The statuses the cloud has for that callback, once one is the awaited status and a moment
        /// for any later one has passed.
        /// </summary>
        private ChipAndPinResponseStatus[] Responses(Guid callback, DateTime since, ChipAndPinResponseStatus awaited)
        {
            // Blocks until the awaited status arrives for this callback, then waits a second so
            // that any extra response sent afterwards is also counted. This lets the
            // single-element comparisons in the tests prove exactly one response was sent.
            _cloud.WaitFor("ChipAndPinResponseMessage", since, r => (Guid)r["Callback"] == callback && (int)r["Status"] == (int)awaited);
            Thread.Sleep(1000);
            // Received gives every record of that type, with the message as a JSON string under
            // body. Each body is parsed before filtering by callback, and Status is read as an
            // int.
            return _cloud.Received("ChipAndPinResponseMessage").Select(r => JObject.Parse((string)r["body"])).Where(r => (Guid)r["Callback"] == callback)
                .Select(r => (ChipAndPinResponseStatus)(int)r["Status"]).ToArray();
        }

        [Fact]
        public void WithNoProviderTheCloudHearsNotConfigured()
        {
            using (var till = new Till())
            {
                till.Register();
                var since = DateTime.UtcNow;
                var callback = Guid.NewGuid();

                PushRequest(callback);

                // With no ChipAndPinProvider set, the only answer expected is NotConfigured.
                Assert.Equal(new[] { ChipAndPinResponseStatus.NotConfigured }, Responses(callback, since, ChipAndPinResponseStatus.NotConfigured));
            }
        }

        [Fact]
        public void WithAProviderTheConsoleSessionsTrayProgramTakesThePayment()
        {
            using (var till = new Till(arrange: config =>
                   {
                       config.UserSettings.ChipAndPinProvider = ChipAndPinProvider.YesPay;
                       config.UserSettings.YesPayTerminalPort = 10500;
                   }))
            {
                till.Register();
                var since = DateTime.UtcNow;
                var callback = Guid.NewGuid();

                PushRequest(callback);

                var payment = till.WaitFor<DoChipAndPinMessage>();
                Assert.Equal(callback, payment.Callback);
                // 12.5 in hundredths is 1250.
                Assert.Equal(1250, payment.Amount.TinyValue);
                Assert.Equal(ChipAndPinProvider.YesPay, payment.ChipAndPinProvider);
                Assert.Equal(10500, payment.YesPayTerminalPort);
                Assert.Equal(new[] { ChipAndPinResponseStatus.Success }, Responses(callback, since, ChipAndPinResponseStatus.Success));
            }
        }

        [Fact]
        public void CardResultsAndReceiptsFromTheTrayProgramReachTheCloud()
        {
            using (var till = new Till())
            {
                till.Register();
                var since = DateTime.UtcNow;
                var callback = Guid.NewGuid();

                // These come straight from the tray program side, with no cloud request before
                // them.
                till.Gui.Send(new ChipAndPinResponseMessage(callback, ChipAndPinResponseStatus.Ok, ChipAndPinProvider.YesPay, "0=0\n99=0", "hash"));
                till.Gui.Send(new PrintRecieptMessage { RawReceipt = "MERCHANT COPY", Provider = ChipAndPinProvider.YesPay });
                till.Gui.Send(new PrintElementReceiptMessage { AuthCode = "A1B2", Amount = 12.5m });
                till.Gui.Send(new PrintIntegralReceiptMessage { RawReceipt = "CUSTOMER COPY", TransactionReference = 77 });

                Assert.Equal("0=0\n99=0", (string)_cloud.WaitFor("ChipAndPinResponseMessage", since, r => (Guid)r["Callback"] == callback)["TerminalResponse"]);
                Assert.Equal("MERCHANT COPY", (string)_cloud.WaitFor("PrintRecieptMessage", since)["RawReceipt"]);
                Assert.Equal("A1B2", (string)_cloud.WaitFor("PrintElementReceiptMessage", since)["AuthCode"]);
                Assert.Equal(77, (int)_cloud.WaitFor("PrintIntegralReceiptMessage", since)["TransactionReference"]);
            }
        }
    }
}
