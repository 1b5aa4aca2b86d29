/*
 * One queued print: its documents, target printer, optional batch id, and whether it ends its
 * batch.
 */
using System;
using System.Collections.Generic;
using BelvoTia.Common.Data;
using Document = Sellaro.Documents.Document;

namespace BelvoTia.Printing.Queuing
{
    internal interface IPrintJob
    {
        IEnumerable<Document> Documents { get; }
        SellaroPrinter Printer { get; }
        bool LastInBatch { get; }
        Guid? BatchId { get; }
    }
}
