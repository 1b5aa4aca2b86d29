/*
 * The service-side form of a card payment's outcome. The GUI message of the same name builds it
 * with the full constructor, then fills AppId, AuthSecret, AppBlobId and AppVersion through an
 * object initializer.
 */
using System;
using Sellaro.Common.ChipAndPin;

namespace BelvoTia.Common.Messages
{
    /// <summary>
    /// The outcome of a card payment; TerminalResponse is the provider's own reply.
    /// </summary>
    public class ChipAndPinResponseMessage : ServiceToSellaroMessage
    {
        /// <summary>
        /// Chains to the short constructor first, so Callback and Status are set before the
        /// terminal fields.
        /// </summary>
        public ChipAndPinResponseMessage(Guid callback, ChipAndPinResponseStatus status, ChipAndPinProvider? provider,
            string terminalResponse, string softwareVersionInformation) : this(callback, status)
        {
            Provider = provider;
            TerminalResponse = terminalResponse;
            SoftwareVersionInformation = softwareVersionInformation;
        }

        /// <summary>
        /// Leaves Provider, TerminalResponse and SoftwareVersionInformation null.
        /// </summary>
        public ChipAndPinResponseMessage(Guid callback, ChipAndPinResponseStatus status)
        {
            Callback = callback;
            Status = status;
        }

        public Guid Callback { get; }
        public ChipAndPinResponseStatus Status { get; }
        public ChipAndPinProvider? Provider { get; }
        public string TerminalResponse { get; }
        public string SoftwareVersionInformation { get; }
    }
}
