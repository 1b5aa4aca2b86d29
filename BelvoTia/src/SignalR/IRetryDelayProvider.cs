/*
 * Contract that gives the delay to wait before a given retry attempt.
 */
using System;

namespace BelvoTia.SignalR
{
    public interface IRetryDelayProvider
    {
        TimeSpan ExponentialBackoff(int retryAttempt);
    }
}
