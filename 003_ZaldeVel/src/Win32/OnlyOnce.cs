using System;
using System.Diagnostics;
using System.Threading;

namespace ZaldeVel.Win32
{
    public class OnlyOnce
    {
        private readonly string _key;

        public OnlyOnce(string key)
        {
            _key = key;
        }

        /// <summary>
        /// The action runs only if the named mutex is acquired without waiting. Otherwise this
        /// returns at once and the action never runs.
        /// </summary>
        public void Enter(System.Action action)
        {
            var mutex = new Mutex(true, _key + Process.GetCurrentProcess().SessionId);
            if (!mutex.WaitOne(TimeSpan.Zero, true))
            {
                return;
            }

            action();
            mutex.ReleaseMutex();
        }
    }
}
