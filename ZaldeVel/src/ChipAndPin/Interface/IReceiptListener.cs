using System;

namespace ZaldeVel.ChipAndPin.Interface
{
    /// <summary>
    /// Watches a provider's terminal for receipts and sends each to the service; disposing it
    /// stops the watching.
    /// </summary>
    public interface IReceiptListener : IDisposable
    {
    }
}
