/*
 * Frames objects on an IPC pipe stream. Write serializes a value into a memory buffer, puts its
 * byte count in front and writes the whole frame in one call. Read takes the four count bytes,
 * then exactly that many body bytes, and deserializes them. PipeName builds the name both ends
 * must agree on.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Sellaro.IPC
{
    /// <summary>
    /// The wire format on a pipe: each object is BinaryFormatter-serialised and sent after its
    /// length as four bytes.
    /// </summary>
    internal static class IpcFrame
    {
        /// <summary>
        /// Joins with a dot, so hub identifier "hub" and server "Box" give the pipe "hub.Box".
        /// </summary>
        internal static string PipeName(string hubIdentifier, string serverName) => hubIdentifier + "." + serverName;

        internal static void Write(Stream stream, object value)
        {
            using (var buffer = new MemoryStream())
            {
                new BinaryFormatter().Serialize(buffer, value);
                var frame = new byte[4 + buffer.Length];
                // BitConverter writes the count in the host's byte order, and Read decodes it the
                // same way.
                BitConverter.GetBytes((int)buffer.Length).CopyTo(frame, 0);
                buffer.ToArray().CopyTo(frame, 4);
                // Locking the stream keeps two threads writing to one pipe from interleaving their
                // frames. The frame is fully built before the lock is taken.
                lock (stream)
                {
                    stream.Write(frame, 0, frame.Length);
                    stream.Flush();
                }
            }
        }

        /// <summary>
        /// Returns null when the other side has closed the pipe.
        /// </summary>
        internal static object Read(Stream stream)
        {
            // An end of stream before the four count bytes arrive yields null.
            var length = ReadExactly(stream, 4);
            if (length == null) return null;
            // A body cut short by a closed pipe also yields null rather than a partial object.
            var body = ReadExactly(stream, BitConverter.ToInt32(length, 0));
            return body == null ? null : new BinaryFormatter().Deserialize(new MemoryStream(body));
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var bytes = new byte[count];
            var offset = 0;
            while (offset < count)
            {
                // Read may return fewer bytes than asked, so the loop continues until count bytes
                // are in. A return of 0 means the other end closed.
                var read = stream.Read(bytes, offset, count - offset);
                if (read <= 0) return null;
                offset += read;
            }
            return bytes;
        }
    }
}
