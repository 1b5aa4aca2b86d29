/*
 * Carries out one Element card sale and reports it back over IPC. DoPayment builds a request from
 * the amount, callback and customer-presence flag, sends it through the Element client and blocks
 * for the reply. The reply is mapped to a payment result, serialized to JSON and sent as a Success
 * message. It is then handed to the merchant receipt processor and after that the customer one.
 * Any exception on that path is logged, answered with a ServiceError message for the same
 * callback, and rethrown.
 */
using System;
using BelvoTia.Common.Data;
using Sellaro.Common.ChipAndPin;
using Sellaro.IPC;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Payments.ElementPayments;
using ZaldeVel.ChipAndPin.Interface;
using ISettings = ZaldeVel.ChipAndPin.Interface.ISettings;
using Newtonsoft.Json;
using log4net;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class Communicator : ICommunicator
    {
        private readonly IIpcMessageSender _messageSender;
        private readonly IElementClient _elementClient;
        private readonly IMap<ElementPaymentsResponse, ElementPaymentsPaymentResult> _chipAndPinResponseMap;
        

        private readonly ILog _log;
        private readonly Settings _settings;
        private readonly IReceiptProcessor _customerReceiptProcessor;
        private readonly IReceiptProcessor _merchantReceiptProcessor;

        public Communicator(
            IIpcMessageSender messageSender,
            IElementClient elementClient,
            IMap<ElementPaymentsResponse, ElementPaymentsPaymentResult> chipAndPinResponseMap,
            ILog log,
            ISettings settings,
            IReceiptProcessor merchantReceiptProcessor,
            IReceiptProcessor customerReceiptProcessor)
        {
            _messageSender = messageSender ?? throw new ArgumentNullException(nameof(messageSender));
            _elementClient = elementClient ?? throw new ArgumentNullException(nameof(elementClient));
            _chipAndPinResponseMap = chipAndPinResponseMap ?? throw new ArgumentNullException(nameof(chipAndPinResponseMap));
            _customerReceiptProcessor = customerReceiptProcessor ?? throw new ArgumentNullException(nameof(customerReceiptProcessor));
            _merchantReceiptProcessor = merchantReceiptProcessor ?? throw new ArgumentNullException(nameof(merchantReceiptProcessor));

            _log = log;
            // Kept only when settings is the Element Settings type, since PopulateRequest reads
            // the lane id from it.
            _settings = settings as Settings;
        }

        public void DoPayment(Money amount, string transactionCode, Guid callback, bool customerNotPresent)
        {
            try
            {
                SendRequestToElement(amount, callback, customerNotPresent);
            }
            catch (Exception ex)
            {
                _log.Error(ex);

                ChipAndPinResponseMessage responseMessage = new ChipAndPinResponseMessage(
                    callback,
                    ChipAndPinResponseStatus.ServiceError
                );
                _messageSender.Send(responseMessage);

                // The GUI has already been told of the failure, but the exception still propagates
                // to the caller.
                throw;
            }
        }

        private void SendRequestToElement(Money amount, Guid callback, bool customerNotPresent)
        {
            ElementPaymentsRequest request = PopulateRequest(amount, callback, customerNotPresent);

            // Blocking on Result means a failure inside Sale arrives wrapped in an
            // AggregateException; that includes the ElementPaymentException thrown for a
            // non-success HTTP status.
            ElementPaymentsResponse response = _elementClient.Sale(request, callback).Result;

            ElementPaymentsPaymentResult result = _chipAndPinResponseMap.Map(response);
            // The callback is copied onto the result so the JSON payload names the request it
            // answers.
            result.Callback = callback.ToString();
            
            string jsonResponse = JsonConvert.SerializeObject(result);

            // Success here means a reply was received; whether the card was approved is carried
            // inside the mapped result.
            var message = new ChipAndPinResponseMessage(callback, ChipAndPinResponseStatus.Success, ChipAndPinProvider.Element,
                jsonResponse, _elementClient.ApiVersion);
            _messageSender.Send(message);

            // The merchant copy is sent before the customer copy, and both are built from the raw
            // response, not the mapped result.
            _merchantReceiptProcessor.Process(response);
            _customerReceiptProcessor.Process(response);

            // A Faulted result has already gone out in a Success message carrying that status, so
            // it is only logged here.
            if (result.Status == Sellaro.BelvoTia.Payments.TransactionStatus.Faulted)
            {
                //don't need to schedule a retry so only log error rather than throw exception.
                _log.Error($"Element Payment - Provider Error - StatusCode: {result.StatusCode}");
            }
        }

        private ElementPaymentsRequest PopulateRequest(Money amount, Guid callback, bool customerNotPresent)
        {
            var request = new ElementPaymentsRequest
            {
                LaneId = _settings.ElementLaneId,
                TransactionAmount = amount.ToStringWithoutCurrencySymbol(),
                TicketNumber = GenerateTicketNumber(callback)
            };

            PopulateRequestForCustomerPresence(request, customerNotPresent);

            return request;
        }

        private void PopulateRequestForCustomerPresence(ElementPaymentsRequest elementPaymentRequest, bool customerNotPresent)
        {
            // A customer-not-present sale both marks the cardholder absent and asks Element to
            // invoke manual entry; a present sale turns manual entry off.
            elementPaymentRequest.CardHolderPresentCode = customerNotPresent
                ? CardHolderPresentCode.NotPresent
                : CardHolderPresentCode.Present;
            elementPaymentRequest.InvokeManualEntry = customerNotPresent;
        }

        //Matches the length that Element expects for TicketNumber
        private string GenerateTicketNumber(Guid callback)
        {
            // A GUID string in its default form is 36 characters, so this keeps the last six hex
            // digits: 3f2504e0-4f89-11d3-9a0c-0305e82c3301 gives 2c3301.
            string callbackString = callback.ToString();
            return callbackString.Substring(callbackString.Length - 6, 6);
        }
    }
}
