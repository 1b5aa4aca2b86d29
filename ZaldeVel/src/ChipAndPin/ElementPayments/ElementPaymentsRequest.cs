/*
 * Sale request body that ElementClient serializes to JSON and posts to TriPos; Communicator fills
 * every field.
 */
namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class ElementPaymentsRequest
    {
        public string LaneId { get; set; }
        public string TransactionAmount { get; set; }
        public CardHolderPresentCode CardHolderPresentCode { get; set; }
        public bool InvokeManualEntry { get; set; }
        public string TicketNumber { get; set; }
    }
}
