/*
 * Polls the Guardian V14 receipt provider on a background thread and sends each new receipt to the
 * service as a print message for the chosen printer. It skips any poll while the V14Communicator
 * reports a payment in progress, so receipts are built from a finished transaction record. Receipt
 * indexes already sent are tracked by a counter shared by the class, which is reset when the
 * communicator's transaction time changes. Polling starts in the constructor, and Dispose stops it
 * by joining the thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Integral.Library.GuardianClient;
using BelvoTia.Common.ChipAndPin;
using Sellaro.IPC;
using Sellaro.IPC.Messages;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using ZaldeVel.ChipAndPin.Integral.V14;
using ZaldeVel.ChipAndPin.Interface;
using ILog = log4net.ILog;
using ReceiptType = Integral.Library.GuardianClient.ReceiptProvider.INTEGRAL_RECEIPTTYPE;

namespace ZaldeVel.ChipAndPin.Integral
{
    internal class V14ReceiptListener : IReceiptListener
    {
        private readonly V14Communicator _communicator;
        private const int ThreadWait = 200;
        /// <summary>
        /// Index of the next receipt to send. It is static, so every instance of this class shares
        /// it.
        /// </summary>
        private static int _receiptCount;
        private readonly ReceiptProvider _receiptProvider;
        private readonly ILog _log;
        private volatile bool _quit;
        private Thread _thread;
        private bool _disposed;
        private readonly IIpcMessageSender _service;
        private readonly Guid _printer;
        /// <summary>
        /// Transaction time recorded when receipts were last handled. It is compared on each poll
        /// to detect a new payment.
        /// </summary>
        private DateTime _lastTransactionDateTime;

        internal V14ReceiptListener(Guid printer, IIpcMessageSender service, ILog log, V14Communicator communicator)
        {
            _log = log;
            _service = service;
            _printer = printer;
            _receiptProvider = new ReceiptProvider();
            // The provider is initialised before Start, so the first poll reads a provider that is
            // already set up.
            _receiptProvider.InitialiseReceipts();
            _communicator = communicator;
            Start();
        }

        private Thread NewReceiptListenerThread()
        {
            // Runs as a background thread, so it does not keep the process alive. A failed poll is
            // logged, and the loop continues until Stop sets _quit.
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
            // Blocks until the loop sees _quit, which can take the rest of the current poll plus
            // one 200 ms sleep.
            _thread.Join();

            _log.Debug(GetType().Name + ".Stop() complete.");
        }

        /// <summary>
        /// Receipt types sent with CustomerCopy set to true; all other types are sent with it
        /// false.
        /// </summary>
        private static readonly List<ReceiptType> CustomerReceipts = new List<ReceiptType>
        {
            ReceiptType.CustomerAuthorised,
            ReceiptType.CustomerCancelled,
            ReceiptType.CustomerDeclined
        };

        private void CheckForReceipts()
        {
            // Returning early leaves the counter and the last time unchanged, so this payment's
            // receipts are picked up on the first poll after it ends.
            if (_communicator.TransactionInProgress)
            {
                _log.Info("transaction still in progress, not printing receipt");
                return;
            }

            var count = _receiptProvider.GetReceiptCount();

            if (_communicator.TransactionDateTime != _lastTransactionDateTime) _receiptCount = 0; // reset counter if new transaction

            // Sends every receipt added since the last poll. For example, if 2 were sent and the
            // provider now reports 4, indexes 2 and 3 go out and the counter becomes 4. With no
            // new receipts the body never runs, and the last transaction time stays unchanged. The
            // counter passes a receipt only once it is sent, so one that fails is tried again at
            // the next poll, and those after it are not lost.
            for (var i = _receiptCount; i < count; i++)
            {
                _lastTransactionDateTime = _communicator.TransactionDateTime;
                var rawReceipt = _receiptProvider.GetReceiptText(i);

                var message = new PrintIntegralReceiptMessage
                {
                    Printer = _printer,
                    RawReceipt = rawReceipt,
                    SoftwareVersionInformation = Communicator.SoftwareVersionInformation,
                    Amount = (decimal)_communicator.Amount,
                    MerchantAddress = _communicator.TillInfo.Address1 + (_communicator.TillInfo.Address2 == null ? string.Empty : ", ") +
                      _communicator.TillInfo.Address2 + (_communicator.TillInfo.Address3 == null ? string.Empty : ", ") + _communicator.TillInfo.Address3,
                    MerchantName = _communicator.TillInfo.MerchantName,
                    CustomerCopy = CustomerReceipts.Contains(_receiptProvider.GetReceiptType(i)),
                    SignatureSlip = _receiptProvider.IsSignatureRequired(i),
                    TransactionDateTime = _communicator.TransactionDateTime,
                    TransactionType = _communicator.TransactionType.ToString()
                };

                // Only receipts that need no signature carry card, authorisation, terminal and
                // verification details. A signature slip has only the receipt text, amount and
                // till fields.
                if (!_receiptProvider.IsSignatureRequired(i))
                {
                    message.ApplId = _communicator.TransactionInfo.EmvAppicationId;
                    message.ApplPan = _communicator.TransactionInfo.PanLast4Digits;
                    message.AuthCode = _communicator.TransactionInfo.AuthorisationCode;
                    message.MerchantId = _communicator.TransactionInfo.MerchantNo;
                    message.VerificationResponse = GetReceiptDiagnosticMessage(_communicator.TransactionInfo);
                    message.TerminalId = _communicator.TillInfo.TillNumber;
                    message.TransactionReference = _communicator.TransactionInfo.TransactionRefNo;
                    message.TransactionSource = _communicator.TransactionInfo.DataEntryMethod.ToString();
                }

                _log.Info("sending receipt message");
                _service.Send(message);
                _receiptCount = i + 1;
            }
        }


        /// <summary>
        /// Stops and joins the polling thread once; repeat calls return straight away.
        /// </summary>
        public void Dispose()
        {
            _log.Info("Disposing IntegralReceiptListener.");
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The finaliser path skips Stop, so only an explicit Dispose halts the polling thread.
        /// </summary>
        ~V14ReceiptListener() { Dispose(false); }
        private void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing) Stop();
            _disposed = true;
        }

        /// <summary>
        /// Turns the response code into a verification result, and checks how the customer was
        /// verified only for Authorised. For example Authorised with Pin gives PinEntered, and
        /// Referred gives Referred. An unknown code gives NoResponse, and an unknown verification
        /// gives NotKnown.
        /// </summary>
        private static ReceiptVerificationResponse GetReceiptDiagnosticMessage(TransactionInfo transactionInfo)
        {
            switch (transactionInfo.ResponseCode)
            {
                case TransactionInfo.TRANSINFO_RESPONSECODE.Authorised:
                    switch (transactionInfo.CustomerVerification)
                    {
                        case TransactionInfo.TRANSINFO_CUSTOMERVERIFICATION.None:
                            return ReceiptVerificationResponse.None;
                        case TransactionInfo.TRANSINFO_CUSTOMERVERIFICATION.Pin:
                            return ReceiptVerificationResponse.PinEntered;
                        case TransactionInfo.TRANSINFO_CUSTOMERVERIFICATION.PinAndSignature:
                            return ReceiptVerificationResponse.PinAndSignatureVerified;
                        case TransactionInfo.TRANSINFO_CUSTOMERVERIFICATION.Signature:
                            return ReceiptVerificationResponse.SignatureVerified;
                        default:
                            return ReceiptVerificationResponse.NotKnown;
                    }
                case TransactionInfo.TRANSINFO_RESPONSECODE.Cancelled:
                    return ReceiptVerificationResponse.Cancelled;
                case TransactionInfo.TRANSINFO_RESPONSECODE.Declined:
                    return ReceiptVerificationResponse.Declined;
                case TransactionInfo.TRANSINFO_RESPONSECODE.NoResponse:
                    return ReceiptVerificationResponse.NoResponse;
                case TransactionInfo.TRANSINFO_RESPONSECODE.Referred:
                    return ReceiptVerificationResponse.Referred;
                default:
                    return ReceiptVerificationResponse.NoResponse;
            }
        }
    }
}
