/*
 * Double-dispatch target for GUI-to-service messages. Each message's Accept calls the overload for
 * its own type, so a handler implements one Visit per message kind. Adding a message type means
 * adding an overload here.
 */
namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    public interface IGuiToServiceMessageVisitor
    {
        void Visit(SaveLocalConfigMessage message);
        void Visit(OpenAppGuiMainFormMessage message);
        void Visit(TestPrintMessage message);
        void Visit(RegisterMeMessage message);
        void Visit(RequestUpdateMessage message);
        void Visit(PrintIntegralReceiptMessage message);
        void Visit(PrintRecieptMessage message);
        void Visit(PrintElementReceiptMessage message);
        void Visit(ChipAndPinResponseMessage message);
        void Visit(TestOpenCashDrawMessage message);
        void Visit(GuiActiveStateChangeMessage message);
    }
}
