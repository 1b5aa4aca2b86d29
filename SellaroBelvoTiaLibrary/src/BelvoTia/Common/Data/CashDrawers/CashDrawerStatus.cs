/*
 * Order matters: MSCashDrawer casts driver codes 0, 1 and 2 straight onto it.
 */
namespace BelvoTia.Common.Data.CashDrawers
{
    public enum CashDrawerStatus
    {
        NoDrawer,
        Open,
        Closed
    }
}
