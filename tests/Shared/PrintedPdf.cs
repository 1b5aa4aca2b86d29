using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace BoxOffice.Tests
{
    /// <summary>
    /// Reads back what was printed on the CUPS PDF queue that .ci/run sets up; its PDFs land in
    /// ~/PDF.
    /// </summary>
    public static class PrintedPdf
    {
        public const string Printer = "BoxOfficePDF";

        /// <summary>
        /// The text of the first PDF printed since the given time that holds the expected text.
        /// </summary>
        public static string Read(DateTime since, string expected)
        {
            var folder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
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
