using System.Timers;

namespace BelvoTia.Utilities
{
    /// <summary>
    /// System.Timer implementation, wrapped in an interface to use dependency injection and allow unit testing.
    /// </summary>
    public class TimerImplementation : Timer, ITimer
    {
        /// <summary>
        /// These are explicit interface members, so callers using the ITimer interface still reach
        /// the System.Timers.Timer behaviour.
        /// </summary>
        void ITimer.Start()
        {
            base.Start();
        }

        void ITimer.Stop()
        {
            base.Stop();
        }

        double ITimer.Interval { get => base.Interval; set => base.Interval = value; }

        event ElapsedEventHandler ITimer.Elapsed 
        {
            add => base.Elapsed += value;
            remove => base.Elapsed -= value;
        }
    }
}
