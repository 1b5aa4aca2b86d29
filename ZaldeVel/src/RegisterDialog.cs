/*
 * Collects three trimmed strings for registering this app, laid out by FormLayout and centred on
 * the screen rather than on a parent.
 */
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
            FormLayout.AddField(this, "Sellaro client name:", clientNameBox, 19);
            FormLayout.AddField(this, "App name:", appNameBox, 51);
            FormLayout.AddField(this, "Registration token:", registrationTokenBox, 83);
            FormLayout.MakeDialog(this, "Register BoxOffice App", 120);
            // Overrides the CenterParent that MakeDialog sets, so this line must come after the
            // MakeDialog call.
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Each read trims the box's text again; an empty field gives an empty string, not null.
        /// </summary>
        public string ClientName => clientNameBox.Text.Trim();

        public string AppName => appNameBox.Text.Trim();

        public string RegistrationToken => registrationTokenBox.Text.Trim();
    }
}
