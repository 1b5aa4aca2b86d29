/*
 * Printer attribute bit flags; each constant is one distinct bit, so values combine with | and are
 * tested with &.
 */
namespace BelvoTia.Printing.FGL
{
    internal static class PrinterAttribute
    {
        /// <summary>
        /// For example, Queued | Default gives 0x5, and (0x5 &amp; Default) != 0 tests for the
        /// default flag.
        /// </summary>
        internal const int Queued = 0x00000001;
        internal const int Direct = 0x00000002;
        internal const int Default = 0x00000004;
        internal const int Shared = 0x00000008;
        internal const int Network = 0x00000010;
        internal const int Hidden = 0x00000020;
        internal const int Local = 0x00000040;
        internal const int EnableDevQ = 0x00000080;
        internal const int KeepPrintedJobs = 0x00000100;
        internal const int DoCompleteFirst = 0x00000200;
        internal const int WorkOffline = 0x00000400;
        internal const int EnableBidi = 0x00000800;
        internal const int RawOnly = 0x00001000;
        internal const int Published = 0x00002000;
    }
}
