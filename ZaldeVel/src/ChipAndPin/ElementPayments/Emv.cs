/*
 * EMV chip data from a sale reply, with lookup of individual tags by key.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class Emv
    {
        public string ApplicationIdentifier { get; set; }
        public string ApplicationLabel { get; set; }
        public string ApplicationPreferredName { get; set; }
        public string ApplicationTransactionCounter { get; set; }
        public string Cryptogram { get; set; }
        public string IssuerCodeTableIndex { get; set; }
        public bool PinBypassed { get; set; }
        public IEnumerable<Tag> Tags { get; set; }

        /// <summary>
        /// Returns null when Tags is null or no tag has the key; SingleOrDefault throws if two tags
        /// share it.
        /// </summary>
        public string GetTagValue(string key)
        {
            Tag tag = Tags?.SingleOrDefault(t => t.Key == key);
            return tag?.Value;
        }
    }
}
