/*
 * Computes exponential retry delays with an upper limit.
 */
using System;

namespace BelvoTia.SignalR
{
    public class RetryDelayProvider : IRetryDelayProvider
    {
        private const int MaxDelayMilliseconds = 120000;

        public TimeSpan ExponentialBackoff(int retryAttempt)
        {
            // The delay is 100 ms times 2 to the power of the attempt, capped at 120000 ms.
            // Attempt 3 gives 800 ms, and attempt 11 gives 120000 ms.
            var delayMilliseconds = Math.Pow(2, retryAttempt) * 100;
            return TimeSpan.FromMilliseconds(delayMilliseconds > MaxDelayMilliseconds ? MaxDelayMilliseconds : delayMilliseconds);
        }
    }
}
