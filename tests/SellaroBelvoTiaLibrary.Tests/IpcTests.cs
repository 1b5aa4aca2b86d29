/*
 * Tests the IPC messenger pair, with a new Guid hub name in each test so they never see each
 * other's endpoints. The tests cover: a round trip in both directions that carries the sender's
 * name, a send to a client that is not connected, and a client that drops and regains its server.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using log4net;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using Sellaro.IPC;
using Xunit;

namespace SellaroBelvoTiaLibrary.Tests
{
    public class IpcTests
    {
        private static readonly ILog Log = LogManager.GetLogger("test");

        [Fact]
        public void MessagesCrossBetweenAClientAndTheServerBothWays()
        {
            var hub = "Hub" + Guid.NewGuid().ToString("N");
            var atServer = new BlockingCollection<IpcMessageEventArgs>();
            var atClient = new BlockingCollection<IpcMessageEventArgs>();
            using (var server = new IpcMessengerServer(hub, "Service", Log))
            using (var client = new IpcMessengerClient("Client 7", hub, "Service", Log))
            {
                // With no server on the hub yet, Start throws. The same client later starts
                // successfully, so a failed Start does not leave it unusable.
                Assert.ThrowsAny<Exception>(() => client.Start());
                server.MessageReceived += (sender, e) => atServer.Add(e);
                client.MessageReceived += (sender, e) => atClient.Add(e);
                server.Start();
                client.Start();

                client.Send(new TestPrintMessage(new BelvoTia.Common.Data.SellaroPrinter { SellaroPrinterName = "Box office" }));
                Assert.True(atServer.TryTake(out var received, 5000));
                // The server stamps From with the name the client was built with.
                Assert.Equal("Client 7", received.Message.From);
                Assert.Equal("Box office", ((TestPrintMessage)received.Message).Printer.SellaroPrinterName);

                // The server addresses the client by that same name.
                server.SendTo("Client 7", new SellaroConnectionChanged(true, false));
                Assert.True(atClient.TryTake(out var reply, 5000));
                var changed = (SellaroConnectionChanged)reply.Message;
                Assert.True(changed.Connected);
                Assert.False(changed.IsRegistered);
            }
        }

        [Fact]
        public void SendingToAClientThatIsNotConnectedFails()
        {
            using (var server = new IpcMessengerServer("Hub" + Guid.NewGuid().ToString("N"), "Service", Log))
            {
                server.Start();
                // No client called "Client 3" ever connected, so SendTo throws IpcException
                // instead of dropping the message.
                Assert.Throws<IpcException>(() => server.SendTo("Client 3", new SellaroConnectionChanged(true, true)));
            }
        }

        [Fact]
        public void TheClientReportsLosingTheServerAndReconnects()
        {
            var hub = "Hub" + Guid.NewGuid().ToString("N");
            var states = new BlockingCollection<bool>();
            using (var client = new IpcMessengerClient("Client 1", hub, "Service", Log))
            {
                client.ConnectedChanged += (sender, e) => states.Add(e.Connected);
                // The server is not in a using block because the test disposes it partway through
                // to cut the client off.
                var server = new IpcMessengerServer(hub, "Service", Log);
                server.Start();
                client.Start();
                // ConnectedChanged values are queued in order: true on connect, false once the
                // server is gone, true again once a new server starts on the same hub and service
                // name.
                Assert.True(states.TryTake(out var up, 5000) && up);

                server.Dispose();
                Assert.True(states.TryTake(out var down, 5000) && !down);

                using (var again = new IpcMessengerServer(hub, "Service", Log))
                {
                    var connected = new ManualResetEventSlim();
                    again.ClientConnected += (sender, name) => connected.Set();
                    again.Start();
                    Assert.True(states.TryTake(out var back, 10000) && back);
                    // The new server must also raise ClientConnected for the client that came
                    // back, within 15 s.
                    Assert.True(connected.Wait(15000));
                }
            }
        }
    }
}
