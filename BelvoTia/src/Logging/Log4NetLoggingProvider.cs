using log4net;
using Microsoft.Extensions.Logging;

namespace BelvoTia.Logging
{
    /// <summary>
    /// An <see cref="ILoggerProvider"/> that will pass all log calls to an underlying log4Net instance
    /// </summary>
    public class Log4NetLoggingProvider : ILoggerProvider
    {
        private readonly ILog _log;

        public Log4NetLoggingProvider(ILog log)
        {
            _log = log;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Every logger shares the one log4net instance; only the category prefix differs.
        /// </summary>
        public ILogger CreateLogger(string categoryName)
        {
            return new Log4NetLogger(_log, categoryName);
        }
    }
}
