using System;
using System.IO;
using System.Threading;

namespace BoxOffice.Tests
{
    /// <summary>
    /// Held by the tests that use the programs' own IPC names (BelvoTiaIpc) or start the real
    /// BoxOfficeApp.exe, so that those of the test projects that run side by side take turns. A
    /// lock on a file, as Mono's named mutexes are not shared between processes; it is given back
    /// when disposed or when the test host ends.
    /// </summary>
    public static class ProgramIpcNames
    {
        public static IDisposable Take()
        {
            var file = new FileStream(Path.Combine(Path.GetTempPath(), "BoxOffice.Tests.ProgramIpcNames.lock"),
                FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            while (true)
            {
                try
                {
                    file.Lock(0, 1);
                    return file;
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
