using System;
using System.Runtime.InteropServices;
using BelvoTia.Common.Data.CashDrawers;

namespace BelvoTia.CashDrawers
{
    /// <summary>
    /// One cash drawer port (0 to 7) of the till, driven through the drawer's native driver.
    /// </summary>
    public class MSCashDrawer
    {
        [DllImport("MSCashDrawer", EntryPoint = "MSCashDrawer_Open")]
        private static extern int Open(byte id);

        [DllImport("MSCashDrawer", EntryPoint = "MSCashDrawer_GetStatus")]
        private static extern int GetStatus(byte id);

        public MSCashDrawer(byte id)
        {
            ID = id;
        }

        public byte ID { get; }

        /// <summary>
        /// Throws when the driver reports that the drawer did not open.
        /// </summary>
        public void OpenDrawer()
        {
            if (Open(ID) == 0)
            {
                throw new InvalidOperationException($"Cash drawer {ID} did not open");
            }
        }

        /// <summary>
        /// The driver answers 0 for no drawer, 1 for open and 2 for closed.
        /// </summary>
        public CashDrawerStatus GetDrawerStatus()
        {
            return (CashDrawerStatus)GetStatus(ID);
        }
    }
}
