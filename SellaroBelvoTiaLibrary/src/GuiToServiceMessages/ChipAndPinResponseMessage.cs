/*
 * GUI-side chip and pin response that travels to the service through the visitor. There it can be
 * converted into the BelvoTia.Common message of the same name. Callback, status and terminal
 * details are fixed by the constructors. The four app identity properties are settable and are
 * copied across on conversion.
 */
using System;
using BelvoTia.Common.Messages;
using Sellaro.Common.ChipAndPin;
using Sellaro.IPC.Messages;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public class ChipAndPinResponseMessage : GuiToServiceMessage
    {
        private readonly Guid _callback;

        private readonly ChipAndPinProvider? _provider;

        private readonly string _softwareVersionInformation;

        private readonly ChipAndPinResponseStatus _status;

        private readonly string _terminalResponse;

        /// <summary>
        /// Chains to the short constructor for callback and status, then fills in provider,
        /// terminal response and software version.
        /// </summary>
        public ChipAndPinResponseMessage(
            Guid callback,
            ChipAndPinResponseStatus status,
            ChipAndPinProvider? provider,
            string terminalResponse,
            string softwareVersionInformation) : this(callback, status)
        {
            _provider = provider;
            _softwareVersionInformation = softwareVersionInformation;
            _terminalResponse = terminalResponse;
        }

        /// <summary>
        /// The short form leaves the provider null and both strings null.
        /// </summary>
        public ChipAndPinResponseMessage(Guid callback, ChipAndPinResponseStatus status)
        {
            _callback = callback;
            _status = status;
        }

        public Guid Callback => _callback;

        public ChipAndPinProvider? Provider => _provider;

        public string SoftwareVersionInformation => _softwareVersionInformation;

        public ChipAndPinResponseStatus Status => _status;

        public string TerminalResponse => _terminalResponse;

        public string AppId { get; set; }

        public string AuthSecret { get; set; }

        public int AppBlobId { get; set; }

        public Version AppVersion { get; set; }

        public override void Accept(IGuiToServiceMessageVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Passes the same five values to the common-library constructor and copies AppBlobId,
        /// AppId, AppVersion and AuthSecret. Nothing is validated, so unset properties arrive as
        /// null or zero, and AppVersion is shared by reference.
        /// </summary>
        public IServiceToSellaroMessage ConvertToAppToSellaroMessage()
        {
            return new global::BelvoTia.Common.Messages.ChipAndPinResponseMessage(
                Callback,
                Status,
                Provider,
                TerminalResponse,
                SoftwareVersionInformation)
                {
                    AppBlobId = AppBlobId,
                    AppId = AppId,
                    AppVersion = AppVersion,
                    AuthSecret = AuthSecret
            };
        }
    }
}
