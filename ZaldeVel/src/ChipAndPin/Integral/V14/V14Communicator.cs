/*
 * Runs one sale through the Guardian V14 client and reports the result over IPC, on its own STA
 * thread. DoPayment returns at once. The worker thread passes the till and transaction records by
 * reference, maps and serializes the transaction record, and sends the response for the callback
 * id. TransactionInProgress stays true while the payment runs. V14ReceiptListener waits for it to
 * clear before reading Amount, TillInfo and TransactionInfo for receipts.
 */
using System;
using System.Reflection;
using Integral.Library.GuardianClient;
using BelvoTia.Common.Data;
using Sellaro.Common.ChipAndPin;
using Sellaro.IPC;
using Sellaro.IPC.Messages;
using Sellaro.BelvoTia.Library.ApiSerialization;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Payments.Integral;
using ZaldeVel.ChipAndPin.Interface;
using ILog = log4net.ILog;

namespace ZaldeVel.ChipAndPin.Integral.V14
{
    internal class V14Communicator : ICommunicator
    {
        internal static readonly string SoftwareVersionInformation = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        internal Money Amount { get; private set; }
        /// <summary>
        /// Backing fields are needed because Process takes these records by ref.
        /// </summary>
        private TillInformation _tillInfo;
        private TransactionInfo _transactionInfo;

        internal TillInformation TillInfo
        {
            get { return _tillInfo; }
            private set { _tillInfo = value; }
        }

        internal TransactionInfo TransactionInfo
        {
            get { return _transactionInfo; }
            private set { _transactionInfo = value; }
        }

        private readonly IIpcMessageSender _service;
        private readonly ILog _log;
        public TransactionHook.TRANSACTIONHOOK_TRANSACTIONTYPE TransactionType { get; private set; }
        /// <summary>
        /// Set and cleared on the worker thread. V14ReceiptListener polls it to hold back receipts
        /// while a payment runs.
        /// </summary>
        public bool TransactionInProgress { get; private set; }

        public DateTime TransactionDateTime { get; private set; }

        public V14Communicator(IIpcMessageSender service, ILog log, Settings settings)
        {
            TransactionInfo = new TransactionInfo();
            PopulateTillInfo(settings);
            _service = service;
            _log = log;
        }

        private void PopulateTillInfo(Settings settings)
        {
            // A null address leaves only an empty first line, and any lines past the third are
            // dropped. For example "A\nB\nC\nD" sets lines A, B and C.
            var addressLines = settings.Address?.Split('\n') ?? new[] {string.Empty};
            TillInfo = new TillInformation()
            {
                MerchantName = settings.MerchantName ?? string.Empty,
                Address1 = addressLines[0],
            };
            if (addressLines.Length > 1)
            {
                TillInfo.Address2 = addressLines[1];
                if (addressLines.Length > 2) TillInfo.Address3 = addressLines[2];
            }
        }

        public void DoPayment(Money amount, string transactionCode, Guid callback, bool customerNotPresent)
        {
            // Each call starts a new STA thread, so DoPayment returns before the payment finishes.
            // The outcome arrives only through the response message.
            var thread = new System.Threading.Thread(() =>
            {
                ProcessPaymentAndSendResponse(amount, transactionCode, callback);
            })
            {
                ApartmentState = System.Threading.ApartmentState.STA
            };
            thread.Start();
        }

        private void ProcessPaymentAndSendResponse(Money amount, string transactionCode, Guid callback)
        {
            try
            {
                _log.Info("Processing Payment (V14)");
                Amount = amount;
                var trans = new TransactionHook();
                _log.Info("new transaction created");
                TransactionType = TransactionHook.TRANSACTIONHOOK_TRANSACTIONTYPE.Sale;
                TransactionDateTime = DateTime.Now;
                // Raised before Process, so the receipt listener skips its polls until the record
                // has been filled and mapped.
                TransactionInProgress = true;
                _log.Info("transaction in progress");
                // The amount goes to the terminal as an int of TinyValue, and the return flag is
                // only logged.
                var retval = trans.Process(TransactionType, (int)amount.TinyValue, transactionCode, ref _tillInfo, ref _transactionInfo);
                _log.Info($"Payment processed, flag = {retval}");
                var integralTransactionInfo = TransactionInfoMapper.Map(TransactionInfo);
                // Cleared only after mapping. The catch block clears it too, so a failed payment
                // does not hold back receipts indefinitely.
                TransactionInProgress = false;
                var result = IntegralTerminalResultFactory.Create(integralTransactionInfo, _log);
                var serializedResult = IntegralTerminalResultSerializator.Serialize(result);
                _service.Send(new ChipAndPinResponseMessage(callback, ChipAndPinResponseStatus.Ok, ChipAndPinProvider.Integral, serializedResult, SoftwareVersionInformation));
            }
            catch (Exception e)
            {
                TransactionInProgress = false;
                _log.Error(e);
                _service.Send(new ChipAndPinResponseMessage(callback, ChipAndPinResponseStatus.Error));
            }
        }
    }
}
