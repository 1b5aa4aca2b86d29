/*
 * A print request: documents for one printer, tagged with a batch id and a flag marking the
 * batch's last message.
 */
using System;
using System.Collections.Generic;
using Sellaro.Documents;

namespace BelvoTia.Messages
{
    public class PrintMessage : ISellaroToAppMessage, IPrintMessage
    {
        public Guid BatchId { get; set; }
        public IEnumerable<Document> Documents { get; set; }
        public bool LastInBatch { get; set; }
        public Guid PrinterId { get; set; }
    }
}
