using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using log4net;
using BelvoTia.Common.Data;
using Sellaro.Common;

namespace BelvoTia.Printing.FGL
{
    /// <summary>
    /// Interface to a print driver.  The target driver is selected using the printer name in the constructor.
    /// 
    /// Wrapper class for sending raw data directly to a printer using a RAW printer device driver
    /// </summary>
    public class WindowsDriver : IDisposable, IWindowsDriver
    {
        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] String pPrinterName, ref IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.Drv", EntryPoint = "ReadPrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool ReadPrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwRead);

        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 StartDocPrinter(IntPtr hPrinter, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DocInfoA pDocInfo);

        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwWritten);

        /// <summary>
        /// Opens the printer straight away, so a constructed driver always holds a write handle, or
        /// the constructor has thrown.
        /// </summary>
        public WindowsDriver(string printerName, string docName, ILog log)
        {
            _log = log;
            _log.InfoFormat("Initializing WindowsDriver({0}, {1})", printerName, docName);

            PrinterName = printerName;
            _pWritePrinterHandle = IntPtr.Zero;
            _pReadPrinterHandle = IntPtr.Zero;

            _docInfo = new DocInfoA
            {
                pDocName = docName, 
                pDataType = "RAW",
                pOutputFile = null
            };

            HasWriteAccess = false;
            HasReadAccess = false;

            OpenPrinter();
        }

        private bool HasReadAccess { get; set; }

        private bool HasWriteAccess { get; set; }

        private string PrinterName { get; }

        /// <summary>
        /// Only remote printers get this access value, so it marks the printer as a network
        /// printer.
        /// </summary>
        private bool NetworkPrinter => _portAccess == PrinterAccess.Use;


        /// <summary>
        /// Dispose of this object.
        /// </summary>
        public void Dispose()
        {
            _log.Info("Disposing WindowsDriver");
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~WindowsDriver()
        {
            _log.Warn("In WindowsDriver finalizer. Has WindowsDriver been properly disposed?");
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal for readability and maintainability.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (_disposed)
                return;

            // If disposing equals true, dispose all managed 
            // and unmanaged resources.
            if (disposing)
            {
                // Dispose managed resources.
                try
                {
                    // PrinterInfo exists only once the write handle has been opened. Disposing it
                    // restores any changed attributes.
                    if (_pWritePrinterHandle != IntPtr.Zero)
                    {
                        _printerInfo.Dispose();
                    }
                }
                catch
                {
                    _log.Error("Failed to dispose PrinterInfo object properly.");
                }
            }

            // Call the appropriate methods to clean up 
            // unmanaged resources here.

            // If disposing is false, only the following 
            // code is executed.
            if (_pReadPrinterHandle != IntPtr.Zero)
            {
                ClosePrinter(_pReadPrinterHandle);
                _pReadPrinterHandle = IntPtr.Zero;
            }

            if (_pWritePrinterHandle != IntPtr.Zero)
            {
                _log.Debug("Sending <S1> to printer to generate a one byte XOn response.");
                // Each print ends its own document, so <S1> goes in a document of its own, and the
                // printer sends back its one-byte XOn status.
                StartDocPrinter(_pWritePrinterHandle, 1, _docInfo);
                WritePrinter(Fgl.StatusRequest);
                EndDocPrinter(_pWritePrinterHandle);
                ClosePrinter(_pWritePrinterHandle);
                _pWritePrinterHandle = IntPtr.Zero;
            }

            _log.Debug("WindowsDriver disposed.");
            // Note disposing has been done.
            _disposed = true;
        }

        /// <summary>
        /// Returns up to 1024 bytes as ASCII in one read. It returns an empty string when the read
        /// fails.
        /// </summary>
        public string ReadPrinter()
        {
            if (!HasReadAccess)
            {
                _log.Error("Trying to read from a printer without read access.");
                throw new Exception("Trying to read from a printer without read access.");
            }

            var result = string.Empty;
            var pResult = IntPtr.Zero;

            try
            {
                pResult = Marshal.AllocCoTaskMem(1024); // alloc one page size of ANSI string.
                _log.DebugFormat("alloc {0} to pResult {1}.", 1024, pResult);

                var bytes = new byte[1024];
                Int32 dwRead;
                if (ReadPrinter(_pReadPrinterHandle, pResult, 1024, out dwRead))
                {
                    // Marshal from unmanaged to managed memory.
                    Marshal.Copy(pResult, bytes, 0, dwRead);
                    // Only dwRead bytes are decoded, not the full buffer.
                    result = Encoding.ASCII.GetString(bytes, 0, dwRead);
                }
            }
            finally
            {
                _log.DebugFormat("free pResult {0}", pResult);
                // Always free unmanaged memory:
                Marshal.FreeCoTaskMem(pResult);
            }
            return result;
        }

        /// <summary>
        /// Prints a single page.
        /// </summary>
        public void PrintPage(string str)
        {
            // Sends the string as one RAW document containing one page.
            _log.DebugFormat("Printing {0}", str);
            if (!HasWriteAccess)
            {
                throw new Exception("Trying to print without write access to the printer.");
            }

            var result = false;
            var pCommand = IntPtr.Zero;

            try
            {
                //The pCommand is allocated and marshalled to ANSI character representation using the following line
                pCommand = Marshal.StringToCoTaskMemAnsi(str); // For a unicode string, utilise Marshal.StringToCoTaskMemUni
                //This call informs the printer to output the following data in page mode, in a RAW format, using these details
                StartDocPrinter(_pWritePrinterHandle, 1, _docInfo);

                if (StartPagePrinter(_pWritePrinterHandle))
                {
                    int dwWritten;

                    // The byte count is the string length, which matches the ANSI buffer only when
                    // every character maps to a single byte.
                    result = WritePrinter(_pWritePrinterHandle, pCommand, str.Length, out dwWritten);
                    EndPagePrinter(_pWritePrinterHandle);
                }
                EndDocPrinter(_pWritePrinterHandle);
            }
            finally
            {
                _log.Debug("free pCommand memory.");
                Marshal.FreeCoTaskMem(pCommand);
            }

            // The call fails if the page could not be started or the write failed.
            if (!result)
            {
                throw new WindowsDriverException("Failed to write '" + str + "' to printer");
            }
        }

        /// <summary>
        /// Sends command to printer.
        /// </summary>
        public void PrintPages(IEnumerable<string> str)
        {
            // All strings go into one RAW document, one page per string.
            _log.DebugFormat("Printing {0}", str);
            if (!HasWriteAccess)
            {
                throw new Exception("Trying to print without write access to the printer.");
            }

            var result = true;
            var pCommand = IntPtr.Zero;

            try
            {
                //This call informs the printer to output the following data in page mode, in a RAW format, using these details
                StartDocPrinter(_pWritePrinterHandle, 1, _docInfo);

                foreach (var s in str)
                {
                    //The pCommand is allocated and marshalled to ANSI character representation using the following line
                    Marshal.FreeCoTaskMem(pCommand);
                    // The previous page's buffer is freed before the next allocation. Freeing a
                    // zero pointer is a no-op, so the first pass is also fine.
                    pCommand = Marshal.StringToCoTaskMemAnsi(s);
                    if (StartPagePrinter(_pWritePrinterHandle))
                    {
                        int dwWritten;

                        result &= WritePrinter(_pWritePrinterHandle, pCommand, s.Length, out dwWritten);
                        EndPagePrinter(_pWritePrinterHandle);
                    }
                    else
                    {
                        result = false;
                    }
                }
                EndDocPrinter(_pWritePrinterHandle);
            }
            finally
            {
                _log.Debug("free pCommand memory.");
                Marshal.FreeCoTaskMem(pCommand);
            }

            // The call fails if any page could not be started or written.
            if (!result)
            {
                throw new WindowsDriverException("Failed to write '" + str + "' to printer");
            }
        }


        /// <summary>
        /// Writes a page into the document already started on the handle, without starting or
        /// ending a document itself.
        /// </summary>
        private void WritePrinter(string command)
        {
            _log.DebugFormat("Printing {0}", command);
            if (!HasWriteAccess)
            {
                _log.Error("Trying to print without write access to the printer.");
                throw new Exception("Trying to print without write access to the printer.");
            }

            var result = false;
            var pCommand = IntPtr.Zero;

            try
            {
                //The pCommand is allocated and marshalled to ANSI character representation using the following line
                _log.Debug("alloc pCommand memory.");
                pCommand = Marshal.StringToCoTaskMemAnsi(command);
                // This call is used to inform the printer to send a page of data.
                //NB: Unlike other methods, this method can be called multiple times.

                if (StartPagePrinter(_pWritePrinterHandle))
                {
                    int dwWritten;

                    result = WritePrinter(_pWritePrinterHandle, pCommand, command.Length, out dwWritten);
                    EndPagePrinter(_pWritePrinterHandle);
                }
                // This throws for network printers even after the data has been written.
                if (NetworkPrinter)
                {
                    throw new NotImplementedException();
                }
            }
            finally
            {
                _log.Debug("free pCommand memory.");
                Marshal.FreeCoTaskMem(pCommand);
            }

            if (!result)
            {
                throw new WindowsDriverException("Failed to write '" + command + "' to printer");
            }
        }



        /// <summary>
        /// Opens the write handle, turns on direct printing for local printers, and opens a read
        /// handle when the printer allows it.
        /// </summary>
        private void OpenPrinter()
        {           
            _log.Debug("Attempting to open read and write channels.");
            var pDefaults = IntPtr.Zero;

            try
            {
                // Change : pDefaults needs a value: when pDefaults is zero, the operation defaults to full access, and the DesiredAccess field is invalid
                var defaults = new PrinterDefaults
                {
                    pDataType = "RAW",
                    pDevMode = IntPtr.Zero,
                    DesiredAccess = PrinterAccess.All,
                };

                pDefaults = Marshal.AllocCoTaskMem(Marshal.SizeOf(defaults));
                Marshal.StructureToPtr(defaults, pDefaults, false);

                // Passing explicit defaults is required so that the requested access is honoured.
                if (!OpenPrinter(PrinterName.Normalize(), ref _pWritePrinterHandle, pDefaults))
                {
                    throw new ArgumentException("Unable to open printer - Check the printer name is valid.");
                }
                
                HasWriteAccess = true;
                _printerInfo = new PrinterInfo(_pWritePrinterHandle, _log);
                if (_printerInfo.IsLocalPrinter) // set the port format to the device you are using
                {
                    _log.Debug("Configuring local printer.");
                    _portName = _printerInfo.PortName + ", Port";
                    _portAccess = PrinterAccess.All;

                    // Direct printing sends data to the port without spooling.
                    if ((_printerInfo.Attributes & PrinterAttribute.Direct) == 0)
                    {
                        _printerInfo.Attributes |= PrinterAttribute.Direct;
                    }
                    _log.DebugFormat("Local printer configuration: {0}, {1}", _portName, _portAccess);
                }
                else
                {
                    // The remote port is addressed as server, backslash, port.
                    _portName = _printerInfo.ServerName + "\\" + _printerInfo.PortName + ", Port";
                    _portAccess = PrinterAccess.Use;
                    _log.DebugFormat("Remote printer configuration: {0}, {1}", _portName, _portAccess);
                }
                // A read channel is opened on the port only for local, online printers. A failure
                // here leaves reads disabled and does not throw.
                HasReadAccess = _printerInfo.IsPrinterOnline && (_portAccess == PrinterAccess.All) && OpenPrinter(_portName.Normalize(), ref _pReadPrinterHandle, pDefaults);
            }
            finally
            {
                _log.DebugFormat("free pDefaults {0}", pDefaults);
                // Frees the pDataType string that StructureToPtr allocated.
                if (pDefaults != IntPtr.Zero) Marshal.DestroyStructure(pDefaults, typeof(PrinterDefaults));
                Marshal.FreeCoTaskMem(pDefaults);
            }
        }

        // SENDING INFORMATION TO PRINTER STRUCTS
        [StructLayout(LayoutKind.Sequential)]
        private class DocInfoA
        {
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pDocName;

            [MarshalAs(UnmanagedType.LPStr)]
            internal string pOutputFile;

            [MarshalAs(UnmanagedType.LPStr)]
            internal string pDataType;
        }

        [StructLayout(LayoutKind.Sequential)]
        private class PrinterDefaults
        {
            internal string pDataType;
            internal IntPtr pDevMode;
            internal int DesiredAccess;
        }

        private PrinterInfo _printerInfo;

        private readonly DocInfoA _docInfo;

        /// <summary>
        ///  Handle to the printer opened to read from, if requested
        /// </summary>
        private IntPtr _pReadPrinterHandle;

        /// <summary>
        ///  Handle to the printer opened to write to, if requested
        /// </summary>
        private IntPtr _pWritePrinterHandle;

        private readonly ILog _log;

        /// <summary>
        /// Port name to use when printing.
        /// </summary>
        private string _portName;

        /// <summary>
        /// Flag used to determine whether printer is set up with network access mode.
        /// </summary>
        private int _portAccess;

        /// <summary>
        /// Used to determine if the WindowsDriver object has been disposed.
        /// </summary>
        private bool _disposed;
    }

    class WindowsDriverException : ApplicationException
    {
        public WindowsDriverException(string message) : base(message) { }
    }
}
