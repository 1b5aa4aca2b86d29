using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows.Forms;
using log4net;
using Sellaro.IPC.Messages;

namespace Sellaro.IPC
{
    /// <summary>
    /// A tray program's side of the IPC link. Once started it stays connected: when the service
    /// goes away it reports the loss and reconnects as soon as the service is back.
    /// </summary>
    public class IpcMessengerClient : IIpcMessageSender, IDisposable
    {
        private const int ConnectTimeoutMs = 1000;
        private const int ReconnectDelayMs = 2000;
        private readonly string _name;
        private readonly string _pipeName;
        private readonly ILog _log;
        private volatile NamedPipeClientStream _pipe;
        private volatile bool _disposed;
        private ApartmentState _threadAppartmentState = ApartmentState.MTA;
        private Control _windowThread;

        public IpcMessengerClient(string name, string hubIdentifier, string serverName, ILog log)
        {
            _name = name;
            _pipeName = IpcFrame.PipeName(hubIdentifier, serverName);
            _log = log;
            // Under Mono a thread blocked reading the pipe holds the process open when it ends.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Dispose();
        }

        /// <summary>
        /// The apartment of the thread that raises MessageReceived and ConnectedChanged. STA raises
        /// them on the window thread that sets it, whose message loop draws the windows they show;
        /// they run there without its synchronization context, so a handler that waits on a task
        /// does not wait on itself.
        /// </summary>
        public ApartmentState ThreadAppartmentState
        {
            get => _threadAppartmentState;
            set
            {
                _threadAppartmentState = value;
                if (value == ApartmentState.STA && _windowThread == null)
                {
                    _windowThread = new Control();
                    _ = _windowThread.Handle;
                }
            }
        }

        public event EventHandler<IpcMessageEventArgs> MessageReceived;

        public event EventHandler<IpcConnectedChangedEventArgs> ConnectedChanged;

        /// <summary>
        /// Throws while the server is not there.
        /// </summary>
        public void Start()
        {
            Connect();
            var reader = new Thread(ReadMessages) { IsBackground = true, Name = "IpcReadThread" };
            reader.Start();
        }

        public void Send(IpcMessage message)
        {
            var pipe = _pipe ?? throw new IpcException("Not connected to " + _pipeName);
            message.From = _name;
            try
            {
                IpcFrame.Write(pipe, message);
            }
            catch (IOException e)
            {
                throw new IpcException("Sending to " + _pipeName + " failed", e);
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _pipe?.Dispose();
        }

        private void Connect()
        {
            var pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut);
            try
            {
                pipe.Connect(ConnectTimeoutMs);
                IpcFrame.Write(pipe, _name);
            }
            catch
            {
                pipe.Dispose();
                throw;
            }
            _pipe = pipe;
        }

        private void ReadMessages()
        {
            while (!_disposed)
            {
                Raise(() => ConnectedChanged?.Invoke(this, new IpcConnectedChangedEventArgs(true)));
                try
                {
                    object message;
                    while ((message = IpcFrame.Read(_pipe)) != null)
                    {
                        var received = new IpcMessageEventArgs((IpcMessage)message);
                        Raise(() => MessageReceived?.Invoke(this, received));
                    }
                }
                catch (Exception e) when (!_disposed)
                {
                    _log.Warn("IPC link to " + _pipeName + " failed: " + e.Message);
                }
                catch (Exception)
                {
                    // Disposed while reading.
                }

                _pipe?.Dispose();
                _pipe = null;
                if (_disposed) return;
                Raise(() => ConnectedChanged?.Invoke(this, new IpcConnectedChangedEventArgs(false)));
                Reconnect();
            }
        }

        private void Raise(Action raise)
        {
            if (ThreadAppartmentState != ApartmentState.STA)
            {
                raise();
                return;
            }

            _windowThread.BeginInvoke((Action)(() =>
            {
                var context = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(null);
                try
                {
                    raise();
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(context);
                }
            }));
        }

        private void Reconnect()
        {
            while (!_disposed)
            {
                try
                {
                    Connect();
                    return;
                }
                catch (Exception)
                {
                    Thread.Sleep(ReconnectDelayMs);
                }
            }
        }
    }
}
