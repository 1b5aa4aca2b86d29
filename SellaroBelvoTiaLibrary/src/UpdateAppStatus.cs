/*
 * States of an update check and install, from checking through to success or failure.
 */
namespace Sellaro.BelvoTia.Library
{
    public enum UpdateAppStatus
    {
        CheckingForUpdates,
        UpdateNotAvailable,
        ErrorCheckingForUpdates,
        InstallingAvailableUpdate,
        UpdateSuccessful,
        UpdateFailed
    }
}
