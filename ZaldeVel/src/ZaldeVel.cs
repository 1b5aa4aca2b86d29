/*
 * Entry point for the desktop application. It configures log4net from the XML configuration and
 * sends unhandled UI-thread and AppDomain exceptions to the log. It then runs the main form only
 * if no other copy already holds the single-instance lock for this session.
 */
using log4net;
using ZaldeVel.Win32;
using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace ZaldeVel
{
    public class ZaldeVel
    {
        static ILog logger;

        [STAThread]
        public static void Main()
        {
            // The key includes the session id, so copies in separate sessions do not block each
            // other.
            var onlyOnce = new OnlyOnce("ZaldeVel?SessionId=" + Process.GetCurrentProcess().SessionId.ToString());

            logger = log4net.LogManager.GetLogger(typeof(ZaldeVel));

            log4net.Config.XmlConfigurator.Configure();

            logger.Info("Starting the BoxOffice App Gui...");

            Application.ThreadException += HandleThreadException;
            // CatchException routes UI-thread exceptions to HandleThreadException instead of
            // ending the process.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;

            // If another copy holds the lock, Enter returns at once and Main ends without showing
            // a form.
            onlyOnce.Enter(() => Application.Run(new AppGui(logger)));
        }

        private static void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            logger.Error("Unhandled Exception", (Exception) e.ExceptionObject);
        }

        private static void HandleThreadException(object sender, ThreadExceptionEventArgs e)
        {
            logger.Error("Thread Exception", e.Exception);
        }
    }
}
