using System;
using System.IO;

namespace BoxOffice.Tests
{
    public static class Repository
    {
        /// <summary>
        /// The checkout's top folder, where the stand-ins in stubs/ are.
        /// </summary>
        public static string Root
        {
            get
            {
                var folder = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "BoxOffice.slnx"))) folder = Path.GetDirectoryName(folder);
                return folder;
            }
        }
    }
}
