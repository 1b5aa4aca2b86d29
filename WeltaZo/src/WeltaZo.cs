/*
 * Runs as a Windows service that keeps one instance of BoxOfficeApp running; the executable is
 * found beside the service's own assembly. Starting, continuing or resuming from suspend launches
 * a background poll thread. Once a second, that thread checks the app process and starts it again
 * after it exits. Stopping, pausing or suspending cancels the poll thread's token, waits for the
 * thread to end and kills the app. The app is looked up by process name, then by the id of the
 * process this service last started. Errors go to the event log, and to a size-capped text log
 * when the service is started with --debug.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using log4net;
using System;
using System.Linq;

namespace WeltaZo
{
    public class WeltaZo : ServiceBase
    {
        /// <summary>
        /// Milliseconds the poll thread sleeps between checks of the app process.
        /// </summary>
        private const int PollPeriod = 1000;
        /// <summary>
        /// Replaced with a fresh source in StopApp, because a cancelled source stays cancelled and
        /// any new poll thread would exit at once.
        /// </summary>
        private CancellationTokenSource _pollCanceller = new CancellationTokenSource();
        private bool _disposed;
        private Thread _pollThread;
        /// <summary>
        /// Set only in OnStart, from the --debug argument; Debug and DebugThisCall write nothing
        /// while it is false.
        /// </summary>
        private static bool _debugging;
        private ILog _logger;
        /// <summary>
        /// The app this service started. Mono names a managed process after its runtime, not its
        /// assembly, so there the app is found by this id rather than by name.
        /// </summary>
        private int? _appProcessId;

        public WeltaZo()
        {
            InitializeComponent();
            _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            log4net.Config.XmlConfigurator.Configure();
            _logger.Info($@"Starting {AppName} Service ...");
            // Without these flags the service controller does not deliver power, pause or continue
            // events to this service.
            CanHandlePowerEvent = true;
            CanPauseAndContinue = true;
        }

        /// <summary>
        /// For example, an assembly at C:\svc\WeltaZo.exe gives C:\svc\BoxOfficeApp.exe.
        /// </summary>
        private string AppExecutableFile => Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location),AppName+".exe");
        private static string AppName => "BoxOfficeApp";

        /// <summary>
        /// Named after the runtime type, e.g. c:\WeltaZo.debug.log.
        /// </summary>
        private string DebugLogFile => $@"c:\{GetType().Name}.debug.log";

        /// <summary>
        /// The _disposed flag stops a second call from disposing the cancellation source again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && !_disposed)
            {
                _disposed = true;
                _pollCanceller.Dispose();
            }
        }

        /// <summary>
        /// The thread owns the app's Process handle for as long as it runs. It gets or starts the
        /// app, then polls until the token is cancelled, replacing the handle whenever the process
        /// has exited. As a background thread it does not keep the service process alive.
        /// </summary>
        private Thread NewPollThread(CancellationToken ct, string args)
        {
            DebugThisCall(ct.ToString(), args);
            var pollThread =
                new Thread(() =>
                {
                    // Errors are logged, and polling stops on the first failure; the exception
                    // ends here, as on this thread it would end the whole service.
                    try
                    {
                        LogErrors(() =>
                        {
                            var process = GetOrStartAppProcess(args);
                            try
                            {
                                while (true)
                                {
                                    if (ct.IsCancellationRequested) 
                                    {
                                        _logger.Debug($@"Cancel requested");
                                        return;
                                    }
                                    process.Refresh();
                                    if(process.HasExited)
                                    {
                                        _logger.Debug($@"App process exited");
                                        process.Dispose();
                                        // The exited handle is disposed before a new one is
                                        // fetched, so the finally block disposes only the current
                                        // handle.
                                        process = GetOrStartAppProcess(args);
                                    }
                                    else
                                    {
                                        _logger.Debug($@"App process running");
                                    }
                                    Thread.Sleep(PollPeriod);
                                }
                            }
                            finally
                            {
                                process.Dispose();
                            }
                        });
                    }
                    catch (Exception)
                    {
                    }
                })
                {IsBackground = true, Name = "PollThread"};
            pollThread.Start();
            return pollThread;
        }

        [System.ComponentModel.Localizable(false)]
        private void Debug(string message)
        {
            if (!_debugging) return;
            var file = new FileInfo(DebugLogFile);
            // 10 * 1024 * 1024 = 10,485,760 bytes. The check runs before the append, so the file
            // can go over this size by one message.
            if (file.Exists && file.Length > 10 * 1024 * 1024)
            {
                var backup = new FileInfo(DebugLogFile + ".1");
                if (backup.Exists) backup.Delete();
                file.MoveTo(DebugLogFile + ".1");
            }
            message = DateTime.Now + @" - " + message;
            File.AppendAllText(DebugLogFile, message + "\r\n");
        }

        /// <summary>
        /// Reuses a running app when GetAppProcess finds one. Otherwise it starts the executable
        /// with the poll thread's arguments and records the new process id, which StartedAppProcess
        /// uses for later lookups.
        /// </summary>
        private Process GetOrStartAppProcess(string args)
        {
            DebugThisCall();
            Debug(AppExecutableFile);
            var appProcess = GetAppProcess();
            if (appProcess == null)
            {
                appProcess = Process.Start(
                    new ProcessStartInfo(AppExecutableFile)
                    {
                        Arguments = args,
                        UseShellExecute = false
                    }
                );
                _appProcessId = appProcess.Id;
            }
            return appProcess;
        }

        /// <summary>
        /// Looks for live processes named BoxOfficeApp. More than one is an exception; inside the
        /// poll thread it is logged and polling ends. When no process is found by name, it falls
        /// back to the remembered id.
        /// </summary>
        public Process GetAppProcess() 
        {
            var processes = Process.GetProcessesByName(AppName);
            var matchingProcesses =
                processes
                    .Where(p => !p.HasExited)
                ;
            if (matchingProcesses.Count() > 1)
            {
                throw new Exception("Help! There is more than one app process!");
            }
            var appProcess = matchingProcesses.FirstOrDefault();
            // Only the process returned is handed on, so the lookup's others are disposed here.
            foreach (var other in processes.Where(p => p != appProcess)) other.Dispose();
            return appProcess ?? StartedAppProcess();
        }

        /// <summary>
        /// Returns the process with the id this service last started if that process is still
        /// running, else null. GetProcessById throws ArgumentException when no process has that id.
        /// </summary>
        private Process StartedAppProcess()
        {
            try
            {
                var appProcess = _appProcessId.HasValue ? Process.GetProcessById(_appProcessId.Value) : null;
                // A null-conditional HasExited compared with false is false for null, so a missing
                // process and an exited one both give null.
                return appProcess?.HasExited == false ? appProcess : null;
            }
            catch (ArgumentException)
            {
                // It has exited.
                return null;
            }
        }

        private static void Main()
        {
            Run(new WeltaZo());
        }

        protected override void OnStart(string[] args)
        {
            // Only start-up arguments set debugging; OnContinue and power resumes keep the value
            // set here.
            _debugging = args.Any(a => a == "--debug");
            DebugThisCall(args);
            // StartApp gets no arguments, so the app is launched with an empty argument string,
            // whatever the service was started with.
            LogErrors(() => { StartApp(); });
        }

        /// <summary>
        /// Does nothing while a poll thread exists, so repeated starts or resumes never launch a
        /// second poller.
        /// </summary>
        public void StartApp(string args = "")
        {
            DebugThisCall(args);
            if (_pollThread == null)
            {
                _pollThread = NewPollThread(_pollCanceller.Token, args);
            }
        }

        protected override void OnStop()
        {
            DebugThisCall();
            LogErrors(StopApp);
        }

        /// <summary>
        /// The poll thread is cancelled and joined before the app is killed; killing first could
        /// let the poller see the exit and start the app again.
        /// </summary>
        public void StopApp()
        {
            DebugThisCall();
            _pollCanceller.Cancel();
            // Blocks the caller, such as OnStop, until the loop next checks the token, which takes
            // up to about one PollPeriod plus any restart in progress.
            _pollThread?.Join();
            _pollThread = null;
            _pollCanceller = new CancellationTokenSource();
            //Let our child app take the full blame
            using (var appProcess = GetAppProcess())
            {
                // The app is found again by name or by remembered id, because the poller disposed
                // its own handle when it ended.
                appProcess?.Kill();
            }
        }

        /// <summary>
        /// Pausing behaves like stopping: the poller ends and the app is killed; OnContinue starts
        /// both again.
        /// </summary>
        protected override void OnPause()
        {
            DebugThisCall();
            LogErrors(StopApp);
        }

        protected override void OnContinue()
        {
            DebugThisCall();
            LogErrors(() => { StartApp(); });
        }

        /// <summary>
        /// Frame 1 of the new StackTrace is the caller. For example, StartApp passing an empty
        /// string logs "StartApp()".
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private void DebugThisCall(params string[] args)
        {
            if (!_debugging) return;
            var st = new StackTrace();
            var joinedArgs = string.Join(", ", args);
            string methodName = $@"{st.GetFrame(1).GetMethod().Name}({joinedArgs})";
            Debug(methodName);
        }

        /// <summary>
        /// Writes the exception's message and stack trace to the debug log and the service's event
        /// log, then rethrows it, so callers still see the failure. This overload passes back the
        /// action's result.
        /// </summary>
        private TResult LogErrors<TResult>(Func<TResult> action)
        {
            try
            {
                return action();
            }
            catch (Exception ex)
            {
                var msg = ex.Message + ex.StackTrace;
                Debug(msg);
                EventLog.WriteEntry(msg, EventLogEntryType.Error);
                throw;
            }
        }

        /// <summary>
        /// Same handling as the generic overload, for actions with no result.
        /// </summary>
        private void LogErrors(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                var msg = ex.Message + ex.StackTrace;
                Debug(msg);
                EventLog.WriteEntry(msg, EventLogEntryType.Error);
                throw;
            }
        }

        private void InitializeComponent()
        {
            this.ServiceName = "WeltaZo";
        }

        /// <summary>
        /// Suspend stops the app as OnStop does, and every resume status restarts it through
        /// StartApp. Query and status events are acknowledged with no action. Any other status
        /// throws, and LogErrors records it before it reaches the service base.
        /// </summary>
        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            DebugThisCall(powerStatus.ToString());
            return LogErrors(
                () =>
                {
                    switch (powerStatus)
                    {
                        // Summary:
                        //     A request for permission to suspend the computer has been made.
                        case PowerBroadcastStatus.QuerySuspend:
                        // Summary:
                        //     The request to suspend the computer has been denied.
                        case PowerBroadcastStatus.QuerySuspendFailed:
                        // Summary:
                        //     Power status has changed.
                        case PowerBroadcastStatus.BatteryLow:
                        case PowerBroadcastStatus.PowerStatusChange:
                        case PowerBroadcastStatus.OemEvent:
                            // Returning true for QuerySuspend grants the suspend request.
                            return true;
                        // Summary:
                        //     Power has been resumed from a critical suspend operation. This message is
                        //     sent after the operating system finishes all of its transitions related to
                        //     waking from a critical suspend operation. For example, the message is sent
                        //     after the message window of all applications have finished all of their transitions.
                        case PowerBroadcastStatus.ResumeCritical:
                        // Summary:
                        //     The operating system is resuming operation after a suspension.
                        case PowerBroadcastStatus.ResumeSuspend:
                        // Summary:
                        //     Power has been resumed after a suspension.
                        case PowerBroadcastStatus.ResumeAutomatic:
                            // As in OnStart, the restarted app gets an empty argument string.
                            StartApp();
                            return true;
                        // Summary:
                        //     The computer is about to enter a suspended state.
                        case PowerBroadcastStatus.Suspend:
                            StopApp();
                            return true;
                        default:
                            throw new ArgumentOutOfRangeException("powerStatus");
                    }
                }
            );
        }
    }
}
