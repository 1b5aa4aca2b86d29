/*
 * A print request: documents for one printer, grouped under a batch id, with a flag on the batch's
 * last message.
 */
using System;
using System.Collections.Generic;
using Sellaro.Documents;

namespace BelvoTia.Messages
{
    public interface IPrintMessage
    {
        Guid BatchId { get; set; }
        IEnumerable<Document> Documents { get; set; }
        bool LastInBatch { get; set; }
        Guid PrinterId { get; set; }
    }
}
