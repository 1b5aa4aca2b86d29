/*
 * Double-dispatch target for service-to-GUI messages, with one Visit overload per message kind the
 * GUI handles.
 */
namespace Sellaro.BelvoTia.Library.ServiceToGuiMessages
{
    public interface IServiceToGuiMessageVisitor
    {
        void Visit(DoChipAndPinMessage message);
        void Visit(SellaroConnectionChanged message);
        void Visit(UpdateAppStatusMessage message);
        void Visit(ErrorOccurredMessage message);
        void Visit(OpenGuiMessage message);
    }
}
