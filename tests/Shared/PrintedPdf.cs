using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace BoxOffice.Tests
{
    /// <summary>
    /// Reads back what was printed on the CUPS PDF queues that .ci/run sets up; the PDFs of Printer
    /// land in ~/PDF, those of LibraryPrinter in ~/PDF/BoxOfficeLibraryPDF.
    /// </summary>
    public static class PrintedPdf
    {
        public const string Printer = "BoxOfficePDF";
        /// <summary>
        /// For the library's tests, which run beside BoxOfficeApp's.
        /// </summary>
        public const string LibraryPrinter = "BoxOfficeLibraryPDF";

        /// <summary>
        /// The text of the first PDF printed on the printer since the given time that holds the
        /// expected text.
        /// </summary>
        public static string Read(DateTime since, string expected, string printer = Printer)
        {
            var folder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF", printer == Printer ? "" : printer);
            for (var i = 0; i < 60; i++)
            {
                Thread.Sleep(500);
                if (!Directory.Exists(folder)) continue;
                foreach (var pdf in new DirectoryInfo(folder).GetFiles("*.pdf").Where(f => f.LastWriteTimeUtc >= since.AddSeconds(-1)))
                {
                    var text = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{pdf.FullName}\" -") { RedirectStandardOutput = true, UseShellExecute = false }).StandardOutput.ReadToEnd();
                    if (text.Contains(expected)) return text;
                }
            }
            throw new TimeoutException("No PDF holding " + expected + " was printed");
        }
    }
}
