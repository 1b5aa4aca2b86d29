/*
 * Contract for a repeating interval that raises IntervalElapsed until stopped.
 */
using System;

namespace BelvoTia.Scheduling
{
    public interface IScheduler
    {
        void Start(TimeSpan interval);
        void Stop();
        event EventHandler IntervalElapsed;
    }
}
