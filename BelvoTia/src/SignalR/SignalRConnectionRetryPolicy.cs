/*
 * Reconnect policy that always waits 5 seconds and never returns null, so it never stops retrying.
 */
using System;
using Microsoft.AspNetCore.SignalR.Client;

namespace BelvoTia.SignalR
{
    public class SignalRConnectionRetryPolicy : IRetryPolicy
    {
        public TimeSpan? NextRetryDelay(RetryContext retryContext)
        {
            return TimeSpan.FromSeconds(5);
        }
    }
}
