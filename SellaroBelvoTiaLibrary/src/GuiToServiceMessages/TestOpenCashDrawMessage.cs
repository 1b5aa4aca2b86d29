/*
 * GUI-to-service message naming one CashDrawer for a test open. The drawer is set once in the
 * constructor and stored by reference, and the visitor's matching overload acts on it.
 */
using System;
using Sellaro.Common;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public class TestOpenCashDrawMessage : GuiToServiceMessage
    {
        private readonly CashDrawer _sellaroCashDrawer;

        public TestOpenCashDrawMessage(CashDrawer sellaroCashDrawer)
        {
            _sellaroCashDrawer = sellaroCashDrawer;
        }

        public CashDrawer SellaroCashDrawer => _sellaroCashDrawer;

        public override void Accept(IGuiToServiceMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
