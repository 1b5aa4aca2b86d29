/*
 * Abstract base for the per-provider factories, holding the IPC sender and log that subclasses
 * pass on. A subclass first turns a chip-and-pin message into settings, then builds a communicator
 * and a receipt listener from those same settings.
 */
using Sellaro.IPC;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using ZaldeVel.ChipAndPin.Interface;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using log4net;

namespace ZaldeVel.ChipAndPin.Interface
{
    internal abstract class Factory
    {
        protected readonly ILog Log;
        protected readonly IIpcMessageSender Service;

        internal abstract ISettings CreateSettings(DoChipAndPinMessage message);

        internal abstract ICommunicator CreateCommunicator(ISettings settings);

        internal abstract IReceiptListener CreateReceiptListener(ISettings settings, ICommunicator communicator);

        internal Factory(IIpcMessageSender service, ILog log)
        {
            Service = service;
            Log = log;
        }
    }
}
