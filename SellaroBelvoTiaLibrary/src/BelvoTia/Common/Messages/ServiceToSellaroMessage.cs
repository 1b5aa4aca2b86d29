/*
 * Plain settable base for messages to the cloud; AppV2ApiClient.Send fills all four fields before
 * posting.
 */
using System;

namespace BelvoTia.Common.Messages
{
    public abstract class ServiceToSellaroMessage : IServiceToSellaroMessage
    {
        public string AppId { get; set; }
        public string AuthSecret { get; set; }
        public int AppBlobId { get; set; }
        public Version AppVersion { get; set; }
    }
}
