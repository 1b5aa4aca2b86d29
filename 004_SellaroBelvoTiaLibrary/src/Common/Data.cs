using System;
using System.Collections.Generic;
using System.Globalization;

namespace BelvoTia.Common.Data
{
    /// <summary>
    /// A printer as the cloud knows it (SellaroPrinterName and PrinterId), mapped to the operating
    /// system's printer; FGL printers take raw ticket commands instead of drawn pages.
    /// </summary>
    [Serializable]
    public class SellaroPrinter
    {
        public Guid PrinterId { get; set; }
        public string SellaroPrinterName { get; set; }
        public string OsPrinterName { get; set; }
        public bool PrintUsingFgl { get; set; }
        public SellaroPrinterDpi FglDpi { get; set; }
        public bool PrintReversed { get; set; }
        /// <summary>
        /// Offsets in hundredths of an inch, applied after any reversal.
        /// </summary>
        public float TranslateX { get; set; }
        public float TranslateY { get; set; }
    }

    public enum SellaroPrinterDpi
    {
        x203,
        x304,
        x600,
        /// <summary>
        /// Older names of x304 and x600.
        /// </summary>
        _300 = x304,
        _600 = x600,
        _1200
    }

    /// <summary>
    /// The installation's registration and settings as they are sent to the cloud.
    /// </summary>
    public class AppConfig
    {
        public string ClientName { get; set; }
        public int AppBlobId { get; set; }
        public string EncryptedSecret { get; set; }
        public IEnumerable<int> GuiSessionIds { get; set; }
        public AppUserSettings UserSettings { get; set; }
    }

    /// <summary>
    /// An amount of money in pounds; TinyValue is the same amount in pennies.
    /// </summary>
    [Serializable]
    public struct Money
    {
        private readonly decimal _value;

        private Money(decimal value)
        {
            _value = value;
        }

        public long TinyValue => (long)decimal.Round(_value * 100, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Two decimal places with a full stop, for example "12.50".
        /// </summary>
        public string ToStringWithoutCurrencySymbol()
        {
            return _value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public static implicit operator Money(decimal value) => new Money(value);

        public static explicit operator decimal(Money money) => money._value;
    }
}

namespace BelvoTia.Common.Data.CashDrawers
{
    public enum CashDrawerStatus
    {
        NoDrawer,
        Open,
        Closed
    }
}

namespace BelvoTia.Common.ChipAndPin
{
    /// <summary>
    /// How the card holder was verified, as printed on a card receipt.
    /// </summary>
    public enum ReceiptVerificationResponse
    {
        None,
        PinEntered,
        SignatureVerified,
        PinAndSignatureVerified,
        NotKnown,
        Declined,
        Cancelled,
        Referred,
        NoResponse
    }
}

namespace BelvoTia.Common
{
    /// <summary>
    /// The user settings as the cloud keeps them.
    /// </summary>
    public class AppUserSettings
    {
        public string Address { get; set; }
        public string ChipAndPinName { get; set; }
        public string MerchantName { get; set; }
        public Sellaro.Common.ChipAndPin.ChipAndPinProvider? ChipAndPinProvider { get; set; }
        public System.Net.WebProxy WebProxy { get; set; }
        public int YesPayReceiptPort { get; set; }
        public int YesPayTerminalPort { get; set; }
        public List<Data.SellaroPrinter> SellaroPrinters { get; set; } = new List<Data.SellaroPrinter>();
        public List<Sellaro.Common.CashDrawer> SellaroCashDrawers { get; set; } = new List<Sellaro.Common.CashDrawer>();
    }
}

namespace Sellaro.Common
{
    [Serializable]
    public class CashDrawer
    {
        /// <summary>
        /// The drawer's number on its driver, 0 to 7.
        /// </summary>
        public byte ID { get; set; }
        public string Name { get; set; }
    }
}

namespace Sellaro.Common.ChipAndPin
{
    public enum ChipAndPinProvider
    {
        YesPay,
        Integral,
        Element
    }

    public enum ChipAndPinResponseStatus
    {
        Success,
        Ok,
        Error,
        ServiceError,
        NotConfigured,
        DeviceCommunicationError
    }

    public enum TransactionSourceEnum
    {
        ContactIcc,
        ContactlessIcc,
        Keyed,
        Swiped
    }
}

namespace Sellaro.Validation
{
    /// <summary>
    /// Holds the monitor of an object from construction until Dispose, for use in a using block.
    /// </summary>
    public sealed class SellaroLock : IDisposable
    {
        private readonly object _lockObject;

        public SellaroLock(object lockObject)
        {
            _lockObject = lockObject;
            System.Threading.Monitor.Enter(_lockObject);
        }

        public void Dispose()
        {
            System.Threading.Monitor.Exit(_lockObject);
        }
    }
}
