/*
 * Collects the user-facing texts of the tray application as string constants: tray tooltips and
 * balloon titles for the connection state, messages for printer, cash drawer and registration
 * errors, and title and detail pairs for update progress. Because each value is const, it is
 * compiled into the code that uses it, so callers must be rebuilt after a change here.
 */
namespace ZaldeVel
{
    public class AppConstants
    {
        public const string AppName = "BoxOffice App";

        /// <summary>
        /// AppGuiConnectionState puts NotConnected, Connecting and Connected into the tray icon's
        /// tooltip text, and NotifyIcon throws when tooltip text is too long, so these must stay
        /// short. Connected and NotConnected are also used as balloon titles.
        /// </summary>
        public const string Connecting = "Connecting to Sellaro...";
        public const string Connected = "Connected to Sellaro.";
        public const string NotConnected = "Not connected to BoxOffice App Service";
        public const string NotRegistered = "BoxOffice App is not registered";

        public const string SuccessfulConnection = "The BoxOffice App has connected successfully";
        public const string UnSuccessfulConnection = "BoxOffice App is unable to connect";

        public const string NotConnectedToInternet = "Please check you are connected to the internet";
        public const string SlowInternetConnection = "Your internet connection appears slow, please check your connection";
        public const string UnableToReachSellaro = "BoxOffice App is unable to reach Sellaro";

        public const string CheckStatusPage = "If this problem continues, please check the Sellaro status page";
        public const string ContactSupportTeam = "If this problem continues, please contact the Sellaro support team";

        public const string EnsureRegistrationCorrect = "Please ensure you have registered with the correct details";
        public const string EnsureServiceRunning = "Please ensure the BoxOffice App Windows Service is running";

        /// <summary>
        /// The {0} placeholder means this text must go through string.Format with one argument, the
        /// name the device already has in Sellaro. If it is shown unformatted, the braces appear.
        /// </summary>
        public const string PrinterAvailableAs = "The selected printer is already available in Sellaro as {0}";
        public const string PrinterRequired = "You must select a printer";
        public const string PrinterRequiredToRemove = "You must select a printer to remove";
        public const string PrinterRequiredToEdit = "You must select a printer to edit";
        public const string SelectPrinter = "Select a printer first";

        public const string SelectCashDrawer = "You must select a Drawer";
        public const string CashDrawerAvailableAs = "The selected cash drawer is already available in Sellaro as {0}";
        public const string CashDrawRequiredToRemove = "You must select a cash drawer to remove";
        public const string CashDrawRequiredToEdit = "You must select a cash drawer to edit";
        public const string CashDrawRequiredToTest = "You must select a cash drawer to test";
        public const string CashDrawRequiredToDelete = "You must select a cash drawer to delete";

        /// <summary>
        /// These are shown in place of the raw server error when registration fails with the
        /// matching 404 or 401 text below.
        /// </summary>
        public const string ClientNameNotRecognised = "The Sellaro client name you entered was not recognised. Please check your client name and try again.";
        public const string RegistrationTokenNotRecognised = "The registration token is invalid or has expired.";

        /// <summary>
        /// AppGui.Visit(ErrorOccurredMessage) compares a registration error's text to these two
        /// strings exactly, so they must match the service's message character for character. Any
        /// other text falls through to the default error dialog.
        /// </summary>
        public const string NotFound = "The remote server returned an error: (404) Not Found.";
        public const string Unauthorized = "The remote server returned an error: (401) Unauthorized.";

        /// <summary>
        /// These are title and detail pairs; AppGuiUpdateAppStatus shows each pair together as one
        /// balloon for one update status.
        /// </summary>
        public const string CheckingForUpdate = "Checking For Updates";
        public const string CheckingForUpdateDetail = "The BoxOffice App is checking if there is a new update available";
        public const string NoUpdatesAvailable = "No Updates Available";
        public const string NoUpdatesAvailableDetail = "The BoxOffice App is already updated to the latest version";
        public const string InstallingUpdates = "Installing Updates";
        public const string InstallingUpdatesDetail = "A new BoxOffice App version is available and it is now being installed";
        public const string UpdateCheckFailed = "Checking for Updates failed";
        public const string UpdateCheckFailedDetails = "It wasn't possible to check for an update at this time";
        public const string UpdatesSuccessful = "The Update was successful";
        public const string UpdatesSuccessfulDetail = "The BoxOffice App has been successfully updated to the latest version";
        public const string UpdateFailed = "The Update Failed";
        public const string UpdateFailedDetail = "The BoxOffice App has not been updated";
    }
}
