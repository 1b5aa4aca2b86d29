/*
 * Contract for turning document pages into output strings for a given printer.
 */
using System.Collections.Generic;
using BelvoTia.Common.Data;
using Sellaro.Documents;

namespace BelvoTia.Printing.FGL
{
    public interface IFglRenderer
    {
        IEnumerable<string> Render(IEnumerable<Document> documentPages, SellaroPrinter printer);
    }
}
