/*
 * Takes the pages of one print job as strings and prints them.
 */
using System.Collections.Generic;

namespace BelvoTia.Printing.FGL
{
    public interface IWindowsDriver
    {
        void PrintPages(IEnumerable<string> str);
    }
}
