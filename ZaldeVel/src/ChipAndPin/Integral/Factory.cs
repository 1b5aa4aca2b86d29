/*
 * Builds the Integral settings, communicator and receipt listener for a chip-and-pin request. The
 * GuardianV14 flag in the settings chooses between the V14 client classes and the COM-based ones.
 */
using log4net;
using Sellaro.IPC;
using Sellaro.BelvoTia.Library.ServiceToGuiMessages;
using ZaldeVel.ChipAndPin.Integral.V14;
using ZaldeVel.ChipAndPin.Interface;

namespace ZaldeVel.ChipAndPin.Integral
{
    internal class Factory : Interface.Factory
    {
        public Factory(IIpcMessageSender service, ILog log) : base(service, log)
        {

        }

        internal override ISettings CreateSettings(DoChipAndPinMessage message)
        {
            return new Settings(message.Printer, message.IntegralMerchantName, message.IntegralMerchantAddress, message.IntegralGuardianV14);
        }

        internal override ICommunicator CreateCommunicator(ISettings settings)
        {
            var integralSettings = settings as Settings;
            // Expects the Settings object produced by CreateSettings; any other ISettings type
            // gives null from the cast.
            if (integralSettings.GuardianV14) return new V14Communicator(Service, Log, integralSettings);
            else return new Communicator(Service, Log, integralSettings);
        }

        internal override IReceiptListener CreateReceiptListener(ISettings settings, ICommunicator communicator)
        {
            var integralSettings = settings as Settings;
            // The listener must match the communicator built from the same settings. Each listener
            // casts to its own communicator type and reads that type's payment state.
            if (integralSettings.GuardianV14)
            {
                var v14Communicator = communicator as V14Communicator;
                return new V14ReceiptListener(integralSettings.PrinterId, Service, Log, v14Communicator);
            }
            else
            {
                var receiptCommunicator = communicator as Communicator;
                return new ReceiptListener(integralSettings.PrinterId, Service, Log, receiptCommunicator);
            }
        }
    }
}
