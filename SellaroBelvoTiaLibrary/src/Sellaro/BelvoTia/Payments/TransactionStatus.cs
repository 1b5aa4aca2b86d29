namespace Sellaro.BelvoTia.Payments
{
    /// <summary>
    /// The outcome of a card payment as the cloud records it; Faulted is a reply that names no
    /// known outcome.
    /// </summary>
    public enum TransactionStatus
    {
        Faulted,
        Success,
        Approved,
        Declined,
        Cancelled,
        Timeout,
        CardRemoved
    }
}
