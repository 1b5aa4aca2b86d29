/*
 * Polls an Integral COM receipt provider on a background thread and forwards each new receipt to
 * the service as a print message for the configured printer. Polling starts in the constructor and
 * ends only on Dispose, which joins the thread. Each message combines the receipt text with the
 * amount, till details and transaction record held by the Communicator, so receipts reflect the
 * payment it last ran. A counter shared by the class and the last transaction time decide which
 * receipt indexes still need sending.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IntegralCcAddin;
using BelvoTia.Common.ChipAndPin;
using Sellaro.IPC;
using Sellaro.IPC.Messages;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using ZaldeVel.ChipAndPin.Interface;
using ILog = log4net.ILog;

namespace ZaldeVel.ChipAndPin.Integral
{
    internal class ReceiptListener : IReceiptListener
    {
        /// <summary>
        /// Source of the amount, till and transaction fields for every receipt; they are read on
        /// the polling thread.
        /// </summary>
        private readonly Communicator _communicator;
        /// <summary>
        /// Pause in milliseconds after each poll, which allows about five polls a second at most.
        /// </summary>
        private const int ThreadWait = 200;
        /// <summary>
        /// Index of the next receipt to send. It is static, so all instances of this class share
        /// one counter.
        /// </summary>
        private static int _receiptCount;
        private readonly TReceiptProvider _receiptProvider;
        private readonly ILog _log;
        private volatile bool _quit;
        private Thread _thread;
        private bool _disposed;
        private readonly IIpcMessageSender _service;
        private readonly Guid _printer;
        /// <summary>
        /// Transaction time recorded when a receipt was last handled. A different time on the
        /// communicator resets the counter to 0.
        /// </summary>
        private DateTime _lastTransactionDateTime;

        internal ReceiptListener(Guid printer, IIpcMessageSender service, ILog log, Communicator communicator)
        {
            _log = log;
            _service = service;
            _printer = printer;
            _receiptProvider = (TReceiptProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72D280BC-220D-49C6-BA5A-5604946CA13A")));
            _communicator = communicator;
            // Start runs last, so the thread always sees the provider and the communicator already
            // set.
            Start();
        }

        private Thread NewReceiptListenerThread()
        {
            // Runs as a background thread, so it does not keep the process alive. Exceptions from
            // a poll are logged, and the loop continues until _quit is set.
            return new Thread(() =>
                {
                    while (!_quit)
                    {
                        try
                        {
                            CheckForReceipts();
                        }
                        catch (Exception e)
                        {
                            _log.Error(e);
                        }
                        // A failed poll waits too, so a terminal that keeps failing is not polled
                        // without a pause.
                        Thread.Sleep(ThreadWait);
                    }
                }) {IsBackground = true, Name = "PollForReceipts"};
        }

        private void Start()
        {
            _thread = NewReceiptListenerThread();
            _thread.Start();
        }

        private void Stop()
        {
            _log.Debug(GetType().Name + ".Stop()");
            _quit = true;
            // Join returns once the loop sees _quit. This can take the rest of the current poll
            // plus one 200 ms sleep.
            _thread.Join();

            _log.Debug(GetType().Name + ".Stop() complete.");
        }

        /// <summary>
        /// Receipt types sent with CustomerCopy set to true; every other type is sent with it
        /// false.
        /// </summary>
        private static readonly List<INTEGRAL_RECEIPTTYPE> CustomerReceipts = new List<INTEGRAL_RECEIPTTYPE>
        {
            INTEGRAL_RECEIPTTYPE.RECEIPTTYPE_CUSTOMERAUTHORISED,
            INTEGRAL_RECEIPTTYPE.RECEIPTTYPE_CUSTOMERCANCELLED,
            INTEGRAL_RECEIPTTYPE.RECEIPTTYPE_CUSTOMERDECLINED
        };

        private void CheckForReceipts()
        {
            var count = _receiptProvider.GetReceiptCount();

            // A new payment carries a new TransactionDateTime, so sending restarts at index 0 of
            // what the provider reports.
            if (_communicator.TransactionDateTime != _lastTransactionDateTime) _receiptCount = 0;

            // Sends every receipt added since the last poll. For example, with 1 already sent and
            // 3 reported, indexes 1 and 2 go out and the counter becomes 3. With no new receipts,
            // nothing changes. A receipt that fails to send is tried again at the next poll.
            for (var i = _receiptCount; i < count; i++)
            {
                // Recorded inside the loop, so the time is stored only when at least one receipt
                // is handled.
                _lastTransactionDateTime = _communicator.TransactionDateTime;
                var rawReceipt = _receiptProvider.GetReceiptText(i);

                var message = new PrintIntegralReceiptMessage
                {
                    Printer = _printer,
                    RawReceipt = rawReceipt,
                    SoftwareVersionInformation = Communicator.SoftwareVersionInformation,
                    Amount = (decimal)_communicator.Amount,
                    MerchantAddress = _communicator.TillInfo.strAddressLine1 + (_communicator.TillInfo.strAddressLine2 == null ? string.Empty : ", ") + _communicator.TillInfo.strAddressLine2 + (_communicator.TillInfo.strAddressLine3 == null ? string.Empty : ", ") + _communicator.TillInfo.strAddressLine3,
                    MerchantName = _communicator.TillInfo.strMerchantName,
                    CustomerCopy = CustomerReceipts.Contains(_receiptProvider.GetReceiptType(i)),
                    SignatureSlip = _receiptProvider.IsSignatureRequired(i),
                    TransactionDateTime = _communicator.TransactionDateTime,
                    TransactionType = _communicator.TransactionType.ToString()
                };

                // Card, authorisation, terminal and verification details are added only to
                // receipts that need no signature. A signature slip carries only the receipt text,
                // amount and till fields.
                if (!_receiptProvider.IsSignatureRequired(i))
                {
                    message.ApplId = _communicator.TransactionInfo.strEmvAppicationId;
                    message.ApplPan = _communicator.TransactionInfo.strPanLast4Digits;
                    message.AuthCode = _communicator.TransactionInfo.strAuthorisationCode;
                    message.MerchantId = _communicator.TransactionInfo.strMerchantNo;
                    message.VerificationResponse = GetReceiptDiagnosticMessage(_communicator.TransactionInfo);
                    message.TerminalId = _communicator.TillInfo.strTillNumber;
                    message.TransactionReference = _communicator.TransactionInfo.lTransactionRefNo;
                    message.TransactionSource =_communicator.TransactionInfo.lDataEntryMethod.ToString();
                }

                _log.Info("sending receipt messages");
                _service.Send(message);
                _receiptCount = i + 1;
            }
        }


        /// <summary>
        /// Stops and joins the polling thread; later calls return without doing anything.
        /// </summary>
        public void Dispose()
        {
            _log.Info("Disposing IntegralReceiptListener.");
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The finaliser only marks the object as disposed, because Stop runs only when disposing
        /// is true.
        /// </summary>
        ~ReceiptListener() { Dispose(false); }
        private void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing) Stop();
            _disposed = true;
        }

        /// <summary>
        /// Maps the response code to a verification result, and checks how the customer was
        /// verified only for authorised payments. For example an authorised PIN payment gives
        /// PinEntered, and a declined one gives Declined. An unknown response code gives
        /// NoResponse, and an unknown verification gives NotKnown.
        /// </summary>
        private static ReceiptVerificationResponse GetReceiptDiagnosticMessage(TTransactionInfo transactionInfo)
        {
            switch (transactionInfo.lResponseCode)
            {
                case TRANSINFO_RESPONSECODE.TRANSINFO_RC_AUTHORISED:
                    switch (transactionInfo.lCustomerVerification)
                    {
                        case TRANSINFO_CUSTOMERVERIFICATION.TRANSINFO_CV_NONE:
                            return ReceiptVerificationResponse.None;
                        case TRANSINFO_CUSTOMERVERIFICATION.TRANSINFO_CV_PIN:
                            return ReceiptVerificationResponse.PinEntered;
                        case TRANSINFO_CUSTOMERVERIFICATION.TRANSINFO_CV_PINANDSIGNATURE:
                            return ReceiptVerificationResponse.PinAndSignatureVerified;
                        case TRANSINFO_CUSTOMERVERIFICATION.TRANSINFO_CV_SIGNATURE:
                            return ReceiptVerificationResponse.SignatureVerified;
                        default:
                            return ReceiptVerificationResponse.NotKnown;
                    }
                case TRANSINFO_RESPONSECODE.TRANSINFO_RC_CANCELLED:
                    return ReceiptVerificationResponse.Cancelled;
                case TRANSINFO_RESPONSECODE.TRANSINFO_RC_DECLINED:
                    return ReceiptVerificationResponse.Declined;
                case TRANSINFO_RESPONSECODE.TRANSINFO_RC_NONE:
                    return ReceiptVerificationResponse.NoResponse;
                case TRANSINFO_RESPONSECODE.TRANSINFO_RC_REFERRED:
                    return ReceiptVerificationResponse.Referred;
                default:
                    return ReceiptVerificationResponse.NoResponse;
            }
        }
    }
}
