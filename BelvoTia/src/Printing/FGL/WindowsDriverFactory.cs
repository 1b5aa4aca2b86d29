/*
 * Hands out one WindowsDriver per printer name, creating it on the first request and keeping it in
 * a dictionary for the factory's lifetime. A later call for the same name returns the cached
 * driver, whatever docName that call passes.
 */
using log4net;
using System.Collections.Generic;

namespace BelvoTia.Printing.FGL
{
    public class WindowsDriverFactory : IWindowsDriverFactory
    {
        private readonly Dictionary<string, WindowsDriver> _drivers = new Dictionary<string, WindowsDriver>();
        private readonly ILog _log;

        public WindowsDriverFactory(ILog log)
        {
            _log = log;
        }

        public IWindowsDriver Create(string printerName, string docName)
        {
            if (_drivers.TryGetValue(printerName, out var driver))
                return driver;

            driver = new WindowsDriver(printerName, docName, _log);
            _drivers.Add(printerName, driver);
            return driver;
        }
    }
}
