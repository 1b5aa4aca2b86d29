/*
 * Host response code and message from the _processor part of a reply.
 */
namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class Processor
    {
        public string HostResponseCode { get; set; }
        public string HostResponseMessage { get; set; }
    }
}
