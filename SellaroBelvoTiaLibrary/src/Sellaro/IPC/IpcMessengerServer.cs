using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using log4net;
using Sellaro.IPC.Messages;

namespace Sellaro.IPC
{
    /// <summary>
    /// The service side of the IPC link: accepts any number of named clients on one named pipe.
    /// Each client introduces itself by name when it connects, and a newer client of the same name
    /// takes the place of the older one.
    /// </summary>
    public class IpcMessengerServer : IDisposable
    {
        private readonly string _pipeName;
        private readonly string _name;
        private readonly ILog _log;
        private readonly Dictionary<string, Stream> _clients = new Dictionary<string, Stream>();
        private volatile bool _disposed;
        private NamedPipeServerStream _listening;

        public IpcMessengerServer(string hubIdentifier, string serverName, ILog log)
        {
            _pipeName = IpcFrame.PipeName(hubIdentifier, serverName);
            _name = serverName;
            _log = log;
        }

        /// <summary>
        /// Raised on the client's reading thread for each message it sends.
        /// </summary>
        public event EventHandler<IpcMessageEventArgs> MessageReceived;

        /// <summary>
        /// Raised with the client's name once it has introduced itself.
        /// </summary>
        public event EventHandler<string> ClientConnected;

        public void Start()
        {
            new Thread(AcceptClients) { IsBackground = true, Name = "IpcAcceptThread" }.Start();
        }

        public void SendTo(string clientName, IpcMessage message)
        {
            Stream client;
            lock (_clients)
            {
                if (!_clients.TryGetValue(clientName, out client))
                    throw new IpcException($"IPC client {clientName} is not connected");
            }

            message.From = _name;
            try
            {
                IpcFrame.Write(client, message);
            }
            catch (IOException e)
            {
                throw new IpcException($"Sending to IPC client {clientName} failed", e);
            }
        }

        /// <summary>
        /// Sends to every connected client; a client that cannot be reached is skipped.
        /// </summary>
        public void Broadcast(IpcMessage message)
        {
            List<string> names;
            lock (_clients) names = new List<string>(_clients.Keys);
            foreach (var name in names)
            {
                try
                {
                    SendTo(name, message);
                }
                catch (IpcException e)
                {
                    _log.Warn(e.Message);
                }
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _listening?.Dispose();
            lock (_clients)
            {
                foreach (var client in _clients.Values) client.Dispose();
                _clients.Clear();
            }
        }

        private void AcceptClients()
        {
            while (!_disposed)
            {
                try
                {
                    _listening = new NamedPipeServerStream(_pipeName, PipeDirection.InOut,
                        NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte);
                    _listening.WaitForConnection();
                    var pipe = _listening;
                    if (_disposed)
                    {
                        // Closing a listening pipe does not wake a wait for a client here, so the
                        // wait may still take one.
                        pipe.Dispose();
                        return;
                    }

                    new Thread(() => ServeClient(pipe)) { IsBackground = true, Name = "IpcClientThread" }.Start();
                }
                catch (Exception e) when (!_disposed)
                {
                    _log.Error("Failed to accept an IPC client", e);
                    Thread.Sleep(1000);
                }
                catch (Exception)
                {
                    // Disposed while waiting.
                }
            }
        }

        private void ServeClient(Stream pipe)
        {
            string name = null;
            try
            {
                name = (string)IpcFrame.Read(pipe);
                if (name == null) return;
                lock (_clients)
                {
                    // Accepted while Dispose ran: closed below, as Dispose closes the others.
                    if (_disposed) return;
                    if (_clients.TryGetValue(name, out var older)) older.Dispose();
                    _clients[name] = pipe;
                }
                _log.Info($"IPC client {name} connected");
                ClientConnected?.Invoke(this, name);

                object message;
                while ((message = IpcFrame.Read(pipe)) != null)
                {
                    try
                    {
                        MessageReceived?.Invoke(this, new IpcMessageEventArgs((IpcMessage)message));
                    }
                    catch (Exception e)
                    {
                        _log.Error($"Handling a message from IPC client {name} failed", e);
                    }
                }
            }
            catch (Exception e) when (!_disposed)
            {
                _log.Warn($"IPC client {name} failed: {e.Message}");
            }
            catch (Exception)
            {
                // Disposed while reading.
            }
            finally
            {
                lock (_clients)
                {
                    if (name != null && _clients.TryGetValue(name, out var current) && current == pipe) _clients.Remove(name);
                }
                pipe.Dispose();
                _log.Info($"IPC client {name} disconnected");
            }
        }
    }
}
