/*
 * Runs one sale on an Integral terminal through COM objects and reports the result over IPC. The
 * constructor creates the till and transaction records. DoPayment passes them by reference to the
 * terminal, maps the transaction record, serializes the result and sends it under the caller's
 * callback id. Amount, TransactionType, TransactionDateTime, TillInfo and TransactionInfo stay on
 * the instance after the call, and the paired ReceiptListener reads them when it builds receipts.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using IntegralCcAddin;
using BelvoTia.Common.Data;
using Sellaro.Common.ChipAndPin;
using Sellaro.IPC;
using Sellaro.IPC.Messages;
using Sellaro.BelvoTia.Library.ApiSerialization;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.BelvoTia.Payments.Integral;
using ZaldeVel.ChipAndPin.Interface;
using ILog = log4net.ILog;

namespace ZaldeVel.ChipAndPin.Integral
{
    internal class Communicator : ICommunicator
    {
        /// <summary>
        /// Version of the running assembly. It goes into every Ok response here, and both receipt
        /// listeners read it for their print messages.
        /// </summary>
        internal static readonly string SoftwareVersionInformation = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        internal Money Amount { get; private set; }
        /// <summary>
        /// Backing fields are needed because Process3 takes these records by ref, and a property
        /// cannot be passed that way.
        /// </summary>
        private TTillInformation _tillInfo;
        private TTransactionInfo _transactionInfo;

        internal TTillInformation TillInfo
        {
            get { return _tillInfo; }
            private set { _tillInfo = value; }
        }

        internal TTransactionInfo TransactionInfo
        {
            get { return _transactionInfo; }
            private set { _transactionInfo = value; }
        }

        private readonly IIpcMessageSender _service;
        private readonly ILog _log;
        public INTEGRAL_TRANSACTIONTYPE TransactionType { get; private set; }

        public DateTime TransactionDateTime { get; private set; }

        public Communicator(IIpcMessageSender service, ILog log, Settings settings)
        {
            // Creates the COM transaction record from a fixed CLSID. DoPayment then hands it to
            // Process3 by reference.
            TransactionInfo = (TTransactionInfo)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("E9EA1F77-E10D-4C74-801A-6BFE4EF78560")));
            PopulateTillInfo(settings);
            _service = service;
            _log = log;
        }

        private void PopulateTillInfo(Settings settings)
        {
            var addressLines = settings.Address?.Split('\n') ?? new[] {string.Empty};
            TillInfo = (TTillInformation)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("BCA11692-E8C6-462D-B2D2-87BD9539A979")));
            TillInfo.strMerchantName = settings.MerchantName ?? string.Empty;
            TillInfo.strAddressLine1 = addressLines[0];
            if (addressLines.Length > 1)
            {
                TillInfo.strAddressLine2 = addressLines[1];
                if (addressLines.Length > 2) TillInfo.strAddressLine3 = addressLines[2];
            }
        }

        public void DoPayment(Money amount, string transactionCode, Guid callback, bool customerNotPresent)
        {
            try
            {
                _log.Info("Processing payment (Integral)");
                Amount = amount;
                var trans = (TTransactionHook) Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("D5211A84-3078-4CBF-B6CC-0630FB7493C2")));
                _log.Info("new transaction created");
                TransactionType = INTEGRAL_TRANSACTIONTYPE.INT_TT_SALE;
                // Stamped before processing starts. The receipt listener treats a change in this
                // time as a new payment and restarts its receipt count.
                TransactionDateTime = DateTime.Now;
                // The amount is passed as an int of TinyValue, and the records go by ref so the
                // call can update them. The return flag is only logged; the response is built from
                // the mapped transaction record.
                var retval = trans.Process3(TransactionType, (int)amount.TinyValue, transactionCode, ref _tillInfo, ref _transactionInfo);
                var integralTransactionInfo = TransactionInfoMapper.Map(TransactionInfo);
                _log.Info($"Payment processed flag = {retval}");
                var result = IntegralTerminalResultFactory.Create(integralTransactionInfo, _log);
                var serializedResult = IntegralTerminalResultSerializator.Serialize(result);
                _service.Send(new ChipAndPinResponseMessage(callback, ChipAndPinResponseStatus.Ok, ChipAndPinProvider.Integral, serializedResult, SoftwareVersionInformation));
            }
            catch (Exception e)
            {
                // Any failure, including COM creation, is logged and answered with an Error
                // response on the same callback.
                _log.Error(e);
                _service.Send(new ChipAndPinResponseMessage(callback, ChipAndPinResponseStatus.Error));
            }
        }
    }
}
