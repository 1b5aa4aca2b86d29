/*
 * Timer contract shaped like System.Timers.Timer, raising its Elapsed event.
 */
namespace BelvoTia.Utilities
{
	public interface ITimer
	{
		double Interval { get; set; }
		void Start();
		void Stop();
		event System.Timers.ElapsedEventHandler Elapsed;
	}
}
