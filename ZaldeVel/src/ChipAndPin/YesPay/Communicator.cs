/*
 * Sends one purchase request to a YesPay terminal over a fresh TCP connection to localhost on the
 * configured terminal port. It reads the reply byte by byte until an end marker appears and
 * reports that raw reply through IPC under the caller's callback id. The request is plain text,
 * one "key=value" line per attribute. On any failure an error status is sent for the same callback
 * and the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using BelvoTia.Common.Data;
using Sellaro.Common.ChipAndPin;
using Sellaro.IPC;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using ZaldeVel.ChipAndPin.Interface;
using log4net;

namespace ZaldeVel.ChipAndPin.YesPay
{
    internal class Communicator : ICommunicator
    {
        private readonly ILog _log;
        private readonly IIpcMessageSender _service;
        private readonly ChipAndPinProvider _provider;
        private readonly string _softwareVersionInfo;
        private readonly Settings _settings;

        public Communicator(ISettings settings, IIpcMessageSender service, ILog log, ChipAndPinProvider provider, string softwareVersionInfo)
        {
            _service = service;
            _log = log;
            _provider = provider;
            _softwareVersionInfo = softwareVersionInfo;
            // Expects the YesPay Settings built by YesPay.Factory; TerminalPort is read from it on
            // every payment.
            _settings = settings as Settings;
        }

        public void DoPayment(Money amount, string transactionCode, Guid callback, bool customerNotPresent)
        {
            try
            {
                var request = CreateRequest(amount, transactionCode, customerNotPresent);
                var response = SendAndAwaitResponse(request);
                // The Ok message carries the provider, the raw terminal reply and the software
                // version text given at construction.
                _service.Send(new ChipAndPinResponseMessage(callback, ChipAndPinResponseStatus.Ok, _provider, response, _softwareVersionInfo));
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                _service.Send(new ChipAndPinResponseMessage(callback, ChipAndPinResponseStatus.Error));
                // The error reply goes out first, then the rethrow lets the caller see the failure
                // too.
                throw;
            }
        }

        private string CreateRequest(Money amount, string transactionCode, bool customerNotPresent)
        {
            var attributesAndValues = new Dictionary<string, string>
            {
                {YesPayAttributes.TransactionReference, transactionCode},
                {YesPayAttributes.TransactionType, "0"}, // Purchase
                {YesPayAttributes.TransactionAmount, amount.ToStringWithoutCurrencySymbol()}
            };

            // Customer-not-present is sent as "1", otherwise "0".
            attributesAndValues.Add(YesPayAttributes.CNP, customerNotPresent ? "1" : "0");

            attributesAndValues.Add(YesPayAttributes.EndOfMessage, "0");

            // Each pair becomes one "key=value\n" line; a transaction code "T1" gives the
            // reference key, "=T1", then a line feed.
            var toSend = new StringBuilder();
            foreach (var att in attributesAndValues)
            {
                toSend.Append(att.Key);
                toSend.Append("=");
                toSend.Append(att.Value);
                toSend.Append("\n");
            }

            return toSend.ToString();
        }

        private string SendAndAwaitResponse(string request)
        {
            StringBuilder response = new StringBuilder();
            using (var terminalClient = new TcpClient())
            {
                // No timeout is set, so the connect and the reads below block until the terminal
                // answers or closes the connection.
                terminalClient.Connect("localhost", _settings.TerminalPort);

                using (NetworkStream stream = terminalClient.GetStream())
                {
                    // ASCII encoding replaces any non-ASCII character in the request with '?'.
                    var bytes = Encoding.ASCII.GetBytes(request);
                    stream.Write(bytes, 0, bytes.Length);

                    var index = 0;
                    var pattern = new Dictionary<int, char> {{0, '\n'}, {1, '9'}, {2, '9'}, {3, '='}, {4, '0'}};

                    while (index < 5) //look for lf followed by 99=0
                    {
                        var char_from_server = new byte[1];
                        // Read returns 0 when the terminal closes the connection; the loop then
                        // stops and the partial reply is returned as it stands.
                        if (stream.Read(char_from_server, 0, 1) != 1)
                        {
                            break;
                        }

                        response.Append((char) char_from_server[0]);
                        // For example, the bytes "\n9\n99=0" move index to 1 and then 2. The
                        // second line feed does not match '9', but it restarts the match at 1. The
                        // following "99=0" then brings index to 5 and ends the loop.
                        if (char_from_server[0] == pattern[index])
                        {
                            index++;
                        }
                        else
                        {
                            // A line feed that breaks the pattern may itself start it.
                            index = char_from_server[0] == pattern[0] ? 1 : 0;
                        }
                    }
                }
            }

            return response.ToString();
        }
    }
}
