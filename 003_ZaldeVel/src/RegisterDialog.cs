using System.Drawing;
using System.Windows.Forms;

namespace ZaldeVel
{
    /// <summary>
    /// Asks for the Sellaro client name, a name for this app and the registration token.
    /// </summary>
    public class RegisterDialog : Form
    {
        private readonly TextBox clientNameBox = new TextBox();
        private readonly TextBox appNameBox = new TextBox();
        private readonly TextBox registrationTokenBox = new TextBox();

        public RegisterDialog()
        {
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(407, 120), Size = new Size(100, 28) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(515, 120), Size = new Size(100, 28) };
            FormLayout.AddField(this, "Sellaro client name:", clientNameBox, 19);
            FormLayout.AddField(this, "App name:", appNameBox, 51);
            FormLayout.AddField(this, "Registration token:", registrationTokenBox, 83);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(628, 162);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Register BoxOffice App";
            TopMost = true;
        }

        public string ClientName => clientNameBox.Text.Trim();

        public string AppName => appNameBox.Text.Trim();

        public string RegistrationToken => registrationTokenBox.Text.Trim();
    }
}
