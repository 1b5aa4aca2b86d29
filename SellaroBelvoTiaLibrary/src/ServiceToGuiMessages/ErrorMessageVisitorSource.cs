/*
 * Names which GUI request an error relates to; Unknown is the zero default.
 */
namespace Sellaro.BelvoTia.Library.ServiceToGuiMessages
{
    public enum ErrorMessageVisitorSource
    {
        Unknown,
        RegisterMe,
        OpenAppGuiMainForm
    }
}
