/*
 * GUI-to-service request to open the app's main form. It holds only the app identity and
 * credentials, which it converts into an AuthenticateAndOpenGuiMessage for the Sellaro side.
 */
using System;
using BelvoTia.Common.Messages;
using Sellaro.IPC.Messages;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public class OpenAppGuiMainFormMessage : GuiToServiceMessage
    {
        public string AppId { get; set; }

        public string AuthSecret { get; set; }

        public int AppBlobId { get; set; }

        public Version AppVersion { get; set; }

        public override void Accept(IGuiToServiceMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
        
        /// <summary>
        /// Copies all four identity properties unchanged; nothing is checked here.
        /// </summary>
        public IServiceToSellaroMessage ConvertToAppToSellaroMessage()
        {
            return new AuthenticateAndOpenGuiMessage
            {
                AppId = AppId,
                AppBlobId = AppBlobId,
                AppVersion = AppVersion,
                AuthSecret = AuthSecret
            };
        }
    }
}
