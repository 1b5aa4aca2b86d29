using System;
using System.Windows.Forms;

namespace ZaldeVel
{
    /// <summary>
    /// Ends the tray program when Windows asks it to close (WM_CLOSE), as an installer does before
    /// it replaces the program.
    /// </summary>
    internal class SellaroWindowsMessageSink : IMessageFilter
    {
        private const int WmClose = 0x0010;

        public Action OnWmClose { get; set; }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WmClose) return false;
            OnWmClose?.Invoke();
            return true;
        }
    }
}
