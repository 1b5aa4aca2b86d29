using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
        /// The action runs only if the named mutex and the lock on the key's file are acquired
        /// without waiting. Otherwise this returns at once and the action never runs.
        /// </summary>
        public void Enter(System.Action action)
        {
            // Not owned on creation: WaitOne below takes it once, and the one ReleaseMutex gives it
            // back.
            using var mutex = new Mutex(false, _key + Process.GetCurrentProcess().SessionId);
            if (!mutex.WaitOne(TimeSpan.Zero, true))
            {
                return;
            }

            try
            {
                // Mono's named mutexes are not shared between processes, so a lock on a file named
                // after the key keeps the one copy there.
                var name = new string((_key + Process.GetCurrentProcess().SessionId).Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
                using (var instance = new FileStream(Path.Combine(Path.GetTempPath(), name + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    try
                    {
                        instance.Lock(0, 1);
                    }
                    catch (IOException)
                    {
                        return;
                    }

                    action();
                }
            }
            finally
            {
                // Also when the action throws, so the next copy does not meet an abandoned mutex.
                mutex.ReleaseMutex();
            }
        }
    }
}
