/*
 * Wraps a MultiPagePrintMessage as a print job for a given printer. Its documents are the pages of
 * the message's multi-page document. The pages, batch id and last-in-batch flag are all read from
 * the message each time they are asked for.
 */
using System;
using System.Collections.Generic;
using BelvoTia.Common.Data;
using BelvoTia.Messages;
using Sellaro.Documents;

namespace BelvoTia.Printing.Queuing
{
    public class MultiPagePrintJob : IPrintJob
    {
        private readonly MultiPagePrintMessage _printMessage;

        public MultiPagePrintJob(MultiPagePrintMessage printMessage, SellaroPrinter printer)
        {
            _printMessage = printMessage;
            Printer = printer;
        }

        public IEnumerable<Document> Documents => Document.Pages;
        public MultiPageDocument Document => _printMessage.Document;
        public SellaroPrinter Printer { get; }
        public bool LastInBatch => _printMessage.LastInBatch;
        public Guid? BatchId => _printMessage.BatchId;
    }
}
