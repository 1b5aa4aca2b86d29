/*
 * Wraps a multi-page document as a print message: Documents yields its pages, LastInBatch is
 * always true, and setters for both discard values.
 */
using System;
using System.Collections.Generic;
using Sellaro.Documents;

namespace BelvoTia.Messages
{
    public class MultiPagePrintMessage : ISellaroToAppMessage, IPrintMessage
    {
        public MultiPageDocument Document { set; get; }
        public Guid BatchId { set; get; }
        public IEnumerable<Document> Documents { set { } get => Document.Pages; }
        public bool LastInBatch { set { } get => true; }
        public Guid PrinterId { set; get; }
    }
}
