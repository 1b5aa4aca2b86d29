/*
 * Builds the YesPay parts. Settings come from the message's printer and YesPay ports. The
 * communicator is tagged with the hash of the YesPay program files. The receipt listener sends
 * receipts from the receipt port to the chosen printer.
 */
using Sellaro.IPC;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using ZaldeVel.ChipAndPin.Interface;
using log4net;
using Sellaro.Common.ChipAndPin;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;

namespace ZaldeVel.ChipAndPin.YesPay
{
    internal class Factory : Interface.Factory
    {
        public Factory(IIpcMessageSender service, ILog log)
            : base(service, log)
        {
        }

        internal override ISettings CreateSettings(DoChipAndPinMessage message)
        {
            return new Settings(message.Printer, message.YesPayReceiptPort, message.YesPayTerminalPort);
        }

        internal override ICommunicator CreateCommunicator(ISettings settings)
        {
            // The hash is cached by ProgramFileHash until a jar file changes; the communicator
            // keeps the value it was given here.
            var hash = ProgramFileHash.Instance.GetFileHash();
            return new Communicator(settings, Service, Log, ChipAndPinProvider.YesPay, hash);
        }

        internal override IReceiptListener CreateReceiptListener(ISettings settings, ICommunicator communicator)
        {
            var yesPaySettings = settings as Settings;
            // The listener connects to the receipt port as soon as it is constructed.
            return new ReceiptListener(yesPaySettings.ReceiptPort, yesPaySettings.PrinterId, Service, Log);
        }
    }
}
