/*
 * Holds one log file's name, last write time and already deflated bytes, all set once in the
 * constructor. The identity fields come from the base class and are set separately.
 */
using System;

namespace BelvoTia.Common.Messages
{
    /// <summary>
    /// One log file, its content deflated.
    /// </summary>
    public class LogFileMessage : ServiceToSellaroMessage
    {
        public LogFileMessage(string name, DateTime lastWriteTime, byte[] deflated)
        {
            Name = name;
            LastWriteTime = lastWriteTime;
            Content = deflated;
        }

        public string Name { get; }
        public DateTime LastWriteTime { get; }
        public byte[] Content { get; }
    }
}
