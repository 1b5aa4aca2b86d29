/*
 * Holds the YesPay printer id, receipt port and terminal port. When the message gives no value,
 * the ports default to 10000 for the terminal and 20000 for receipts. SameAs decides whether the
 * manager rebuilds the communicator and listener.
 */
using System;
using ZaldeVel.ChipAndPin.Interface;

namespace ZaldeVel.ChipAndPin.YesPay
{
    internal class Settings : ISettings
    {
        private const int DefaultTerminalPort = 10000;
        private const int DefaultReceiptPort = 20000;

        internal Guid PrinterId { get; }
        internal int ReceiptPort { get; }
        internal int TerminalPort { get; }

        public Settings(Guid printerId, int? receiptPort, int? terminalPort)
        {
            TerminalPort = terminalPort ?? DefaultTerminalPort;
            ReceiptPort = receiptPort ?? DefaultReceiptPort;
            PrinterId = printerId;
        }

        /// <summary>
        /// False for null or any other ISettings type; true only when all three values match.
        /// </summary>
        public bool SameAs(ISettings other)
        {
            var equal = false;

            var other_as_CardMachineSettings = other as Settings;

            if (other_as_CardMachineSettings != null)
            {
                equal = PrinterId == other_as_CardMachineSettings.PrinterId
                        && ReceiptPort == other_as_CardMachineSettings.ReceiptPort
                        && TerminalPort == other_as_CardMachineSettings.TerminalPort;
            }

            return equal;
        }
    }
}
