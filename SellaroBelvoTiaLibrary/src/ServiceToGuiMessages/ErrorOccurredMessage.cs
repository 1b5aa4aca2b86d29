using System;

namespace Sellaro.BelvoTia.Library.ServiceToGuiMessages
{
    /// <summary>
    /// Copies plain strings out of the exception instead of carrying the exception itself, so the
    /// message stays serializable.
    /// </summary>
    [Serializable]
    public class ErrorOccurredMessage : ServiceToGuiMessage
    {
        /// <summary>
        /// The exception must not be null; InnerMessage stays an empty string when there is no
        /// inner exception.
        /// </summary>
        public ErrorOccurredMessage(Exception exception, string errorMessageVisitorSourceValue = "")
        {
            this.Message = exception.Message;
            this.StackTrace = exception.StackTrace;
            if (exception.InnerException != null)
            {
                this.InnerMessage = exception.InnerException.Message;
            }
            this.ErrorMessageVisitorSource = ParseVisitorSourceValue(errorMessageVisitorSourceValue);
        }
        

        public string InnerMessage { get; } = "";
        public string Message { get; }
        public string StackTrace { get; }
        public ErrorMessageVisitorSource ErrorMessageVisitorSource { get; }

        public override void Accept(IServiceToGuiMessageVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Any source text that contains "RegisterMe" is marked as a registration error, one that
        /// contains "OpenAppGuiMainForm" as a failed request for the settings window, and everything
        /// else is Unknown. A null source throws.
        /// </summary>
        private ErrorMessageVisitorSource ParseVisitorSourceValue(string errorMessageVisitorSourceValue)
        {
            if (errorMessageVisitorSourceValue.Contains("RegisterMe"))
            {
                return ErrorMessageVisitorSource.RegisterMe;
            }

            if (errorMessageVisitorSourceValue.Contains("OpenAppGuiMainForm"))
            {
                return ErrorMessageVisitorSource.OpenAppGuiMainForm;
            }

            return ErrorMessageVisitorSource.Unknown;
        }
    }
}
