using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using log4net;
using Newtonsoft.Json.Linq;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using Sellaro.Common.ChipAndPin;
using Sellaro.IPC;
using Sellaro.IPC.Messages;
using Xunit;
using ZaldeVel.ChipAndPin;
using ZaldeVel.ChipAndPin.ElementPayments;
using ZaldeVel.ChipAndPin.ElementPayments.Exceptions;

namespace ZaldeVel.Tests
{
    /// <summary>
    /// Card payments through the tray program's Manager, each provider against its stand-in.
    /// </summary>
    public class PaymentTests : IDisposable
    {
        /// <summary>
        /// Resolved once from Repository.Root, so it depends on BoxOffice.slnx being found above
        /// the test output.
        /// </summary>
        private static readonly string Stubs = Path.Combine(BoxOffice.Tests.Repository.Root, "stubs");
        /// <summary>
        /// The recorder the Manager sends its replies to; tests take them with Next&lt;T&gt;.
        /// </summary>
        private readonly RecordingService _service = new RecordingService();
        private readonly Manager _manager;
        private Process _standIn;

        public PaymentTests()
        {
            _manager = new Manager(_service, LogManager.GetLogger("test"));
        }

        public void Dispose()
        {
            _manager.Dispose();
            if (_standIn != null && !_standIn.HasExited) _standIn.Kill();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void Start(string script, string arguments, int port)
        {
            _standIn = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(Stubs, script)}\" {arguments}") { UseShellExecute = false });
            for (var i = 0; i < 50; i++)
            {
                try
                {
                    new TcpClient("localhost", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
            throw new TimeoutException(script + " did not start");
        }

        /// <summary>
        /// Fills every provider's fields, so one builder serves all providers. Callback and Printer
        /// are new Guids on each call, and tests set the ports afterwards.
        /// </summary>
        private DoChipAndPinMessage Payment(ChipAndPinProvider provider, decimal amount) => new DoChipAndPinMessage
        {
            ChipAndPinProvider = provider, Amount = amount, Callback = Guid.NewGuid(), Printer = Guid.NewGuid(), TransactionCode = "T-42",
            IntegralGuardianV14 = true, IntegralMerchantName = "Theatre", IntegralMerchantAddress = "1 High St\nTown",
            ElementConfigPath = Path.Combine(Stubs, "TriPos"), ElementLaneId = "9999", ElementMerchantName = "Theatre", ElementMerchantAddress = "1 High St"
        };

        [Fact]
        public void YesPayPaysOnTheTerminalAndForwardsItsReceipts()
        {
            int terminal = FreePort(), receipts = FreePort();
            Start("YesPay/terminal.py", $"--terminal-port {terminal} --receipt-port {receipts}", terminal);
            var approved = Payment(ChipAndPinProvider.YesPay, 12.50m);
            approved.YesPayTerminalPort = terminal;
            approved.YesPayReceiptPort = receipts;

            _manager.Process(approved);

            var response = _service.Next<ChipAndPinResponseMessage>();
            // Comparing tuples checks status and provider in one assertion.
            Assert.Equal((ChipAndPinResponseStatus.Ok, ChipAndPinProvider.YesPay), (response.Status, response.Provider.Value));
            // The terminal response is "key=value" lines; this one carries the amount 12.50, the
            // code T-42 and 4=0, and ends with 99=0.
            Assert.Contains("1=12.50\n2=T-42\n4=0\n", response.TerminalResponse);
            Assert.EndsWith("\n99=0", response.TerminalResponse);
            // The merchant receipt is sent before the customer receipt.
            Assert.StartsWith("MERCHANT:MERCHANT RECEIPT\nSALE GBP 12.50", _service.Next<PrintRecieptMessage>().RawReceipt);
            Assert.StartsWith("CUSTOMER:CUSTOMER RECEIPT\nSALE GBP 12.50", _service.Next<PrintRecieptMessage>().RawReceipt);

            var declined = Payment(ChipAndPinProvider.YesPay, 10.99m);
            declined.YesPayTerminalPort = terminal;
            declined.YesPayReceiptPort = receipts;
            _manager.Process(declined);
            // The declined payment gives 4=5 in the same field.
            Assert.Contains("4=5\n", _service.Next<ChipAndPinResponseMessage>().TerminalResponse);
            Assert.Contains("DECLINED", _service.Next<PrintRecieptMessage>().RawReceipt);
        }

        [Fact]
        public void AYesPayTerminalThatIsNotListeningGivesAnError()
        {
            // A real listener on the receipt port makes the terminal port the only connection that
            // fails.
            var receipts = new TcpListener(IPAddress.Loopback, 0);
            receipts.Start();
            var payment = Payment(ChipAndPinProvider.YesPay, 12.50m);
            // A port that was just freed, so nothing listens on it.
            payment.YesPayTerminalPort = FreePort();
            payment.YesPayReceiptPort = ((IPEndPoint)receipts.LocalEndpoint).Port;
            try
            {
                // The SocketException escapes Process, yet an Error response for the same Callback
                // has already been sent.
                Assert.ThrowsAny<SocketException>(() => _manager.Process(payment));
                var response = _service.Next<ChipAndPinResponseMessage>();
                Assert.Equal((payment.Callback, ChipAndPinResponseStatus.Error), (response.Callback, response.Status));
            }
            finally
            {
                receipts.Stop();
            }
        }

        [Fact]
        public void IntegralV14PaysThroughTheGuardianLibraryAndSendsItsReceipts()
        {
            _manager.Process(Payment(ChipAndPinProvider.Integral, 12.50m));

            var response = _service.Next<ChipAndPinResponseMessage>();
            var result = JObject.Parse(response.TerminalResponse);
            Assert.Equal(ChipAndPinResponseStatus.Ok, response.Status);
            Assert.Equal((int)Sellaro.BelvoTia.Payments.TransactionStatus.Approved, (int)result["Status"]);
            Assert.Equal("0119", (string)result["MaskedCardNumber"]);
            var merchant = _service.Next<PrintIntegralReceiptMessage>();
            var customer = _service.Next<PrintIntegralReceiptMessage>();
            // The merchant copy comes first, then the customer copy.
            Assert.Equal((false, true), (merchant.CustomerCopy, customer.CustomerCopy));
            Assert.Equal(12.50m, merchant.Amount);
            // The newline in IntegralMerchantAddress becomes ", " on the receipt.
            Assert.Equal("1 High St, Town", merchant.MerchantAddress);
            Assert.Equal(BelvoTia.Common.ChipAndPin.ReceiptVerificationResponse.PinEntered, customer.VerificationResponse);
            // The receipt carries the same transaction reference as the terminal response.
            Assert.Equal((int)result["TransactionReference"], customer.TransactionReference);

            _manager.Process(Payment(ChipAndPinProvider.Integral, 10.99m));
            // 10.99 gives a Declined status in the response and Declined verification on the
            // receipt.
            Assert.Equal((int)Sellaro.BelvoTia.Payments.TransactionStatus.Declined, (int)JObject.Parse(_service.Next<ChipAndPinResponseMessage>().TerminalResponse)["Status"]);
            Assert.Equal(BelvoTia.Common.ChipAndPin.ReceiptVerificationResponse.Declined, _service.Next<PrintIntegralReceiptMessage>().VerificationResponse);
        }

        /// <summary>
        /// Refuses the receipts it is given in its first second, as a service that is not there.
        /// </summary>
        private class ReceiptsRefusedAtFirst : IIpcMessageSender
        {
            /// <summary>
            /// Accepted records what gets through, and Refused counts the refused sends.
            /// </summary>
            public readonly RecordingService Accepted = new RecordingService();
            public int Refused;
            /// <summary>
            /// The clock starts when this sender is built, which is before the Manager exists.
            /// </summary>
            private readonly Stopwatch _since = Stopwatch.StartNew();

            public void Send(IpcMessage message)
            {
                // Only PrintIntegralReceiptMessage is refused, and only in the first second; every
                // other message, the payment response included, goes straight through.
                if (message is PrintIntegralReceiptMessage && _since.ElapsedMilliseconds < 1000)
                {
                    Refused++;
                    throw new IpcException("Not connected");
                }
                Accepted.Send(message);
            }
        }

        [Fact]
        public void IntegralReceiptsThatCannotBeSentAreTriedAgainAtEachPoll()
        {
            var service = new ReceiptsRefusedAtFirst();
            using (var manager = new Manager(service, LogManager.GetLogger("test")))
            {
                manager.Process(Payment(ChipAndPinProvider.Integral, 12.50m));

                // After the refusals, the merchant copy still arrives before the customer copy.
                Assert.False(service.Accepted.Next<PrintIntegralReceiptMessage>().CustomerCopy);
                Assert.True(service.Accepted.Next<PrintIntegralReceiptMessage>().CustomerCopy);
                // One poll each 200 ms.
                Assert.InRange(service.Refused, 1, 10);
            }
        }

        [Fact]
        public void TheYesPayProgramHashFollowsItsJarFiles()
        {
            // The terminal program's folder, c:\yeseft, is a folder of that name in the working folder here.
            var folder = Path.Combine(Environment.CurrentDirectory, @"c:\yeseft");
            Directory.CreateDirectory(folder);
            // Passing true lets Activator call a constructor that is not public.
            var hash = (ChipAndPin.YesPay.ProgramFileHash)Activator.CreateInstance(typeof(ChipAndPin.YesPay.ProgramFileHash), true);
            try
            {
                File.WriteAllText(Path.Combine(folder, "terminal.jar"), "version 1");
                // The first hash lists terminal.jar while it holds "version 1".
                var first = hash.GetFileHash();

                File.WriteAllText(Path.Combine(folder, "terminal.jar"), "version 2");
                File.WriteAllText(Path.Combine(folder, "receipts.jar"), "version 1");
                // Polls up to 50 times, 100 ms apart, until the hash lists the new receipts.jar.
                for (var i = 0; i < 50 && !hash.GetFileHash().Contains("receipts.jar"); i++) Thread.Sleep(100);

                Assert.Contains("terminal.jar:", first);
                Assert.Contains("receipts.jar:", hash.GetFileHash());
                // terminal.jar changed, so the whole text of the first hash must no longer appear
                // in the new one.
                Assert.DoesNotContain(first.Trim(), hash.GetFileHash());
            }
            finally
            {
                // The hash is disposed before its folder is deleted.
                hash.Dispose();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ElementPaysThroughTriPosAndSendsBothReceipts()
        {
            var port = FreePort();
            Start("TriPos/tripos.py", $"--port {port}", port);
            var approved = Payment(ChipAndPinProvider.Element, 12.50m);
            approved.ElementApiPort = port;

            _manager.Process(approved);

            var response = _service.Next<ChipAndPinResponseMessage>();
            var result = JObject.Parse(response.TerminalResponse);
            Assert.Equal((ChipAndPinResponseStatus.Success, "v1"), (response.Status, response.SoftwareVersionInformation));
            Assert.Equal((int)Sellaro.BelvoTia.Payments.TransactionStatus.Approved, (int)result["Status"]);
            Assert.Equal(approved.Callback.ToString(), (string)result["Callback"]);
            var ticket = approved.Callback.ToString().Substring(30);
            Assert.Equal("A" + ticket, (string)result["MerchantRef"]["AuthorisationCode"]);
            var merchant = _service.Next<PrintElementReceiptMessage>();
            var customer = _service.Next<PrintElementReceiptMessage>();
            // Only the merchant copy carries a signature slip.
            Assert.Equal((false, true, true, false), (merchant.CustomerCopy, merchant.SignatureSlip, customer.CustomerCopy, customer.SignatureSlip));
            Assert.Equal(("Theatre", approved.Printer, TransactionSourceEnum.ContactIcc), (merchant.MerchantName, merchant.Printer, merchant.TransactionSource));

            var declined = Payment(ChipAndPinProvider.Element, 10.99m);
            declined.ElementApiPort = port;
            // With the customer not present, the declined merchant copy is Keyed and has no
            // signature slip.
            declined.CustomerNotPresent = true;
            _manager.Process(declined);
            Assert.Equal("Declined", (string)JObject.Parse(_service.Next<ChipAndPinResponseMessage>().TerminalResponse)["StatusCode"]);
            var declinedMerchant = _service.Next<PrintElementReceiptMessage>();
            Assert.Equal((false, TransactionSourceEnum.Keyed), (declinedMerchant.SignatureSlip, declinedMerchant.TransactionSource));
            // An approved response with a Maestro logo is still refused by the map.
            Assert.Throws<InvalidCardLogoException>(() => new ElementPaymentMap().Map(new ElementPaymentsResponse { StatusCode = "Approved", CardLogo = "Maestro" }));
        }

        [Fact]
        public void TriPosRefusingTheSignatureGivesAServiceError()
        {
            var port = FreePort();
            var config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "triPOS.config"), File.ReadAllText(Path.Combine(Stubs, "TriPos", "triPOS.config")).Replace("boxoffice-developer-secret", "another-secret"));
            Start("TriPos/tripos.py", $"--port {port}", port);
            var payment = Payment(ChipAndPinProvider.Element, 12.50m);
            payment.ElementApiPort = port;
            payment.ElementConfigPath = config;

            // The thrown exception wraps another whose message says "Unauthorized", and a
            // ServiceError response is still sent.
            var failure = Assert.ThrowsAny<Exception>(() => _manager.Process(payment));

            Assert.Contains("Unauthorized", failure.InnerException.Message);
            Assert.Equal(ChipAndPinResponseStatus.ServiceError, _service.Next<ChipAndPinResponseMessage>().Status);
        }

        [Fact]
        public void AnUnknownProviderIsRefused()
        {
            // The Manager throws for a provider value it does not handle, instead of replying.
            Assert.Throws<UnknownChipAndPinProviderException>(() => _manager.Process(Payment((ChipAndPinProvider)7, 12.50m)));
        }
    }
}
