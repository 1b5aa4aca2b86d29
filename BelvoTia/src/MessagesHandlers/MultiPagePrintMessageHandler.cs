/*
 * Hands multi-page print messages to the custom print queue together with the printer settings
 * found under the message's PrinterId. The handler does no printing itself; its only side effects
 * are a log line and the queue call.
 */
using System.Windows.Forms;
using BelvoTia.Messages;
using BelvoTia.Printing.Queuing;
using log4net;
using BelvoTia.Common.Data;
using Sellaro.BelvoTia.Library;
using Sellaro.Documents;

namespace BelvoTia.MessagesHandlers
{
    public class MultiPagePrintMessageHandler : IMessageHandler<MultiPagePrintMessage>
    {
        public MultiPagePrintMessageHandler(ILog log,
            LocalAppConfig config,
            ICustomPrintQueue printQueue)
        {
            _log = log;
            _config = config;
            _printQueue = printQueue;
        }

        public void Handle(MultiPagePrintMessage message)
        {
            _log.Info("Adding message to print queue.");
            var printer = _config.UserSettings.GetPrinter(message.PrinterId);
            _printQueue.Add(message, printer);
        }

        private readonly ILog _log;
        private readonly LocalAppConfig _config;
        private readonly ICustomPrintQueue _printQueue;
    }
}
