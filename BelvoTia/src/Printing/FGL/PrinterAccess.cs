/*
 * Holds three named integer access flags used by the printer code.
 */
namespace BelvoTia.Printing.FGL
{
    internal static class PrinterAccess
    {
        internal const int Use = 0x00000008;
        internal const int Administer = 0x00000004;
        internal const int All = 0x000F000C;
    }
}
