/*
 * Reads a printer's PRINTER_INFO_2 data through winspool for a handle opened elsewhere, and lets
 * the Attributes value be changed and written back at once. The constructor fetches the data in
 * two GetPrinter calls, a size query and then a fill, into one unmanaged buffer. It keeps two
 * managed copies: one for edits and an untouched snapshot. Every later SetPrinter call reuses that
 * buffer. An explicit Dispose writes the snapshot back if anything was written, then frees the
 * buffer. The finalizer only frees it. The handle itself is never closed here, so it must stay
 * open while this object is used.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using log4net;

namespace BelvoTia.Printing.FGL
{
    class PrinterInfo : IDisposable
    {
        /// <summary>
        /// The constructor reads all the information at once, so an invalid handle makes it throw
        /// ArgumentException.
        /// </summary>
        internal PrinterInfo(IntPtr hPrinter, ILog log)
        {
            _log = log;
            _log.Debug("Constructing PrinterInfo from hPrinter {0}");
            _hPrinter = hPrinter;
            _pPrinterInfo = IntPtr.Zero;
            _printerInfo2 = new PRINTER_INFO_2();
            _originalPrinterInfo2 = new PRINTER_INFO_2();
            GetInfo();
        }

        /// <summary>
        /// Level 2 selects the PRINTER_INFO_2 layout for both GetPrinter and SetPrinter.
        /// </summary>
        private const int Level = 2;

        /// <summary>
        /// These are ANSI entry points, which is why the string fields in PRINTER_INFO_2 are
        /// marshalled as LPStr.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "GetPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetPrinter(IntPtr hPrinter, int level, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        [DllImport("winspool.Drv", EntryPoint = "SetPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool SetPrinter(IntPtr hPrinter, int level, IntPtr pPrinter, int command);

        internal int Attributes
        {
            get { return _printerInfo2.Attributes; }
            // Each assignment sends the whole structure to SetPrinter at once; if that throws, the
            // managed copy still holds the new value.
            set
            {
                _printerInfo2.Attributes = value;
                UpdateInfo(_printerInfo2);
            }
        }

        internal bool IsLocalPrinter
        {
            // A null server name, which PRINTER_INFO_2 reports for printers on this machine,
            // counts as local.
            get { return _printerInfo2.pServerName == null; }
        }

        internal bool IsPrinterOnline
        {
            // The printer counts as online while it is not set to work offline.
            get { return ((_printerInfo2.Attributes & PrinterAttribute.WorkOffline) == 0); }
        }

        internal string PortName
        {
            get { return _printerInfo2.pPortName; }
        }

        internal string ServerName
        {
            get { return _printerInfo2.pServerName; }
        }

        /// <summary>
        /// The finalizer passes false, so no settings are restored and only the unmanaged buffer is
        /// freed.
        /// </summary>
        ~PrinterInfo()
        {
            _log.Warn("In PrinterInfo finalizer. Has PrinterInfo been properly disposed?");
            Dispose(false);
        }

        public void Dispose()
        {
            _log.Debug("Disposing PrinterInfo");
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. Restore failures are logged and
        /// swallowed, so the buffer is still freed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {        
                    try
                    {
                        if (_isInfoModified)
                        {
                            _log.Debug("Restoring original printer settings.");
                            UpdateInfo(_originalPrinterInfo2);
                        }
                    }
                    catch
                    {
                        _log.Error("Failed to restore original printer settings.");
                    }
                }
                _log.DebugFormat("free _pPrinterInfo {0}", _pPrinterInfo);
                // FreeHGlobal does nothing for IntPtr.Zero, which covers a constructor that threw
                // before allocating.
                Marshal.FreeHGlobal(_pPrinterInfo);               
                _pPrinterInfo = IntPtr.Zero;
                _disposed = true;
            }
        }

        private void GetInfo()
        {
            var cbNeeded = 0;
            // The first call passes no buffer and a size of 0; it is expected to fail while
            // reporting the required size in cbNeeded, so a success here is treated as an error.
            if (!GetPrinter(_hPrinter, Level, _pPrinterInfo, 0, out cbNeeded))
            {
                // The size comes from GetPrinter rather than Marshal.SizeOf, because the buffer
                // holds both the structure and the strings it points to.
                _pPrinterInfo = Marshal.AllocHGlobal(cbNeeded);
                _log.DebugFormat("alloc page size of {0} bytes to _pPrinterInfo {1}.", cbNeeded, _pPrinterInfo);
                var cbNeeded1 = 0;
                if (!GetPrinter(_hPrinter, Level, _pPrinterInfo, cbNeeded, out cbNeeded1))
                {
                    // The sizing call failed for another reason than the empty buffer.
                    throw new ArgumentException("Failed initialization of PrinterInfo: Call to GetPrinter failed. Is hPrinter a valid handle?");
                }
                // The two copies are separate objects, so later Attributes edits leave the
                // snapshot as first read.
                Marshal.PtrToStructure(_pPrinterInfo, _printerInfo2);
                Marshal.PtrToStructure(_pPrinterInfo, _originalPrinterInfo2);
            }
            else
            {
                _log.Error("Failed initialization of PrinterInfo: Call to GetPrinter failed. Is hPrinter a valid handle?");
                throw new ArgumentException("Failed initialization of PrinterInfo: Call to GetPrinter failed. Is hPrinter a valid handle?");
            }
        }

        private void UpdateInfo(PRINTER_INFO_2 info)
        {
            _log.Debug("Updating printer information.");
            // The flag is set before SetPrinter runs, so even a failed write is followed by a
            // restore attempt at Dispose.
            _isInfoModified = true;
            // fDeleteOld is false because the string pointers already in the buffer point into the
            // block that GetPrinter filled, or were freed by the previous DestroyStructure;
            // freeing them again would be invalid.
            Marshal.StructureToPtr(info, _pPrinterInfo, false);
            var set = SetPrinter(_hPrinter, Level, _pPrinterInfo, 0); //Command 0 implies job should not be paused, deleted or restarted.
            // Frees the strings that StructureToPtr allocated; the buffer is not read again before
            // the next write.
            Marshal.DestroyStructure(_pPrinterInfo, typeof(PRINTER_INFO_2));
            if (!set)
            {
                // GetLastWin32Error returns the code stored for SetPrinter because the import sets
                // SetLastError to true.
                var exception = new Win32Exception(Marshal.GetLastWin32Error());
                _log.Error("Cannot modify printer information: {0}", exception);
                throw new Exception("Cannot modify printer information: ", exception);
            }
        }

        /// <summary>
        /// Field order and types follow the Win32 PRINTER_INFO_2 layout; reordering them breaks
        /// marshalling. It is a class so that PtrToStructure can fill existing instances.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class PRINTER_INFO_2
        {
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pServerName;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pPrinterName;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pShareName;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pPortName;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pDriverName;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pComment;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pLocation;
            internal IntPtr pDevMode;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pSepFile;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pPrintProcessor;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pDatatype;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pParameters;
            internal IntPtr pSecurityDescriptor;
            internal int Attributes;
            internal Int32 Priority;
            internal Int32 DefaultPriority;
            internal Int32 StartTime;
            internal Int32 UntilTime;
            internal Int32 Status;
            internal Int32 cJobs;
            internal Int32 AveragePPM;
        }

        private readonly IntPtr _hPrinter;
        private readonly ILog _log;
        /// <summary>
        /// This snapshot of the first read is written back by Dispose when anything was modified.
        /// </summary>
        private readonly PRINTER_INFO_2 _originalPrinterInfo2;
        private readonly PRINTER_INFO_2 _printerInfo2;
        private bool _disposed;
        private bool _isInfoModified;
        /// <summary>
        /// The unmanaged buffer is sized by GetPrinter, reused by every SetPrinter call and freed
        /// only in Dispose.
        /// </summary>
        private IntPtr _pPrinterInfo;
    }
}
