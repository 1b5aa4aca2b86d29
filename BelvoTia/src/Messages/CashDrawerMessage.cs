/*
 * Asks the app to act on a named cash drawer, either opening it or querying its status.
 */
namespace BelvoTia.Messages
{
    public class CashDrawerMessage : ISellaroToAppMessage
    {
        public enum CashDrawerTypes : int
        {
            OpenDrawer = 0,
            GetDrawerStatus = 1
        }

        public CashDrawerTypes CashDrawerType { get; set; }
        public string CashDrawerName { get; set; }
    }
}
