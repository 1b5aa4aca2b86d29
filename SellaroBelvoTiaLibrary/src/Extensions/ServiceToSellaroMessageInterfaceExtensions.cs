/*
 * Builds one-line log text for an HTTP POST of a service-to-Sellaro message. The text gives the
 * message type name and the request URI, and adds the status for chip and pin responses.
 */
using System.Net;
using BelvoTia.Common.Messages;

namespace Sellaro.BelvoTia.Library.Extensions
{
    public static class ServiceToSellaroMessageInterfaceExtensions
    {
        public static string LogSummaryForHttpRequest(this IServiceToSellaroMessage message, WebRequest request)
        {
            // Only chip and pin responses take the longer form; every other message type gets the
            // generic text.
            if (message is ChipAndPinResponseMessage chipAndPinResponseMessage)
                return ChipAndPinResponseMessageLogSummary(chipAndPinResponseMessage, request);
            return GenericLogSummary(message, request);
        }

        private static string ChipAndPinResponseMessageLogSummary(ChipAndPinResponseMessage message, WebRequest request)
        {
            return $"{GenericLogSummary(message, request)} Chip And Pin Response Status: {message.Status}";
        }

        private static string GenericLogSummary(IServiceToSellaroMessage message, WebRequest request)
        {
            // A null RequestUri leaves the target blank in the text instead of throwing.
            return $"POSTing {message.GetType().Name} to {request.RequestUri?.AbsoluteUri}";
        }
    }
}
