/*
 * Holds the Integral options taken from a chip-and-pin request: the printer, merchant name and
 * address, and whether to use the V14 client.
 */
using System;
using ZaldeVel.ChipAndPin.Interface;

namespace ZaldeVel.ChipAndPin.Integral
{
    public class Settings : ISettings
    {
        internal Guid PrinterId { get; }
        internal string MerchantName { get; }
        internal string Address { get; }
        public bool GuardianV14 { get; }

        public Settings(Guid printerId, string merchantName, string address, bool guardianV14)
        {
            Address = address;
            GuardianV14 = guardianV14;
            MerchantName = merchantName;
            PrinterId = printerId;
        }

        /// <summary>
        /// Two settings match only when both are Integral Settings with the same printer id. Name,
        /// address and the V14 flag are not compared, and null or another type gives false.
        /// </summary>
        public bool SameAs(ISettings other)
        {
            var result = false;
            var settings = other as Settings;
            if (settings != null)
            {
                result = PrinterId == settings.PrinterId;
            }

            return result;
        }
    }
}
