using System;
using BelvoTia.Common.ChipAndPin;
using BelvoTia.Common.Data;
using Sellaro.Common.ChipAndPin;

namespace BelvoTia.Common.Messages
{
    /// <summary>
    /// Every message sent to the cloud names the installation and proves it with its secret.
    /// </summary>
    public interface IServiceToSellaroMessage
    {
        string AppId { get; set; }
        string AuthSecret { get; set; }
        int AppBlobId { get; set; }
        Version AppVersion { get; set; }
    }

    public abstract class ServiceToSellaroMessage : IServiceToSellaroMessage
    {
        public string AppId { get; set; }
        public string AuthSecret { get; set; }
        public int AppBlobId { get; set; }
        public Version AppVersion { get; set; }
    }

    /// <summary>
    /// The outcome of a card payment; TerminalResponse is the provider's own reply.
    /// </summary>
    public class ChipAndPinResponseMessage : ServiceToSellaroMessage
    {
        public ChipAndPinResponseMessage(Guid callback, ChipAndPinResponseStatus status, ChipAndPinProvider? provider,
            string terminalResponse, string softwareVersionInformation) : this(callback, status)
        {
            Provider = provider;
            TerminalResponse = terminalResponse;
            SoftwareVersionInformation = softwareVersionInformation;
        }

        public ChipAndPinResponseMessage(Guid callback, ChipAndPinResponseStatus status)
        {
            Callback = callback;
            Status = status;
        }

        public Guid Callback { get; }
        public ChipAndPinResponseStatus Status { get; }
        public ChipAndPinProvider? Provider { get; }
        public string TerminalResponse { get; }
        public string SoftwareVersionInformation { get; }
    }

    public class AuthenticateAndOpenGuiMessage : ServiceToSellaroMessage
    {
    }

    public class PrintElementReceiptMessage : ServiceToSellaroMessage
    {
        public decimal Amount { get; set; }
        public DateTime TransactionDateTime { get; set; }
        public string MerchantId { get; set; }
        public string MerchantName { get; set; }
        public string MerchantAddress { get; set; }
        public string DiagnosticMessage { get; set; }
        public bool SignatureSlip { get; set; }
        public string ApplId { get; set; }
        public string ApplEffectiveDate { get; set; }
        public string ApplExpirationDate { get; set; }
        public string ApplPAN { get; set; }
        public string ApplPreferredName { get; set; }
        public string ApplPANSequenceNumber { get; set; }
        public string AuthCode { get; set; }
        public string TerminalId { get; set; }
        public string TransactionType { get; set; }
        public string TransactionId { get; set; }
        public TransactionSourceEnum TransactionSource { get; set; }
        public bool CustomerCopy { get; set; }
        public Guid Printer { get; set; }
        public string TransactionReference { get; set; }
        public string HostResponseCode { get; set; }
        public string HostResponseMessage { get; set; }
        public string CardLogo { get; set; }
    }

    public class PrintIntegralReceiptMessage : ServiceToSellaroMessage
    {
        public Guid Printer { get; set; }
        public string RawReceipt { get; set; }
        public string SoftwareVersionInformation { get; set; }
        public decimal Amount { get; set; }
        public string ApplId { get; set; }
        public string ApplPan { get; set; }
        public string AuthCode { get; set; }
        public string MerchantAddress { get; set; }
        public string MerchantName { get; set; }
        public string MerchantId { get; set; }
        public bool CustomerCopy { get; set; }
        public bool SignatureSlip { get; set; }
        public ReceiptVerificationResponse VerificationResponse { get; set; }
        public string TerminalId { get; set; }
        public DateTime TransactionDateTime { get; set; }
        public int TransactionReference { get; set; }
        public string TransactionSource { get; set; }
        public string TransactionType { get; set; }
    }

    public class PrintRecieptMessage : ServiceToSellaroMessage
    {
        public Guid Printer { get; set; }
        public ChipAndPinProvider Provider { get; set; }
        public string RawReceipt { get; set; }
        public string SoftwareVersionInformation { get; set; }
    }

    /// <summary>
    /// Asks the cloud to register this installation under AppConfig's client name.
    /// </summary>
    public class RegisterMessage : ServiceToSellaroMessage
    {
        public RegisterMessage(AppConfig appConfig, string appName)
        {
            AppConfig = appConfig;
            AppName = appName;
        }

        public AppConfig AppConfig { get; }
        public string AppName { get; }
    }

    public class UpdateServiceDetailsMessage : ServiceToSellaroMessage
    {
        public UpdateServiceDetailsMessage(AppUserSettings userSettings)
        {
            UserSettings = userSettings;
        }

        public AppUserSettings UserSettings { get; }
    }

    /// <summary>
    /// One log file, its content deflated.
    /// </summary>
    public class LogFileMessage : ServiceToSellaroMessage
    {
        public LogFileMessage(string name, DateTime lastWriteTime, byte[] deflated)
        {
            Name = name;
            LastWriteTime = lastWriteTime;
            Content = deflated;
        }

        public string Name { get; }
        public DateTime LastWriteTime { get; }
        public byte[] Content { get; }
    }
}
