/*
 * An ordered list of pages, each a Document with its own size.
 */
using System.Collections.Generic;

namespace Sellaro.Documents
{
    public class MultiPageDocument
    {
        public IList<Document> Pages { get; set; } = new List<Document>();
    }
}
