/*
 * Disposable contract for printing a sequence of documents.
 */
using System;
using System.Collections.Generic;
using Sellaro.Documents;

namespace BelvoTia.Printing
{
    public interface ISellaroPrintInstance : IDisposable
    {
        void Print(IEnumerable<Document> documents);
    }
}
