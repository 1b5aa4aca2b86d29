/*
 * Adapts Microsoft.Extensions.Logging calls onto a single log4net ILog. Each call is first checked
 * against the ILog's enabled flags through IsEnabled. It is then turned into text by the caller's
 * formatter, prefixed with the category name, and routed to the log4net method for that level.
 * Trace and Debug share log4net's debug level, Critical maps to Fatal, and None writes nothing.
 * Scopes are accepted but carry no data into the output.
 */
using System;
using log4net;
using Microsoft.Extensions.Logging;

namespace BelvoTia.Logging
{
    public class Log4NetLogger : ILogger
    {
        private readonly ILog _log;
        private readonly string _categoryName;

        public Log4NetLogger(ILog log, string categoryName)
        {
            _log = log;
            _categoryName = categoryName;
        }

        /// <summary>
        /// Maps each LogLevel to the matching log4net enabled flag. A value outside the enum throws
        /// instead of being mapped to a guessed level.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Critical:
                    return _log.IsFatalEnabled;
                case LogLevel.Debug:
                case LogLevel.Trace:
                    return _log.IsDebugEnabled;
                case LogLevel.Error:
                    return _log.IsErrorEnabled;
                case LogLevel.Information:
                    return _log.IsInfoEnabled;
                case LogLevel.Warning:
                    return _log.IsWarnEnabled;
                case LogLevel.None:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(logLevel));
            }
        }

        /// <summary>
        /// The state argument is ignored, so scope data never appears in the written messages.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state)
        {
            // This is fine - there are no per-call properties that need disposing
            return new NoOpScope();
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // Checking first means the formatter is not run for levels log4net would drop. An
            // out-of-range level throws here from IsEnabled before anything is formatted.
            if (!IsEnabled(logLevel))
            {
                return;
            }

            EnsureValidFormatter(formatter);

            var message = formatter(state, exception);

            // An empty message is still written when an exception is present, so the exception is
            // not dropped.
            if (string.IsNullOrEmpty(message) && exception == null)
            {
                return;
            }
            // Add the category to result (log4Net doesn't support categories).
            if (!string.IsNullOrWhiteSpace(_categoryName))
            {
                // Example: category "Printing" and message "Done" become "Printing - Done " with a
                // trailing space. A null or whitespace-only category leaves the message unchanged.
                message = _categoryName + " - " + message + " ";
            }
            switch (logLevel)
            {
                case LogLevel.Critical:
                    _log.Fatal(message, exception);
                    break;
                case LogLevel.Debug:
                case LogLevel.Trace:
                    _log.Debug(message, exception);
                    break;
                case LogLevel.Error:
                    _log.Error(message, exception);
                    break;
                case LogLevel.Information:
                    _log.Info(message, exception);
                    break;
                case LogLevel.Warning:
                    _log.Warn(message, exception);
                    break;
                case LogLevel.None:
                    break;
                default:
                    _log.Warn($"Encountered unknown log level {logLevel}, writing out as Info.");
                    _log.Info(message, exception);
                    break;
            }
        }

        /// <summary>
        /// Called only after the enabled check, so a null formatter throws only when the level is
        /// enabled.
        /// </summary>
        private static void EnsureValidFormatter<TState>(Func<TState, Exception, string> formatter)
        {
            if (formatter == null)
            {
                throw new ArgumentNullException(nameof(formatter));
            }
        }

        /// <summary>
        /// Returned by every BeginScope call; disposing it does nothing.
        /// </summary>
        private class NoOpScope : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
