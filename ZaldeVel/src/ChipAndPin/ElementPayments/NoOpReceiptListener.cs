/*
 * Receipt listener for Element with nothing to release on Dispose.
 */
using ZaldeVel.ChipAndPin.Interface;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class NoOpReceiptListener : IReceiptListener
    {
        public void Dispose()
        {
        }
    }
}
