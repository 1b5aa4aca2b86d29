/*
 * Builds every part of the app from the JSON config beside the executable and wires them together
 * in the constructor. Start then opens the IPC server, starts a background print thread, and
 * connects to the cloud only if the installation is registered. Cloud messages reach their
 * handlers through the dispatcher, keyed by message type. Tray program messages go through
 * GuiMessageHandler, and failures are sent back to the sender. Saving the config restarts the
 * cloud connection, and connection state changes are broadcast to the tray programs.
 */
using System;
using System.IO;
using System.Threading;
using log4net;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.Cryptography;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.PrinterService;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using Sellaro.IPC;
using BelvoTia.API;
using BelvoTia.Messages;
using BelvoTia.MessagesDispatching;
using BelvoTia.MessagesHandlers;
using BelvoTia.Printing;
using BelvoTia.Printing.FGL;
using BelvoTia.Printing.Queuing;
using BelvoTia.Repositories;
using BelvoTia.Scheduling;
using BelvoTia.Services;
using BelvoTia.SignalR;
using BelvoTia.Utilities;

namespace BelvoTia
{
    /// <summary>
    /// The start of BoxOfficeApp: joins its parts, serves the tray programs over IPC, keeps the
    /// cloud connection while registered and prints what the cloud sends.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Handed to each print instance built for jobs that are not multi-page.
        /// </summary>
        private const int PrintHangTimeoutMs = 5000;
        private readonly ILog _log;

        public static void Main()
        {
            log4net.Config.XmlConfigurator.Configure();
            var log = LogManager.GetLogger(typeof(Program));
            log.Info("Starting BoxOfficeApp");
            var configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BoxOfficeApp.json");
            new Program(configFile, BelvoTiaIpc.HubIdentifier, log).Start();
            // The print thread is a background thread, so Main must not return; nothing ever sets
            // this event.
            new ManualResetEvent(false).WaitOne();
        }

        internal Program(string configFile, string hubIdentifier, ILog log)
        {
            _log = log;
            Repository = new LocalAppConfigRepository(configFile, log, new Encryption());
            // Loaded once; this single LocalAppConfig instance is handed to every part built
            // below.
            Config = Repository.Load();
            Gui = new IpcMessengerServer(hubIdentifier, BelvoTiaIpc.AppService, log);
            PrintQueue = new CustomPrintQueue(log);

            var webClientFactory = new SystemWebClientFactory();
            Sellaro = new AppV2ApiClient(Config, log);
            Updater = new AppUpdater(Config, webClientFactory, new BroadcastIpcMessage(Gui), new ProcessManager(Config, log), log);

            Dispatcher = new MessageDispatcher(log, new GZipHandler());
            Dispatcher.AddHandler(typeof(PrintMessage), new PrintMessageHandler(log, Config, PrintQueue));
            Dispatcher.AddHandler(typeof(MultiPagePrintMessage), new MultiPagePrintMessageHandler(log, Config, PrintQueue));
            Dispatcher.AddHandler(typeof(CashDrawerMessage), new CashDrawerMessageHandler(Config));
            Dispatcher.AddHandler(typeof(ChipAndPinRequestMessage), new ChipAndPinRequestMessageHandler(Config, Sellaro, log, Gui));
            Dispatcher.AddHandler(typeof(InstallUpdateMessage), new InstallUpdateMessageHandler(Updater));
            Dispatcher.AddHandler(typeof(RequestLogsMessage), new RequestLogsMessageHandler(Sellaro));

            // Assigned here in the constructor because AppV2ApiClient.Start and Stop call the
            // SignalR client directly.
            Sellaro.AppSignalRClient = new AppSignalRClient(new HubConnectionWrapperFactory(Config, log), log, Dispatcher,
                new RetryDelayProvider(), new AppPinger(Config, webClientFactory, Environment.OSVersion.ToString(), Environment.Version.ToString(), log),
                Config, new Scheduler(), new RemoteLogger(Config, webClientFactory, log), new TimerImplementation(),
                new AppBarring(Config, new HttpClientImplementation(), log), Repository);

            var guiMessageHandler = new GuiMessageHandler(Gui, Config, Sellaro, log, PrintQueue, Updater, Repository);
            // The cast runs before HandleGuiMessage's try block, so a message of another type
            // throws here instead of being reported back.
            Gui.MessageReceived += (sender, e) => HandleGuiMessage(guiMessageHandler, (GuiToServiceMessage)e.Message);
            // A newly connected tray program gets the current state at once instead of waiting for
            // the next change.
            Gui.ClientConnected += (sender, clientName) => TellGui(() => Gui.SendTo(clientName, ConnectionState()));
            Sellaro.ConnectedChanged += () => TellGui(() => Gui.Broadcast(ConnectionState()));
            // Any save, whatever it changed, stops and restarts the cloud link.
            Repository.Saved += (sender, e) => Reconnect();
        }

        internal LocalAppConfig Config { get; }
        internal ILocalAppConfigRepository Repository { get; }
        internal IpcMessengerServer Gui { get; }
        internal AppV2ApiClient Sellaro { get; }
        internal AppUpdater Updater { get; }
        internal MessageDispatcher Dispatcher { get; }
        internal CustomPrintQueue PrintQueue { get; }

        internal void Start()
        {
            Gui.Start();
            new Thread(PrintJobs) { IsBackground = true, Name = "PrintQueueThread" }.Start();
            // An unregistered app still serves tray programs and prints. A later config save that
            // registers it connects through Reconnect.
            if (Config.IsRegistered)
            {
                Sellaro.Start();
            }
        }

        /// <summary>
        /// A failure goes back to the sender, named after the message type, so the tray program can
        /// tell a failed registration from other errors.
        /// </summary>
        private void HandleGuiMessage(GuiMessageHandler handler, GuiToServiceMessage message)
        {
            try
            {
                message.Accept(handler);
            }
            catch (Exception e)
            {
                _log.Error("Handling " + message.GetType().Name + " failed", e);
                TellGui(() => Gui.SendTo(message.From, new ErrorOccurredMessage(e, message.GetType().Name)));
            }
        }

        private SellaroConnectionChanged ConnectionState()
        {
            return new SellaroConnectionChanged(Sellaro.IsConnected, Config.IsRegistered);
        }

        private void TellGui(Action send)
        {
            try
            {
                send();
            }
            catch (IpcException e)
            {
                _log.Warn(e.Message);
            }
        }

        /// <summary>
        /// A saved config may hold a new secret, client name or proxy, or no registration at all.
        /// </summary>
        private void Reconnect()
        {
            Sellaro.Stop();
            // This also reports a link that was already down, a case in which Stop raises no
            // ConnectedChanged, along with the new registration state.
            Gui.Broadcast(ConnectionState());
            if (Config.IsRegistered)
            {
                Sellaro.Start();
            }
        }

        private void PrintJobs()
        {
            var printerService = new GenericPrinterService(new PrintDocumentFactory(), new PrinterSettingsFactory(_log),
                new WindowsDriverFactory(_log), new FglRenderer(_log));
            var printers = new SellaroPrintInstanceFactory(_log);
            while (true)
            {
                var job = PrintQueue.Take();
                try
                {
                    // Multi-page jobs go through the generic printer service; any other job gets a
                    // new print instance for its printer.
                    if (job is MultiPagePrintJob multiPageJob)
                    {
                        printerService.Print(multiPageJob);
                    }
                    else
                    {
                        printers.CreateFor(job.Printer, PrintHangTimeoutMs).Print(job.Documents);
                    }
                }
                catch (Exception e)
                {
                    _log.Error("Printing on " + job.Printer.OsPrinterName + " failed", e);
                }
            }
        }
    }
}
