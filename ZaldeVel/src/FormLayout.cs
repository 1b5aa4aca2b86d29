/*
 * Places labelled controls on a fixed grid and turns a form into a fixed-size, always-on-top
 * dialog with OK and Cancel buttons at the bottom right.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZaldeVel
{
    /// <summary>
    /// Lays out dialogs as EditCashDrawer is: labelled fields, then OK and Cancel at the bottom right.
    /// </summary>
    internal static class FormLayout
    {
        /// <summary>
        /// The label is right-aligned in a column that ends at 203 and is dropped 4 pixels to line
        /// up with the text in the box, which starts at 211; on a TabPage the box is 360 wide
        /// instead of 403.
        /// </summary>
        internal static void AddField(Control parent, string label, Control box, int top)
        {
            parent.Controls.Add(new Label { Text = label, Location = new Point(21, top + 4), Size = new Size(182, 17), TextAlign = ContentAlignment.TopRight });
            box.Location = new Point(211, top);
            box.Size = new Size(parent is TabPage ? 360 : 403, 22);
            parent.Controls.Add(box);
        }

        internal static void MakeDialog(Form dialog, string title, int buttonsTop)
        {
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(407, buttonsTop), Size = new Size(100, 28) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(515, buttonsTop), Size = new Size(100, 28) };
            dialog.Controls.Add(okButton);
            dialog.Controls.Add(cancelButton);
            dialog.AcceptButton = okButton;
            dialog.CancelButton = cancelButton;
            // The height leaves 42 pixels under buttonsTop for the 28-pixel buttons; for example,
            // 250 gives a client area of 628 by 292.
            dialog.ClientSize = new Size(628, buttonsTop + 42);
            dialog.FormBorderStyle = FormBorderStyle.FixedSingle;
            dialog.MaximizeBox = false;
            dialog.MinimizeBox = false;
            dialog.ShowIcon = false;
            dialog.ShowInTaskbar = false;
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.Text = title;
            dialog.TopMost = true;
        }
    }
}
