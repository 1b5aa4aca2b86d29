using System.Timers;

namespace ZaldeVel
{
    public class DiagnosticTimer : Timer, ITimer
    {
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
