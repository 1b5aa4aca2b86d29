/*
 * Captured signature bytes with their format and status from a reply.
 */
namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class Signature
    {
        public byte[] Data { get; set; }
        public SignatureFormat Format { get; set; }
        public SignatureStatusCode StatusCode { get; set; }
    }
}
