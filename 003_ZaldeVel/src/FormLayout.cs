using System.Drawing;
using System.Windows.Forms;

namespace ZaldeVel
{
    /// <summary>
    /// Places a labelled field in the layout that EditCashDrawer uses.
    /// </summary>
    internal static class FormLayout
    {
        internal static void AddField(Control parent, string label, Control box, int top)
        {
            parent.Controls.Add(new Label { Text = label, Location = new Point(21, top + 4), Size = new Size(182, 17), TextAlign = ContentAlignment.TopRight });
            box.Location = new Point(211, top);
            box.Size = new Size(parent is TabPage ? 360 : 403, 22);
            parent.Controls.Add(box);
        }
    }
}
