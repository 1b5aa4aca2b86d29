using System;
using System.Collections.Generic;
using BelvoTia.Common.Data;
using Sellaro.Documents;
using Document = Sellaro.Documents.Document;

namespace BelvoTia.Printing.Queuing
{
    /// <summary>
    /// Accepts print messages together with their printer.
    /// </summary>
    public interface ICustomPrintQueue
    {
        void Dispose();
        void Add(Messages.IPrintMessage printMessage, SellaroPrinter printer);
    }

    /// <summary>
    /// A batch-aware job. BatchId is nullable here, while IPrintMessage's BatchId is not.
    /// </summary>
    internal interface IPrintJob
    {
        IEnumerable<Document> Documents { get; }
        SellaroPrinter Printer { get; }
        bool LastInBatch { get; }
        Guid? BatchId { get; }
    }
}
