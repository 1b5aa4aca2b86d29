/*
 * Runs the tray application: a notify icon with a context menu, connected over IPC to the
 * BoxOffice App Windows Service. Menu clicks become messages sent to the service. Messages from
 * the service arrive in IpcMessengerOnMessageReceived and are dispatched through the visitor
 * pattern to one Visit overload each. Those overloads hand connection changes to
 * AppGuiConnectionState, update progress to AppGuiUpdateAppStatus and chip-and-pin requests to
 * ChipAndPin.Manager, or they open forms and error dialogs. The IPC client starts last on a
 * background thread that retries until it succeeds, and exiting stops that thread before the
 * client is disposed.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using log4net;
using Sellaro.IPC;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using BelvoTia.Common;
using System.Configuration;
using Sellaro.IPC.Messages;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ZaldeVel
{
    internal class AppGui: ApplicationContext, IServiceToGuiMessageVisitor
    {
        private readonly ChipAndPin.Manager _chipAndPin;
        private readonly AppGuiConnectionState _connectionState;
        private readonly AppGuiUpdateAppStatus _updateAppStatus;
        private readonly ILog _log;
        private readonly NotifyIcon _notifyIcon;
        private readonly IpcMessengerClient _service;
        private readonly MemoryMappedFile _messages;
        /// <summary>
        /// _exiting ends the retry loop in StartIpcMessenger. _guiIsOpen blocks a second Open
        /// request while one is pending with the service or the settings form is showing.
        /// </summary>
        private bool _exiting;
        private bool _guiIsOpen;
        private Thread _messengerStartThread;

        public AppGui(ILog log)
        {
            _guiIsOpen = false;
            _log = log;

            Application.AddMessageFilter(new SellaroWindowsMessageSink
            {
                OnWmClose = Application.Exit
            });
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ApplicationExit += (sender, args) => OnExit();

            // The messenger thread is set to STA because the Visit handlers open forms and message
            // boxes, which Windows Forms expects in a single-threaded apartment.
            _service = new IpcMessengerClient(BelvoTiaIpc.MyGuiName, BelvoTiaIpc.HubIdentifier, BelvoTiaIpc.AppService, _log)
                                            {ThreadAppartmentState = ApartmentState.STA};

            // These lambdas read _connectionState when an event fires, not now, so the field can
            // be assigned further down as long as the client has not been started before then.
            _service.MessageReceived += (sender, e) => IpcMessengerOnMessageReceived(e);
            _service.ConnectedChanged += (sender, args) => _connectionState.IpcConnectedChanged(args);

            var version = Assembly.GetAssembly(GetType()).GetName().Version.ToString().Replace(".0.0", "");

            _notifyIcon = new NotifyIcon(new System.ComponentModel.Container())
            {
                Icon = Properties.Resources.TrayAlertIcon,
                Text = AppConstants.NotConnected,
                Visible = true,
                ContextMenu = new ContextMenu(new[]
                {
                    new MenuItem($"BoxOffice App v{version}") {Enabled = false},
                    new MenuItem("-"),
                    new MenuItem("Open", OnOpenClick) { DefaultItem = true },
                    new MenuItem("Register", OnRegisterClick),
                    new MenuItem("Check for Updates...", OnCheckForUpdatesClick),
                    new MenuItem("Exit", OnExitClick)
                })
            };

            _notifyIcon.DoubleClick += OnOpenClick;

            var httpClient = new HttpClientImplementation();
            var uri = ConfigurationManager.AppSettings["BoxOfficeFunctionAppUri"];
            var connectionDiagnostic = new ConnectionDiagnostic(httpClient, uri);
            var failureNotifyTimer = new DiagnosticTimer();
            var connectionNotifier = new ConnectionNotifier(connectionDiagnostic, failureNotifyTimer);

            _connectionState = new AppGuiConnectionState(_notifyIcon, connectionNotifier);
            _updateAppStatus = new AppGuiUpdateAppStatus(_notifyIcon);
            _chipAndPin = new ChipAndPin.Manager(_service, _log);

            // Creates or opens a named 256 KiB region in the Global namespace, so a process in the
            // service's session can reach it too. Pages are committed only when used, and access
            // is limited by the rules in MemoryMappedFileSecurity.
            _messages = MemoryMappedFile.CreateOrOpen("Global\\BoxOfficeAppmesssages", 262144L, MemoryMappedFileAccess.ReadWrite, MemoryMappedFileOptions.DelayAllocatePages, MemoryMappedFileSecurity, HandleInheritability.Inheritable);
            // This is called last so that every field a received message can touch is already set.
            StartIpcMessenger();
        }

        public void Visit(DoChipAndPinMessage message)
        {
            try
            {
                _chipAndPin.Process(message);
            }
            catch (ChipAndPin.UnknownChipAndPinProviderException ex)
            {
                // An unknown provider still gets a reply: an Error response carrying the request's
                // callback, so the waiting side is answered. Any other exception reaches
                // IpcMessengerOnMessageReceived and is only logged.
                _log.Error($"Unknown Chip and pin provider exception: {ex}");
                _service.Send(new ChipAndPinResponseMessage(message.Callback, Sellaro.Common.ChipAndPin.ChipAndPinResponseStatus.Error));
            }
        }

        public void Visit(SellaroConnectionChanged message)
        {
            _connectionState.SellaroConnectionChanged(message);
        }

        public void Visit(UpdateAppStatusMessage message)
        {
            _updateAppStatus.UpdateAppStatusChanged(message);
        }

        public void Visit(ErrorOccurredMessage message)
        {
            // The settings window did not open, so Open may be clicked again.
            if (message.ErrorMessageVisitorSource == ErrorMessageVisitorSource.OpenAppGuiMainForm)
            {
                _guiIsOpen = false;
            }

            // Registration errors whose text matches a known server error get a plain-language
            // message instead; for example, the 404 text becomes the client-name message.
            if (message.ErrorMessageVisitorSource == ErrorMessageVisitorSource.RegisterMe)
            {
                switch (message.Message)
                {
                    case AppConstants.NotFound:
                        ShowErrorDialog(AppConstants.ClientNameNotRecognised);
                        return;
                    case AppConstants.Unauthorized:
                        ShowErrorDialog(AppConstants.RegistrationTokenNotRecognised);
                        return;
                }
            }

            ShowDefaultErrorDialog(message);
        }

        private static void ShowDefaultErrorDialog(ErrorOccurredMessage message)
        {
            // Builds the message, then the inner message in brackets on a new line if it has text,
            // then a blank line and the stack trace if present. For example, Message "X",
            // InnerMessage "Y" and no stack trace give "X\n(Y)".
            var additionalDetail = string.IsNullOrWhiteSpace(message.InnerMessage) ? "" : "\n(" + message.InnerMessage + ")";
            if (message.StackTrace != null)
            {
                additionalDetail += "\n\n" + message.StackTrace;
            }
            ShowErrorDialog(message.Message + additionalDetail);
        }

        public void Visit(OpenGuiMessage message)
        {
            // ShowDialog blocks until the form closes. The service is therefore told the window is
            // active before the call and inactive after it, and Open is allowed again only then.
            using (var form = new AppGuiMainForm(message.UserSettings, _service))
            {
                _service.Send(new GuiActiveStateChangeMessage(true));
                form.ShowDialog();
                _service.Send(new GuiActiveStateChangeMessage(false)); 
                _guiIsOpen = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // On the finalizer path other managed objects may already be gone, so only the
            // disposing path cleans up.
            if (!disposing)
            {
                return;
            }

            // OnExit runs before the client is disposed, so the start thread has stopped calling
            // _service.Start.
            _chipAndPin.Dispose();
            OnExit();
            _service.Dispose();
            _messages.Dispose();
            GC.SuppressFinalize(this);
        }

        private void IpcMessengerOnMessageReceived(IpcMessageEventArgs e)
        {
            try
            {
                ((ServiceToGuiMessage)e.Message).Accept(this);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        private void OnExit()
        {
            _log.Debug(GetType().Name + ".OnExit()");
            _notifyIcon.Visible = false;
            _exiting = true;
            // Setting _exiting first lets the retry loop leave at its next check, so Join waits
            // for at most one Start attempt and one 2-second sleep.
            _messengerStartThread.Join();
            _log.Debug(GetType().Name + ".OnExit() complete");
        }


        private void OnExitClick(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure you wish to exit?", 
                                     AppConstants.AppName, 
                                     MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Application.Exit raises ApplicationExit, which the constructor routes to OnExit.
                Application.Exit();
            }
        }

        private void OnOpenClick(object sender, EventArgs eventArgs)
        {
            // The flag is cleared when the form closes or when the service reports an
            // OpenAppGuiMainForm error.
            if (_guiIsOpen) 
            {
                return;
            }

            _service.Send(new OpenAppGuiMainFormMessage());
            _guiIsOpen = true;
        }

        private void OnRegisterClick(object sender, EventArgs eventArgs)
        {
            using (var dialog = new RegisterDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    _service.Send(new RegisterMeMessage()
                    {
                        ClientName = dialog.ClientName,
                        AppName = dialog.AppName,
                        RegistrationToken = dialog.RegistrationToken
                    });
                }
            }
        }

        private void OnCheckForUpdatesClick(object sender, EventArgs eventArgs)
        {
            _service.Send(new RequestUpdateMessage());
        }

        private static void ShowErrorDialog(string message)
        {
            MessageBox.Show(message, AppConstants.AppName + @" Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void StartIpcMessenger()
        {
            // The thread runs in the background so that a loop still retrying cannot keep the
            // process alive. It calls Start every 2 seconds until Start succeeds or _exiting is
            // set.
            _messengerStartThread = new Thread(() =>
            {
                var started = false;
                while (!started && !_exiting)
                {
                    try
                    {
                        _service.Start();
                        started = true;
                    }
                    catch (Exception e)
                    {
                        _log.Error("Could not start IPC messenger", e);
                        Thread.Sleep(2000);
                    }
                }
            })
            {IsBackground = true};
            _messengerStartThread.Start();
        }

        private MemoryMappedFileSecurity MemoryMappedFileSecurity
        {
            get
            {
                // Builds a new ACL on every read that grants read and write only to the
                // owner-rights SID and to LocalSystem.
                var mmfSecurity = new MemoryMappedFileSecurity();
                mmfSecurity.AddAccessRule(new AccessRule<MemoryMappedFileRights>(OwnerRightsSid(), MemoryMappedFileRights.ReadWrite, AccessControlType.Allow));
                mmfSecurity.AddAccessRule(new AccessRule<MemoryMappedFileRights>(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), MemoryMappedFileRights.ReadWrite, AccessControlType.Allow));
                return mmfSecurity;
            }
        }

        /// <summary>
        /// OWNER RIGHTS: the user who created the region. With the service's LocalSystem, the only
        /// ones let in; other users of the machine are not.
        /// </summary>
        private SecurityIdentifier OwnerRightsSid()
        {
            return new SecurityIdentifier("S-1-3-4");
        }
    }
}
