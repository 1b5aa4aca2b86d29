/*
 * Holds the triPOS connection and receipt settings, all fixed once by the constructor, and
 * compares two instances field by field through SameAs.
 */
using System;
using ZaldeVel.ChipAndPin.Interface;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    /// <summary>
    /// Where the local triPOS service is and what the receipts carry; two settings match only when
    /// every field does.
    /// </summary>
    public class Settings : ISettings
    {
        /// <summary>
        /// No argument is checked, so nulls and empty strings are stored exactly as given.
        /// </summary>
        public Settings(string elementConfigPath, int elementApiPort, string elementLaneId, string merchantName,
            string merchantAddress, Guid printerId)
        {
            ElementConfigPath = elementConfigPath;
            ElementApiPort = elementApiPort;
            ElementLaneId = elementLaneId;
            MerchantName = merchantName;
            MerchantAddress = merchantAddress;
            PrinterId = printerId;
        }

        public string ElementConfigPath { get; }
        public int ElementApiPort { get; }
        public string ElementLaneId { get; }
        public string MerchantName { get; }
        public string MerchantAddress { get; }
        public Guid PrinterId { get; }

        /// <summary>
        /// Any ISettings of another class, or null, is never the same; strings compare by value
        /// with ==, so two null names match, but a null and an empty name don't.
        /// </summary>
        public bool SameAs(ISettings other)
        {
            return other is Settings settings
                   && ElementConfigPath == settings.ElementConfigPath
                   && ElementApiPort == settings.ElementApiPort
                   && ElementLaneId == settings.ElementLaneId
                   && MerchantName == settings.MerchantName
                   && MerchantAddress == settings.MerchantAddress
                   && PrinterId == settings.PrinterId;
        }
    }
}
