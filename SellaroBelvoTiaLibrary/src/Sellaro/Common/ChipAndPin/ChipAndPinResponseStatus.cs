/*
 * Outcome codes for a chip and pin request, from success to errors.
 */
namespace Sellaro.Common.ChipAndPin
{
    public enum ChipAndPinResponseStatus
    {
        Success,
        Ok,
        Error,
        ServiceError,
        NotConfigured,
        DeviceCommunicationError
    }
}
