/*
 * Wraps a PrintMessage as a print job for a given printer. The message's documents, batch id and
 * last-in-batch flag are passed through unchanged, each read from the message when asked for.
 */
using System;
using System.Collections.Generic;
using BelvoTia.Common.Data;
using Sellaro.Documents;
using BelvoTia.Messages;

namespace BelvoTia.Printing.Queuing
{
    internal class PrintJob : IPrintJob
    {
        private readonly PrintMessage _printMessage;

        public PrintJob(PrintMessage printMessage, SellaroPrinter printer)
        {
            _printMessage = printMessage;
            Printer = printer;
        }

        public bool LastInBatch => _printMessage.LastInBatch;
        public Guid? BatchId => _printMessage.BatchId;

        public IEnumerable<Document> Documents => _printMessage.Documents;
        public SellaroPrinter Printer { get; }
    }
}
