/*
 * Uploads the app's log files to the server on request. A background thread finds each
 * BoxOfficeApp*.log file beside the executing assembly and deflate-compresses it in memory. It
 * sends each one as a LogFileMessage with the file's name and last write time. A file that throws
 * an IOException is copied to a temp file and sent from the copy under its own name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;
using BelvoTia.Common.Messages;
using BelvoTia.Messages;

namespace BelvoTia.MessagesHandlers
{
    public class RequestLogsMessageHandler : IMessageHandler<RequestLogsMessage>
    {
        private readonly IAppV2ApiClient _sellaro;

        private static string LogsFolder => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public RequestLogsMessageHandler(IAppV2ApiClient sellaro)
        {
            _sellaro = sellaro ?? throw new ArgumentNullException(nameof(sellaro));
        }
        
        public void Handle(RequestLogsMessage message)
        {
            // Handle returns at once; as a background thread this one does not keep the process
            // alive at exit.
            new Thread(() =>
            {
                try
                {
                    // Any failure outside the per-file IOException path ends the remaining uploads
                    // with no report, including a second failure while sending the copy.
                    IEnumerable<string> logFiles = Directory.EnumerateFiles(LogsFolder, "BoxOfficeApp*.log");

                    foreach (string logFile in logFiles)
                    {
                        try
                        {
                            // An IOException raised by the send itself also takes the copy path.
                            SendLogFile(logFile);
                        }
                        catch(IOException)
                        {
                            // The utility log file can't be shared for read, create a temp file copy
                            // and send from there
                            var tempFile = Path.GetTempFileName();
                            try
                            {
                                // GetTempFileName has already created the empty file, so overwrite
                                // must be true or the copy would fail.
                                File.Copy(logFile, tempFile, true);
                                // Passing the real path makes the message carry the log's own name
                                // and timestamp, not the temp file's.
                                SendLogFile(tempFile, logFile);
                            }
                            finally
                            {
                                File.Delete(tempFile);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // A failed upload ends this request only: on this thread it would end the app.
                }
            })
            {
                IsBackground = true,
                Name = "UploadLogsThread"
            }.Start();
        }

        private void SendLogFile(string logFileFullName, string actualFullName = null)
        {
            var fileInfo = new FileInfo(actualFullName ?? logFileFullName);

            using (var compressedStream = new MemoryStream())
            {
                using (var sourceStream = new FileStream(logFileFullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // leaveOpen keeps the MemoryStream usable after the DeflateStream is disposed.
                    // That dispose writes the final compressed block, so ToArray must come after
                    // this using ends.
                    using (var zip = new DeflateStream(compressedStream, CompressionMode.Compress, true))
                    {
                        sourceStream.CopyTo(zip);
                    }

                    _sellaro.Send(new LogFileMessage(fileInfo.Name, fileInfo.LastWriteTime, compressedStream.ToArray()));
                }
            }
        }
    }
}
