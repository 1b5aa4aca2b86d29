/*
 * Raises IntervalElapsed repeatedly at a fixed interval, using a System.Timers.Timer created by
 * Start and halted by Stop.
 */
using System;
using System.Timers;

namespace BelvoTia.Scheduling
{
    public class Scheduler : IScheduler
    {
        private Timer _pingTimer;

        public void Start(TimeSpan interval)
        {
            _pingTimer = new Timer
            {
                Interval = interval.TotalMilliseconds
            };
            _pingTimer.Elapsed += OnIntervalElapsed;
            // AutoReset makes the timer fire on every interval instead of only once.
            _pingTimer.AutoReset = true;
            _pingTimer.Enabled = true;
        }

        private void OnIntervalElapsed(object sender, ElapsedEventArgs e)
        {
            IntervalElapsed?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            // If Stop is called before any Start, there is no timer to stop, so it just returns.
            if (_pingTimer == null)
            {
                return;
            }

            _pingTimer.Stop();
            _pingTimer.Enabled = false;
            _pingTimer.Dispose();
        }

        public event EventHandler IntervalElapsed;
    }
}
