/*
 * Timer abstraction with start, stop, an interval and the System.Timers elapsed event.
 */
using System;

namespace ZaldeVel
{
	public interface ITimer
	{
		void Start();
		void Stop();
		Double Interval { get; set; }
		event System.Timers.ElapsedEventHandler Elapsed;
	}
}
