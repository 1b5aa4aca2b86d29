/*
 * Compresses a string to GZip bytes using UTF-8 encoding, and Unzip turns those bytes back into
 * the string.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BelvoTia.Services
{
    public class GZipHandler : IZipHandler
    {
        public byte[] Zip(string uncompressed)
        {
            using (var compressedStream = new MemoryStream())
            {
                using(var gzip = new GZipStream(compressedStream, CompressionLevel.Optimal))
                {
                    // The writer and the GZip stream must be disposed before ToArray so all
                    // compressed data and the GZip footer are flushed into the memory stream.
                    // MemoryStream.ToArray still works after the stream has been closed.
                    using (var writer = new StreamWriter(gzip, Encoding.UTF8))
                    {
                        writer.Write(uncompressed);
                    }
                }

                return compressedStream.ToArray();
            }
        }

        public string Unzip(byte[] compressed)
        {         
            using (var stream = new MemoryStream(compressed))
            {
                using(var gzip = new GZipStream(stream, CompressionMode.Decompress))
                {
                    using (var reader = new StreamReader(gzip, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}
