/*
 * Handles messages from the local GUI over IPC, with one Visit overload per message type, and
 * turns them into calls on the Sellaro API client, the print queue, the app updater, the config
 * repository or a cash drawer. Several handlers only convert the message and forward it to
 * Sellaro. Others change the shared LocalAppConfig in place and save it through the repository.
 * Opening the main form detects printers and cash drawers into the user settings before sending
 * them back to the GUI that asked. Registration swaps in a new client name and auth secret, and
 * puts the old values back if the web call fails.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using log4net;
using BelvoTia.CashDrawers;
using UpdateServiceDetailsMessage = BelvoTia.Common.Messages.UpdateServiceDetailsMessage;
using Sellaro.IPC;
using Sellaro.IPC.Messages;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using BelvoTia.Messages;
using BelvoTia.Printing.Queuing;
using BelvoTia.Repositories;
using Document = Sellaro.Documents.Document;
using DocumentElement = Sellaro.Documents.DocumentElement;
using Position = Sellaro.Documents.Position;
using TextElement = Sellaro.Documents.TextElement;
using FontStyleType = Sellaro.Documents.FontStyleType;

namespace BelvoTia
{
    internal class GuiMessageHandler : IGuiToServiceMessageVisitor
    {
        /// <summary>
        /// Handlers change this object in place and then save it through the repository, so the
        /// saved file and the values sent to Sellaro come from the same instance.
        /// </summary>
        private readonly LocalAppConfig _config;
        private readonly IpcMessengerServer _gui;
        private readonly ILog _log;
        private readonly CustomPrintQueue _printQueue;
        private readonly AppUpdater _appUpdater;
        private readonly ILocalAppConfigRepository _localAppConfigRepository;
        private readonly IAppV2ApiClient _sellaro;

        public GuiMessageHandler(IpcMessengerServer gui, LocalAppConfig config, IAppV2ApiClient sellaro,
            ILog log, CustomPrintQueue printQueue, AppUpdater appUpdater, ILocalAppConfigRepository localAppConfigRepository)
        {
            _gui = gui;
            _config = config;
            _log = log;
            _printQueue = printQueue;
            _appUpdater = appUpdater;
            _localAppConfigRepository = localAppConfigRepository;
            _sellaro = sellaro;
        }

        /// <summary>
        /// InstalledPrinters is a non-generic collection, so Cast is needed to get strings. The
        /// property is read again on every access, giving a fresh list each time.
        /// </summary>
        private static IEnumerable<string> AvailablePrinters =>
            PrinterSettings.InstalledPrinters.Cast<string>().ToList();

        public void Visit(SaveLocalConfigMessage message)
        {
            // The settings are stored first, so both the Sellaro update and the saved file use the
            // new values. Save with true raises the repository's Saved event after the file write.
            _config.UserSettings = message.UserSettings;
            _sellaro.Send(new UpdateServiceDetailsMessage(GetApiContractConfigUserSettingsFromLocalUserSettings(_config)));
            _localAppConfigRepository.Save(_config, true);
        }

        public void Visit(OpenAppGuiMainFormMessage message)
        {
            _sellaro.Send(message.ConvertToAppToSellaroMessage());
            // Printers and cash drawers are detected at this point rather than read from storage,
            // so the GUI sees the hardware present when the form opens.
            _config.UserSettings.AvailablePrinters = AvailablePrinters;
            _config.UserSettings.AvailableCashDrawers = GetAvailableCashDrawers();
            // The reply goes only to the GUI session identified by message.From.
            _gui.SendTo(message.From, new OpenGuiMessage(_config.UserSettings));
        }

        public void Visit(TestPrintMessage message)
        {
            var printer = _config.UserSettings.GetPrinter(message.Printer.PrinterId);

            _log.Info("Adding test message to print queue.");

            // A single 60 by 60 document with "TEST" at position 15,20 is queued. It forms its own
            // batch, so it gets a new BatchId and is marked last in batch.
            _printQueue.Add(new PrintMessage
            {
                Documents = new[]
                {
                    new Document
                    {
                        Elements =
                        {
                            new TextElement
                            {
                                FontName = "Arial",
                                FontSize = 12,
                                FontStyle = FontStyleType.Regular,
                                Position = new Position(15, 20),
                                Rotation = 0,
                                Text = "TEST"
                            }
                        },
                        Height = 60,
                        Width = 60
                    }
                },
                PrinterId = message.Printer.PrinterId,
                BatchId = System.Guid.NewGuid(),
                LastInBatch = true
            }, printer);
        }

        public void Visit(RegisterMeMessage message)
        {
            _log.DebugFormat("Registering with Sellaro");

            // The current encrypted secret and client name are kept so the catch block can restore
            // them if registration fails with a WebException.
            var encryptedSecret = _config.EncryptedSecret;
            var clientName = _config.ClientName;
            _config.ClientName = message.ClientName;
            _config.GenerateNewAuthSecret();
            try
            {
                _sellaro.Stop();
                var apiConfig = GetApiContractAppConfigFromLocalAppConfig(_config);
                var registerMessage = message.CreateAppToSellaroMessage(apiConfig);
                registerMessage.AppVersion = _config.Version;
                registerMessage.AuthSecret = _config.GetAuthSecret();
                var registrationResult = _sellaro.Register(registerMessage, message.RegistrationToken);
                // The registration result is split on ':' and its second field is parsed as the
                // blob ID, so a result such as "app:42" gives 42. A result with no ':' throws
                // IndexOutOfRangeException, and a non-numeric field throws FormatException.
                // Neither is a WebException, so in those cases the new name and secret stay in
                // place.
                _config.AppBlobId = int.Parse(registrationResult.Split(':')[1]);
                // The config is saved only once the blob ID is known. After that an update check
                // runs with the new registration.
                _localAppConfigRepository.Save(_config);
                _appUpdater.CheckForUpdate();
            }
            catch (System.Net.WebException)
            {
                // Only a WebException restores the earlier secret and client name. The exception
                // is then rethrown to the caller.
                _config.EncryptedSecret = encryptedSecret;
                _config.ClientName = clientName;
                throw;
            }
        }

        public void Visit(RequestUpdateMessage message)
        {
            _log.Info("An update has been manually requested by the user");
            _appUpdater.CheckForUpdate(true);
        }

        public void Visit(GuiActiveStateChangeMessage message)
        {
            _appUpdater.GuiActiveStateChanged(message.IsGuiActive);
        }

        /// <summary>
        /// Copies the fields needed for registration into the API contract config shape that is
        /// passed to CreateAppToSellaroMessage.
        /// </summary>
        private BelvoTia.Common.Data.AppConfig GetApiContractAppConfigFromLocalAppConfig(LocalAppConfig localAppConfig)
        {
            return new BelvoTia.Common.Data.AppConfig
            {
                ClientName = localAppConfig.ClientName,
                AppBlobId = localAppConfig.AppBlobId,
                EncryptedSecret = localAppConfig.EncryptedSecret,
                GuiSessionIds = localAppConfig.GuiSessionIds,
                UserSettings = GetApiContractConfigUserSettingsFromLocalUserSettings(_config)
            };
        }

        /// <summary>
        /// Maps local user settings to the API contract settings sent to Sellaro. The merchant name
        /// and address come from the Integral-prefixed local fields.
        /// </summary>
        private BelvoTia.Common.AppUserSettings GetApiContractConfigUserSettingsFromLocalUserSettings(LocalAppConfig localAppConfig)
        {
            var appUserSettings = new BelvoTia.Common.AppUserSettings
            {
                Address = localAppConfig.UserSettings.IntegralMerchantAddress,
                ChipAndPinName = localAppConfig.UserSettings.ChipAndPinName,
                MerchantName = localAppConfig.UserSettings.IntegralMerchantName,
                ChipAndPinProvider = localAppConfig.UserSettings.ChipAndPinProvider,
                WebProxy = localAppConfig.UserSettings.WebProxy,
                YesPayReceiptPort = localAppConfig.UserSettings.YesPayReceiptPort,
                YesPayTerminalPort = localAppConfig.UserSettings.YesPayTerminalPort
            };
            // Printer and cash drawer entries are copied into the contract object's collections
            // with AddRange rather than assigned.
            appUserSettings.SellaroPrinters.AddRange(localAppConfig.UserSettings.SellaroPrinters);
            appUserSettings.SellaroCashDrawers.AddRange(localAppConfig.UserSettings.SellaroCashDrawers);
            return appUserSettings;
        }

        public void Visit(PrintIntegralReceiptMessage message)
        {
            // Receipt printing and chip-and-pin responses are not handled locally. Each is
            // converted and forwarded to Sellaro.
            _sellaro.Send(message.ConvertToAppToSellaroMessage());
        }

        public void Visit(PrintRecieptMessage message)
        {
            _sellaro.Send(message.ConvertToAppToSellaroMessage());
        }

        public void Visit(PrintElementReceiptMessage message)
        {
             _sellaro.Send(message.ConvertToAppToSellaroMessage());
        }

        public void Visit(ChipAndPinResponseMessage message)
        {
            _sellaro.Send(message.ConvertToAppToSellaroMessage());
        }

        public void Visit(TestOpenCashDrawMessage message)
        {
            // Opens the drawer with the ID chosen in the GUI directly, without checking its status
            // first.
            var cashDrawer = new MSCashDrawer(message.SellaroCashDrawer.ID);
            cashDrawer.OpenDrawer();
        }

        /// <summary>
        /// Probes the eight drawer IDs 0 to 7 and keeps each one whose status is anything other
        /// than NoDrawer. With drawers on IDs 0 and 3, the result is [0, 3].
        /// </summary>
        private IEnumerable<byte> GetAvailableCashDrawers()
        {
            var availableCashDrawers = new List<byte>();

            for (byte i = 0; i < 8; i++)
            {
                var cashDrawer = new MSCashDrawer(i);

                if (cashDrawer.GetDrawerStatus() != BelvoTia.Common.Data.CashDrawers.CashDrawerStatus.NoDrawer)
                {
                    availableCashDrawers.Add(cashDrawer.ID);
                }
            }

            return availableCashDrawers;
        }
    }
}
