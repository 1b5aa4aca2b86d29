using System;

namespace Sellaro.Validation
{
    /// <summary>
    /// Holds the monitor of an object from construction until Dispose, for use in a using block.
    /// </summary>
    public sealed class SellaroLock : IDisposable
    {
        private readonly object _lockObject;

        public SellaroLock(object lockObject)
        {
            _lockObject = lockObject;
            System.Threading.Monitor.Enter(_lockObject);
        }

        public void Dispose()
        {
            System.Threading.Monitor.Exit(_lockObject);
        }
    }
}
