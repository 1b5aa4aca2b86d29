/*
 * Checks that a RequestLogs push makes the app upload BoxOfficeApp log files from the program's
 * folder as LogFileMessage records with base64, deflated content. This includes a file another
 * stream is still writing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace BoxOfficeApp.Tests
{
    [Collection("cloud")]
    public class LogTests
    {
        private readonly CloudStandIn _cloud;

        public LogTests(CloudStandIn cloud)
        {
            _cloud = cloud;
        }

        /// <summary>
        /// DeflateStream reads raw deflate with no zlib or gzip header, so the uploaded content
        /// must be in that form under its base64.
        /// </summary>
        private static string Inflate(string base64)
        {
            using (var inflate = new DeflateStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress))
            using (var reader = new StreamReader(inflate))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void RequestedLogsAreUploadedDeflatedEvenWhileBeingWritten()
        {
            var folder = Path.GetDirectoryName(typeof(BelvoTia.Program).Assembly.Location);
            // Placed beside the program so the app finds them. The Guid in each name keeps runs
            // from clashing.
            var closed = Path.Combine(folder, "BoxOfficeApp." + Guid.NewGuid().ToString("N") + ".log");
            var open = Path.Combine(folder, "BoxOfficeApp." + Guid.NewGuid().ToString("N") + ".log");
            File.WriteAllText(closed, "closed log line\n");
            try
            {
                using (var writer = new FileStream(open, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (var till = new Till())
                {
                    // 14 is the UTF-8 length of "open log line\n".
                    writer.Write(Encoding.UTF8.GetBytes("open log line\n"), 0, 14);
                    writer.Flush();
                    till.Register();
                    var since = DateTime.UtcNow;

                    _cloud.Push("{\"Type\":\"RequestLogs\"}");

                    var closedLog = _cloud.WaitFor("LogFileMessage", since, m => (string)m["Name"] == Path.GetFileName(closed));
                    var openLog = _cloud.WaitFor("LogFileMessage", since, m => (string)m["Name"] == Path.GetFileName(open));
                    Assert.Equal("closed log line\n", Inflate((string)closedLog["Content"]));
                    Assert.Equal("open log line\n", Inflate((string)openLog["Content"]));
                }
            }
            finally
            {
                // Runs even when an assertion fails, so no test log files are left behind.
                File.Delete(closed);
                File.Delete(open);
            }
        }
    }
}
