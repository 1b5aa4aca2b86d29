/*
 * GUI-to-service print request carrying a raw receipt string, a chip and pin provider, a target
 * printer Guid and the app identity. ConvertToAppToSellaroMessage copies all eight properties into
 * the same-named common-library message.
 */
using System;
using BelvoTia.Common.Messages;
using Sellaro.Common.ChipAndPin;
using Sellaro.IPC.Messages;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public class PrintRecieptMessage : GuiToServiceMessage
    {
        public Guid Printer { get; set; }

        /// <summary>
        /// Not nullable, unlike the provider on ChipAndPinResponseMessage. An unset value therefore
        /// reads as the enum's zero member rather than as absent.
        /// </summary>
        public ChipAndPinProvider Provider { get; set; }

        public string RawReceipt { get; set; }

        public string SoftwareVersionInformation { get; set; }

        public override void Accept(IGuiToServiceMessageVisitor visitor)
        {
            visitor.Visit(this);
        }

        public string AppId { get; set; }

        public string AuthSecret { get; set; }

        public int AppBlobId { get; set; }

        public Version AppVersion { get; set; }

        public IServiceToSellaroMessage ConvertToAppToSellaroMessage()
        {
            return new global::BelvoTia.Common.Messages.PrintRecieptMessage
            {
                AppBlobId = AppBlobId,
                AppId = AppId,
                AppVersion = AppVersion,
                AuthSecret = AuthSecret,
                Printer = Printer,
                Provider = Provider,
                SoftwareVersionInformation = SoftwareVersionInformation,
                RawReceipt = RawReceipt
            };
        }
    }
}
