using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sellaro.Common.ChipAndPin;
using Sellaro.IPC;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using ZaldeVel.ChipAndPin.Interface;
using log4net;

namespace ZaldeVel.ChipAndPin.YesPay
{
    internal class ReceiptListener : IReceiptListener, IDisposable
    {
        private const string CustomerReceiptPattern = "CUSTOMER:CUSTOMER RECEIPT"; //The final text in a customer receipt
        private const string MerchantReceiptPattern = "MERCHANT:MERCHANT RECEIPT"; //The final text in a merchant receipt
        private const int TimeoutBetweenReceipts = 200; //The time we expect YesPay to wait between multi-step receipts

        private readonly int _port;
        private readonly Guid _printer;
        /// <summary>
        /// Read by the listening thread, closed by Stop.
        /// </summary>
        private TcpClient _client;

        private Thread _listenForReceiptsThread;
        private readonly ILog _log;
        /// <summary>
        /// Checked on every loop pass; set only when the thread has not ended within the first 5 s
        /// wait.
        /// </summary>
        private bool _stopping;
        private readonly IIpcMessageSender _service;
        /// <summary>
        /// Measures time since the last byte read; it runs only while receipt text is being
        /// gathered.
        /// </summary>
        private readonly Stopwatch _receiptTimer = new Stopwatch();

        internal ReceiptListener(int port, Guid printer, IIpcMessageSender service, ILog log)
        {
            _port = port;
            // Set before Start so the thread keeps listening from the outset.
            MoreReceiptsExpected = true;
            _printer = printer;
            _service = service;
            _log = log;
            Start();
        }

        private bool MoreReceiptsExpected { get; set; }

        #region IDisposable Members

        public void Dispose()
        {
            Stop();

            if (_client != null)
            {
                _client.GetStream().Dispose();
                _client.Dispose();
            }

            GC.SuppressFinalize(this);
        }

        #endregion

        private void Stop()
        {
            MoreReceiptsExpected = false;
            if (_listenForReceiptsThread != null)
            {
                // Gives the thread up to 5 s to flush and exit on its own now that no more
                // receipts are expected.
                if (!_listenForReceiptsThread.Join(5000))
                {
                    // Only then is the thread told to stop at once.
                    _stopping = true;
                    try
                    {
                        var timeoutKiller = new TcpClient();
                        timeoutKiller.Connect("127.0.0.1", _port);
                        timeoutKiller.Close();
                    }
                    catch (Exception)
                    {
                        // If the connection attempt fails, the thread is aborted instead.
                        _listenForReceiptsThread.Abort();
                    }
                    _listenForReceiptsThread.Join(5000);
                }
                _listenForReceiptsThread = null;
            }

            if (_client != null)
            {
                _client.Close();
                _client = null;
            }
        }

        private void Start()
        {
            // This TcpClient constructor connects at once and throws if nothing listens on the
            // port, so the listener's constructor fails too.
            _client = new TcpClient("127.0.0.1", _port);
            _listenForReceiptsThread = NewListenForReceiptsThread();
            _listenForReceiptsThread.Start();
        }

        private Thread NewListenForReceiptsThread()
        {
            return new Thread(delegate ()
            {
                try
                {
                    var receiptText = new StringBuilder();
                    var stream = _client.GetStream();
                    while (!_stopping)
                    {
                        // For example, if the last byte came at t=0 and nothing follows, the first
                        // pass after t=200 ms sends the gathered text as one receipt.
                        if (_receiptTimer.IsRunning)
                        {
                            if (_receiptTimer.ElapsedMilliseconds > TimeoutBetweenReceipts)
                            {
                                HandleReceipt(receiptText.ToString());

                                receiptText = new StringBuilder();

                                _receiptTimer.Reset();

                                if (!MoreReceiptsExpected)
                                {
                                    // Once Stop has cleared the flag, the thread exits right after
                                    // flushing.
                                    break;
                                }
                            }
                        }
                        if (stream.DataAvailable)
                        {
                            receiptText = ReadCharacter(stream, receiptText);
                        }
                        else
                        {
                            // With no data waiting and a stop requested, any gathered text is sent
                            // once before the thread exits.
                            if (!MoreReceiptsExpected)
                            {
                                if (string.IsNullOrEmpty(receiptText.ToString()))
                                {
                                    break;
                                }

                                HandleReceipt(receiptText.ToString());
                                break;
                            }

                            // Polls every 10 ms instead of blocking on a read, so the timeout and
                            // stop checks keep running.
                            Thread.Sleep(10);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                }
            }) {IsBackground = true, Name = GetType().Name + "_ListenForReceiptsThread"};
        }

        private StringBuilder ReadCharacter(NetworkStream stream, StringBuilder receiptText)
        {
            if (!_receiptTimer.IsRunning)
            {
                // The timer starts on the first byte of a receipt.
                _receiptTimer.Start();
            }

            var character = stream.ReadByte();
            receiptText.Append((char) character);

            var consumedText = receiptText.ToString();
            string receipt = null;
            string endPattern = null;

            // The length check stops text made of only the marker from splitting again. For
            // "ABCCUSTOMER:CUSTOMER RECEIPT", "ABC" is sent and the marker stays in the buffer to
            // start the next receipt.
            if ((consumedText.EndsWith(CustomerReceiptPattern) && (consumedText.Length > CustomerReceiptPattern.Length)))
            {
                receipt = consumedText.Substring(0, consumedText.Length - CustomerReceiptPattern.Length);
                endPattern = CustomerReceiptPattern; // We want to add back the end of the customer receipt, as we want to trim the receipt part (to support backwards compat)
            }
            else if ((consumedText.EndsWith(MerchantReceiptPattern) && (consumedText.Length > MerchantReceiptPattern.Length)))
            {
                receipt = consumedText.Substring(0, consumedText.Length - MerchantReceiptPattern.Length);
                endPattern = MerchantReceiptPattern; // We want to add back the end of the merchant receipt, as we want to trim the receipt part (to support backwards compat) 
            }

            if (!string.IsNullOrEmpty(receipt))
            {
                HandleReceipt(receipt);

                receiptText = new StringBuilder();
                if (!string.IsNullOrEmpty(endPattern))
                {
                    receiptText.Append(endPattern);
                }
                // Reset stops the timer, so text left holding only the marker is not sent by the
                // timeout; it goes out when a stop is requested or with later bytes.
                _receiptTimer.Reset();
            }
            else
            {
                // Restarting on every byte makes the 200 ms count from the latest byte, not from
                // the start of the receipt.
                _receiptTimer.Restart();
            }

            return receiptText;
        }

        private void HandleReceipt(string receiptData)
        {
            // The hash is looked up for each receipt, so a jar change between receipts shows in
            // the next one.
            _service.Send(new PrintRecieptMessage
            {
                Printer = _printer,
                Provider = ChipAndPinProvider.YesPay,
                RawReceipt = receiptData,
                SoftwareVersionInformation = ProgramFileHash.Instance.GetFileHash()
            });
        }
    }
}
