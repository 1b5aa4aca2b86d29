/*
 * Produces a text fingerprint of the .jar files in c:\yeseft, one "path:MD5" line per file in
 * case-insensitive path order. The result is computed on first request and cached. A file-system
 * watcher clears the cache when any jar there changes, is added, removed or renamed. Failures
 * produce descriptive text instead of an exception. A lock keeps readers and watcher callbacks
 * from touching the cached value at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Sellaro.Validation;
using log4net;

namespace ZaldeVel.ChipAndPin.YesPay
{
    public class ProgramFileHash : IDisposable
    {
        private static ProgramFileHash _singleton;
        private readonly object _lockObject = new object();
        private FileSystemWatcher _fileSystemWatcher;
        private string _currentHash;

        private ProgramFileHash()
        {
        }

        public static ProgramFileHash Instance
        {
            // The single instance is created on first access.
            get { return _singleton ?? (_singleton = new ProgramFileHash()); }
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            if (_fileSystemWatcher != null)
            {
                _fileSystemWatcher.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Returns the cached text, recalculating under the lock only when the cache has been
        /// cleared or was never filled.
        /// </summary>
        public string GetFileHash()
        {
            using (new SellaroLock(_lockObject))
            {
                if (_currentHash == null)
                {
                    CalculateHash();
                }

                return _currentHash;
            }
        }

        private void CalculateHash()
        {
            try
            {
                if (!Directory.Exists(@"c:\yeseft"))
                {
                    _currentHash = "Path not found: c:\\yeseft";
                    return;
                }

                // The watcher is created once, on the first calculation that finds the folder, and
                // reused afterwards.
                if (_fileSystemWatcher == null)
                {
                    _fileSystemWatcher = new FileSystemWatcher(@"c:\yeseft", "*.jar");
                    // A jar changed, added, removed or replaced makes the hash stale.
                    _fileSystemWatcher.Changed += FilesChanged;
                    _fileSystemWatcher.Created += FilesChanged;
                    _fileSystemWatcher.Deleted += FilesChanged;
                    _fileSystemWatcher.Renamed += FilesChanged;
                    _fileSystemWatcher.EnableRaisingEvents = true;
                }

                // Starts empty so each file's line below can be appended.
                _currentHash = "";

                List<string> filesToCheck =
                    Directory.GetFiles(@"c:\yeseft", "*.jar")
                        .OrderBy(x => x.ToLowerInvariant())
                        .ToList();

                if (!filesToCheck.Any())
                {
                    _currentHash = "No files to hash found";
                    return;
                }

                using (var md5 = MD5.Create())
                {
                    foreach (var item in filesToCheck)
                    {
                        using (var stream = File.OpenRead(item))
                        {
                            // For "c:\yeseft\a.jar" this appends the path, a colon, the 16-byte
                            // MD5 as 32 hex digits with the dashes removed, and CRLF.
                            _currentHash += item + ":" + BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "") + "\r\n";
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception's text is cached as the hash value itself.
                _currentHash = String.Format("Exception thrown while calculating hash: {0}", exception);
            }
        }

        private void FilesChanged(object sender, FileSystemEventArgs e)
        {
            using (new SellaroLock(_lockObject))
            {
                // Null makes the next GetFileHash call recalculate.
                _currentHash = null;
            }
        }
    }
}
