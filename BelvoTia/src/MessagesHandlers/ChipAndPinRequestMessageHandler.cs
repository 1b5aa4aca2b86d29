/*
 * Turns a card payment request from the server into an IPC message to the GUI in the active
 * console session, then answers the server. With no payment provider set it replies NotConfigured.
 * Otherwise it forwards the amount, the request fields and the provider's user settings to the GUI
 * and replies Success at once, or DeviceCommunicationError if the IPC send throws IpcException.
 * Every reply carries the request's Callback so the server can match it; exceptions other than
 * IpcException are not caught here.
 */
using System;
using BelvoTia.Common.Data;
using BelvoTia.Common.Messages;
using Sellaro.Common.ChipAndPin;
using Sellaro.IPC;
using Sellaro.IPC.Messages;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using BelvoTia.Messages;
using log4net;
using System.Runtime.InteropServices;

namespace BelvoTia.MessagesHandlers
{
    public class ChipAndPinRequestMessageHandler : IMessageHandler<ChipAndPinRequestMessage>
    {
        private readonly LocalAppConfig _config;

        private readonly IAppV2ApiClient _sellaro;

        private readonly ILog _log;

        private readonly IpcMessengerServer _gui;

        /// <summary>
        /// Win32 call that returns the session id attached to the physical console; with no session
        /// attached it returns 0xFFFFFFFF, which the int cast below turns into -1.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        public ChipAndPinRequestMessageHandler(LocalAppConfig config, IAppV2ApiClient sellaro, ILog log, IpcMessengerServer gui)
        {
            // Every dependency is required: a null one throws ArgumentNullException at
            // construction.
            _config = config ?? throw new ArgumentNullException(nameof(config));
            _sellaro = sellaro ?? throw new ArgumentNullException(nameof(sellaro));
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _gui = gui ?? throw new ArgumentNullException(nameof(gui));
        }

        /// <summary>
        /// Evaluated on each access, so every request goes to the GUI of whichever session holds
        /// the console at that moment.
        /// </summary>
        private static string ActiveConsoleGui => BelvoTiaIpc.GuiNameForSession((int)WTSGetActiveConsoleSessionId());

        public void Handle(ChipAndPinRequestMessage message)
        {
            _log.Info("Handling ChipAndPinRequestMessage");

            // UserSettings is read without a null check; a provider left unset in the GUI shows up
            // here as a null value.
            if (!_config.UserSettings.ChipAndPinProvider.HasValue)
            {
                _log.Info("No Chip And Pin Provider Selected In Gui");
                _sellaro.Send(new ChipAndPinResponseMessage(message.Callback, ChipAndPinResponseStatus.NotConfigured));
            }
            else
            {
                try
                {
                    // we don't wait for a reply Ipc message on this channel only failures are notified.
                    _log.Info("Attempting to send Chip and pin message");
                    _gui.SendTo(ActiveConsoleGui, new DoChipAndPinMessage
                    {
                        Amount = message.Amount,
                        ChipAndPinProvider = _config.UserSettings.ChipAndPinProvider.Value,
                        TransactionCode = message.TransactionCode,
                        Printer = message.Printer,
                        Callback = message.Callback,
                        YesPayReceiptPort = _config.UserSettings.YesPayReceiptPort,
                        YesPayTerminalPort = _config.UserSettings.YesPayTerminalPort,
                        IntegralMerchantAddress = _config.UserSettings.IntegralMerchantAddress,
                        IntegralMerchantName = _config.UserSettings.IntegralMerchantName,
                        IntegralGuardianV14 = _config.UserSettings.IntegralUseGuardian14,
                        CustomerNotPresent = message.CustomerNotPresent,
                        ElementLaneId = _config.UserSettings.ElementLaneId,
                        ElementConfigPath = _config.UserSettings.ElementConfigPath,
                        ElementApiPort = _config.UserSettings.ElementApiPort,
                        ElementMerchantName = _config.UserSettings.ElementMerchantName,
                        ElementMerchantAddress = _config.UserSettings.ElementMerchantAddress
                    });
                    // Release receipt immediately to release boxoffice onscreen.
                    _sellaro.Send(new ChipAndPinResponseMessage(message.Callback, ChipAndPinResponseStatus.Success));
                }
                catch (IpcException e)
                {
                    _log.Error(e, new Exception("DoChipAndPin Failed!"));
                    // Only IPC failures reach this line, and in that case the Success reply above
                    // was never sent.
                    _sellaro.Send(new ChipAndPinResponseMessage(message.Callback, ChipAndPinResponseStatus.DeviceCommunicationError));
                }
            }
        }
    }
}
