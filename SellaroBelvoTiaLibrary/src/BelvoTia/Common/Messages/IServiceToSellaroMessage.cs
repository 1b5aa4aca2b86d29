using System;

namespace BelvoTia.Common.Messages
{
    /// <summary>
    /// Every message sent to the cloud names the installation and proves it with its secret.
    /// </summary>
    public interface IServiceToSellaroMessage
    {
        string AppId { get; set; }
        string AuthSecret { get; set; }
        int AppBlobId { get; set; }
        Version AppVersion { get; set; }
    }
}
