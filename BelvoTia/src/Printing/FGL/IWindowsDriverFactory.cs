/*
 * Builds an IWindowsDriver for a named printer and document name.
 */
namespace BelvoTia.Printing.FGL
{
    public interface IWindowsDriverFactory
    {
        IWindowsDriver Create(string printerName, string docName);
    }
}
