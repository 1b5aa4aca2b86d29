/*
 * Looks up the print message's printer id in the user settings and adds the message, with that
 * printer, to the custom print queue. Printing happens later, so Handle returns without waiting
 * for it.
 */
using System;
using log4net;
using BelvoTia.Common.Data;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library;
using BelvoTia.Messages;
using BelvoTia.Printing.Queuing;

namespace BelvoTia.MessagesHandlers
{
    public class PrintMessageHandler : IMessageHandler<PrintMessage>
    {
        private readonly ILog _log;
        private readonly LocalAppConfig _config;
        private readonly CustomPrintQueue _printQueue;

        public PrintMessageHandler(ILog log, LocalAppConfig config, CustomPrintQueue printQueue)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _config = config ?? throw new ArgumentNullException(nameof(config));
            _printQueue = printQueue ?? throw new ArgumentNullException(nameof(printQueue));
        }

        public void Handle(PrintMessage message)
        {
            // UserSettings is read without a null check.
            SellaroPrinter printer = _config.UserSettings.GetPrinter(message.PrinterId);
            
            _log.Info("Adding message to print queue.");
            _printQueue.Add(message, printer);
        }
    }
}
