/*
 * Reports an IPC send failure, with the underlying exception when there is one.
 */
using System;

namespace Sellaro.IPC
{
    public class IpcException : Exception
    {
        public IpcException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
