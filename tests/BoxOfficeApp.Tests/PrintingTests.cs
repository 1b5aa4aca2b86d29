/*
 * Tests printing from cloud pushes and from the tray program, plus the print queue on its own.
 * Print and MultiPagePrint pushes go to a printer added to the till's settings before
 * registration. Their output is checked either as the PDF read back through PrintedPdf or, for an
 * FGL ticket printer, as job files in its spool folder. The last two tests drive CustomPrintQueue
 * directly, showing that a batch's jobs come out together and other batches wait until its last
 * job.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelvoTia.Common.Data;
using BelvoTia.Messages;
using BelvoTia.Printing.Queuing;
using BoxOffice.Tests;
using Newtonsoft.Json.Linq;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Xunit;

namespace BoxOfficeApp.Tests
{
    [Collection("cloud")]
    public class PrintingTests
    {
        private readonly CloudStandIn _cloud;
        /// <summary>
        /// Its OsPrinterName is the printer PrintedPdf reads, so pages sent here can be found by
        /// their text.
        /// </summary>
        private readonly SellaroPrinter _printer = new SellaroPrinter { PrinterId = Guid.NewGuid(), SellaroPrinterName = "Box office", OsPrinterName = PrintedPdf.Printer };

        public PrintingTests(CloudStandIn cloud)
        {
            _cloud = cloud;
        }

        /// <summary>
        /// A page with one text element; the text is what the later reads search for.
        /// </summary>
        private static JObject Page(string text) => JObject.FromObject(new
        {
            Width = 80,
            Height = 50,
            Elements = new[] { new { Type = "Text", Text = text, FontName = "DejaVu Sans", FontSize = 12, Position = new { X = 5, Y = 5 } } }
        });

        private Till RegisteredTillWithPrinter()
        {
            var till = new Till(arrange: config => config.UserSettings.SellaroPrinters.Add(_printer));
            till.Register();
            return till;
        }

        [Fact]
        public void APrintBatchFromTheCloudIsPrintedOnTheWindowsPrinter()
        {
            var since = DateTime.UtcNow;
            var batch = Guid.NewGuid();
            using (RegisteredTillWithPrinter())
            {
                // Both pushes share one BatchId, and only the second is last in the batch; both
                // pages are expected to print.
                _cloud.Push(new JObject { ["Type"] = "Print", ["BatchId"] = batch, ["PrinterId"] = _printer.PrinterId, ["LastInBatch"] = false, ["Documents"] = new JArray(Page("ROW A SEAT 1")) }.ToString());
                _cloud.Push(new JObject { ["Type"] = "Print", ["BatchId"] = batch, ["PrinterId"] = _printer.PrinterId, ["LastInBatch"] = true, ["Documents"] = new JArray(Page("ROW A SEAT 2")) }.ToString());

                PrintedPdf.Read(since, "ROW A SEAT 1");
                PrintedPdf.Read(since, "ROW A SEAT 2");
            }
        }

        [Fact]
        public void APrintThatFailsDoesNotHoldUpThePrintsAfterIt()
        {
            var since = DateTime.UtcNow;
            // Four bytes that are not an image, so this print is expected to fail.
            var notAnImage = JObject.FromObject(new
            {
                Width = 80,
                Height = 50,
                Elements = new[] { new { Type = "Image", ImageData = new byte[] { 1, 2, 3, 4 }, Width = 10, Height = 10, Position = new { X = 5, Y = 5 } } }
            });
            using (RegisteredTillWithPrinter())
            {
                _cloud.Push(new JObject { ["Type"] = "Print", ["BatchId"] = Guid.NewGuid(), ["PrinterId"] = _printer.PrinterId, ["LastInBatch"] = true, ["Documents"] = new JArray(notAnImage) }.ToString());
                // A separate batch after the failed one, which still has to print.
                _cloud.Push(new JObject { ["Type"] = "Print", ["BatchId"] = Guid.NewGuid(), ["PrinterId"] = _printer.PrinterId, ["LastInBatch"] = true, ["Documents"] = new JArray(Page("AFTER THE FAILED PRINT")) }.ToString());

                PrintedPdf.Read(since, "AFTER THE FAILED PRINT");
            }
        }

        [Fact]
        public void AMultiPagePrintFromTheCloudIsOneDocumentOfItsPages()
        {
            var since = DateTime.UtcNow;
            using (RegisteredTillWithPrinter())
            {
                _cloud.Push(new JObject
                {
                    ["Type"] = "MultiPagePrint",
                    ["BatchId"] = Guid.NewGuid(),
                    ["PrinterId"] = _printer.PrinterId,
                    ["Document"] = new JObject { ["Pages"] = new JArray(Page("PAGE ONE OF TWO"), Page("PAGE TWO OF TWO")) }
                }.ToString());

                // Finding the second page's text in the file read for the first shows both pages
                // are one document.
                Assert.Contains("PAGE TWO OF TWO", PrintedPdf.Read(since, "PAGE ONE OF TWO"));
            }
        }

        [Fact]
        public void PrintsForATicketPrinterReachItAsFgl()
        {
            var folder = Path.Combine("/tmp/winspool", "BOCA-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var boca = new SellaroPrinter { PrinterId = Guid.NewGuid(), OsPrinterName = Path.GetFileName(folder), PrintUsingFgl = true, FglDpi = SellaroPrinterDpi.x304 };
            using (var till = new Till(arrange: config => config.UserSettings.SellaroPrinters.Add(boca)))
            {
                till.Register();

                _cloud.Push(new JObject { ["Type"] = "Print", ["BatchId"] = Guid.NewGuid(), ["PrinterId"] = boca.PrinterId, ["LastInBatch"] = true, ["Documents"] = new JArray(Page("ROW B SEAT 7")) }.ToString());
                // The Print push becomes job 1. The MultiPagePrint, which has no BatchId, becomes
                // job 2 with both pages in order.
                Assert.Contains("<HW1,1>ROW B SEAT 7", Job(folder, 1));

                _cloud.Push(new JObject { ["Type"] = "MultiPagePrint", ["PrinterId"] = boca.PrinterId, ["Document"] = new JObject { ["Pages"] = new JArray(Page("PAGE 1"), Page("PAGE 2")) } }.ToString());
                var pages = Job(folder, 2);
                Assert.True(pages.IndexOf("PAGE 1") < pages.IndexOf("PAGE 2"), pages);
            }
        }

        private static string Job(string folder, int number)
        {
            var job = Path.Combine(folder, $"job-{number}.fgl");
            // Waits up to 100 × 200 ms, or 20 s, then half a second more for writing to finish. If
            // the file never appears, ReadAllText throws FileNotFoundException.
            for (var i = 0; i < 100 && !File.Exists(job); i++) Thread.Sleep(200);
            Thread.Sleep(500);
            return File.ReadAllText(job);
        }

        [Fact]
        public void ATestPrintFromTheTrayProgramPrintsTheTestPage()
        {
            var since = DateTime.UtcNow;
            using (var till = RegisteredTillWithPrinter())
            {
                till.Gui.Send(new TestPrintMessage(_printer));

                PrintedPdf.Read(since, "TEST");
            }
        }

        [Fact]
        public void TheQueueKeepsABatchTogetherAndHoldsOtherBatchesUntilItEnds()
        {
            var queue = new CustomPrintQueue(TestLog.Log);
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            // Added as first (not last), second (last), then first (last). Second must wait until
            // first ends, so the take order is first, first, second.
            queue.Add(new PrintMessage { BatchId = first, LastInBatch = false }, _printer);
            queue.Add(new PrintMessage { BatchId = second, LastInBatch = true }, _printer);
            queue.Add(new PrintMessage { BatchId = first, LastInBatch = true }, _printer);

            var taken = Enumerable.Range(0, 3).Select(i => queue.Take()).ToList();

            Assert.Equal(new Guid?[] { first, first, second }, taken.Select(j => j.BatchId));
            Assert.Equal(new[] { false, true, true }, taken.Select(j => j.LastInBatch));
        }

        [Fact]
        public void BatchesAddedWhileTheQueueIsTakenFromStayTogether()
        {
            var queue = new CustomPrintQueue(TestLog.Log);
            const int batchesEach = 5000;
            // Two threads each add 5000 two-job batches at once, so their adds interleave and any
            // split of a batch would show.
            var producers = Enumerable.Range(0, 2).Select(p => new Thread(() =>
            {
                for (var i = 0; i < batchesEach; i++)
                {
                    var batch = Guid.NewGuid();
                    queue.Add(new PrintMessage { BatchId = batch, LastInBatch = false }, _printer);
                    queue.Add(new PrintMessage { BatchId = batch, LastInBatch = true }, _printer);
                }
            })).ToList();
            producers.ForEach(p => p.Start());

            // 2 threads × 2 jobs × 5000 batches = 20000 takes. The 60000 ms Wait stops the test
            // hanging if the queue stops giving out jobs.
            var taking = Task.Run(() => Enumerable.Range(0, 2 * 2 * batchesEach).Select(i => queue.Take()).ToList());

            Assert.True(taking.Wait(60000), "The queue stopped giving out jobs");
            var taken = taking.Result;
            // Each consecutive pair must share a batch id, with only the second marked last in the
            // batch.
            for (var i = 0; i < taken.Count; i += 2)
            {
                Assert.Equal((taken[i].BatchId, false, true), (taken[i + 1].BatchId, taken[i].LastInBatch, taken[i + 1].LastInBatch));
            }
        }
    }
}
