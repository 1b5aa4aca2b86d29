using System.Timers;


namespace ZaldeVel
{
    public class DiagnosticTimer : Timer, ITimer
    {
        /// <summary>
        /// Elapsed comes on the window thread that makes the timer: the diagnosis it starts shows a
        /// balloon, which Mono draws only from that thread.
        /// </summary>
        public DiagnosticTimer()
        {
            var windowThread = new System.Windows.Forms.Control();
            _ = windowThread.Handle;
            SynchronizingObject = windowThread;
        }

        public new double Interval
        {
            get { return base.Interval; }
            set { base.Interval = value; }
        }

        public new event ElapsedEventHandler Elapsed
        {
            add { base.Elapsed += value; }
            remove { base.Elapsed -= value; }
        }

        public void Start()
        {
            base.Start();
        }

        public void Stop()
        {
            base.Stop();
        }
    }
}
