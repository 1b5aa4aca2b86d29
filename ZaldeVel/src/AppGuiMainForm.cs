/*
 * Settings window that edits a LocalAppUserSettings object in place and talks to the service
 * through an IIpcMessageSender. The constructor builds four tab pages and loads each control from
 * the settings. The add, edit and remove actions change the settings' printer and cash drawer
 * lists at once and rebuild the list boxes from them. The test actions send a message straight
 * away. Save copies every control back into the settings, sends them to the service in one
 * SaveLocalConfigMessage, and only then closes the form with OK.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using BelvoTia.Common.Data;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.Common;
using Sellaro.Common.ChipAndPin;
using Sellaro.IPC;

namespace ZaldeVel
{
    /// <summary>
    /// The settings window: the Sellaro printers and cash drawers, the chip and pin provider and its
    /// settings, and the connection. Save hands the settings to the service.
    /// </summary>
    public class AppGuiMainForm : Form
    {
        /// <summary>
        /// Sentinel placed first in providerBox. Save maps it back to a null provider, and the
        /// constructor shows it when the settings have no provider.
        /// </summary>
        private const string NoProvider = "None";
        private readonly LocalAppUserSettings _settings;
        /// <summary>
        /// Used by the test buttons and by Save.
        /// </summary>
        private readonly IIpcMessageSender _service;

        private readonly ListBox printersList = new ListBox { FormattingEnabled = true };
        private readonly ComboBox availablePrintersBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ListBox cashDrawersList = new ListBox { FormattingEnabled = true };
        private readonly ComboBox availableCashDrawersBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox providerBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox chipAndPinNameBox = new TextBox();
        /// <summary>
        /// Port() limits the box to 1–65535. A settings value outside that range makes the Value
        /// assignment in the constructor throw.
        /// </summary>
        private readonly NumericUpDown yesPayTerminalPortBox = Port();
        private readonly NumericUpDown yesPayReceiptPortBox = Port();
        private readonly TextBox integralMerchantNameBox = new TextBox();
        private readonly TextBox integralMerchantAddressBox = new TextBox { Multiline = true };
        private readonly CheckBox integralUseGuardian14Box = new CheckBox { Text = "Use the Guardian V14 library" };
        private readonly TextBox elementLaneIdBox = new TextBox();
        private readonly TextBox elementConfigPathBox = new TextBox();
        private readonly NumericUpDown elementApiPortBox = Port();
        private readonly TextBox elementMerchantNameBox = new TextBox();
        private readonly TextBox elementMerchantAddressBox = new TextBox { Multiline = true };
        private readonly TextBox proxyAddressBox = new TextBox();
        private readonly CheckBox useLongPollingBox = new CheckBox { Text = "Use long polling" };

        public AppGuiMainForm(LocalAppUserSettings settings, IIpcMessageSender service)
        {
            _settings = settings;
            _service = service;

            var tabs = new TabControl { Location = new Point(12, 12), Size = new Size(604, 330) };
            tabs.TabPages.Add(PrintersPage());
            tabs.TabPages.Add(CashDrawersPage());
            tabs.TabPages.Add(ChipAndPinPage());
            tabs.TabPages.Add(ConnectionPage());
            Controls.Add(tabs);
            var saveButton = new Button { Text = "Save", Location = new Point(407, 352), Size = new Size(100, 28) };
            // A DialogResult on the button closes a modally shown form. Assigning it to
            // CancelButton below also lets Escape trigger it.
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(515, 352), Size = new Size(100, 28) };
            // Save sets DialogResult itself, so the Save button has none.
            saveButton.Click += (sender, e) => Save();
            Controls.Add(saveButton);
            Controls.Add(cancelButton);
            CancelButton = cancelButton;
            ClientSize = new Size(628, 392);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = AppConstants.AppName + " Settings";
            TopMost = true;

            // Format changes only the shown text, so the items stay SellaroPrinter objects and
            // SelectedItem can be cast back. An example item shows as "Front (HP LaserJet)".
            printersList.Format += (sender, e) => e.Value = $"{((SellaroPrinter)e.ListItem).SellaroPrinterName} ({((SellaroPrinter)e.ListItem).OsPrinterName})";
            cashDrawersList.Format += (sender, e) => e.Value = $"{((CashDrawer)e.ListItem).Name} (drawer {((CashDrawer)e.ListItem).ID})";
            // A null list from the settings gives an empty box rather than an exception.
            availablePrintersBox.Items.AddRange((settings.AvailablePrinters ?? Enumerable.Empty<string>()).Cast<object>().ToArray());
            // The items are boxed bytes, which is what the byte pattern in AddCashDrawer tests
            // for.
            availableCashDrawersBox.Items.AddRange((settings.AvailableCashDrawers ?? Enumerable.Empty<byte>()).Cast<object>().ToArray());
            ShowPrinters();
            ShowCashDrawers();
            providerBox.Items.Add(NoProvider);
            providerBox.Items.AddRange(Enum.GetNames(typeof(ChipAndPinProvider)).Cast<object>().ToArray());
            // A null provider shows as "None"; any other provider is shown by its enum name, the
            // same string added to the box above.
            providerBox.SelectedItem = settings.ChipAndPinProvider?.ToString() ?? NoProvider;
            chipAndPinNameBox.Text = settings.ChipAndPinName;
            yesPayTerminalPortBox.Value = settings.YesPayTerminalPort;
            yesPayReceiptPortBox.Value = settings.YesPayReceiptPort;
            integralMerchantNameBox.Text = settings.IntegralMerchantName;
            integralMerchantAddressBox.Text = settings.IntegralMerchantAddress;
            integralUseGuardian14Box.Checked = settings.IntegralUseGuardian14;
            elementLaneIdBox.Text = settings.ElementLaneId;
            elementConfigPathBox.Text = settings.ElementConfigPath;
            elementApiPortBox.Value = settings.ElementApiPort;
            elementMerchantNameBox.Text = settings.ElementMerchantName;
            elementMerchantAddressBox.Text = settings.ElementMerchantAddress;
            // Only the proxy's address is shown; a null proxy or address leaves the box empty.
            proxyAddressBox.Text = settings.WebProxy?.Address?.ToString();
            useLongPollingBox.Checked = settings.UseLongPollingTransport;
        }

        /// <summary>
        /// Shows a check's message; tests stand in for the message box.
        /// </summary>
        internal Action<string> ShowMessage { get; set; } = message => MessageBox.Show(message, AppConstants.AppName);

        /// <summary>
        /// Shows an edit dialog; tests stand in for the user.
        /// </summary>
        internal Func<Form, DialogResult> ShowEditDialog { get; set; }

        /// <summary>
        /// Needs a system printer chosen in the box and refuses one already mapped. The dialog
        /// starts with a new printer that has a fresh Guid and is named after the system printer.
        /// The printer joins the settings only if the dialog returns OK.
        /// </summary>
        internal void AddPrinter()
        {
            var osPrinterName = (string)availablePrintersBox.SelectedItem;
            if (osPrinterName == null)
            {
                ShowMessage(AppConstants.PrinterRequired);
                return;
            }

            // The == comparison is exact and case-sensitive, so names differing only in case count
            // as different printers.
            var existing = _settings.SellaroPrinters.FirstOrDefault(p => p.OsPrinterName == osPrinterName);
            if (existing != null)
            {
                ShowMessage(string.Format(AppConstants.PrinterAvailableAs, existing.SellaroPrinterName));
                return;
            }

            using (var dialog = new EditPrinter(new SellaroPrinter { PrinterId = Guid.NewGuid(), OsPrinterName = osPrinterName, SellaroPrinterName = osPrinterName }))
            {
                if (Edit(dialog)) _settings.SellaroPrinters.Add(dialog.Printer);
            }
            // The list is rebuilt whether or not the dialog was accepted.
            ShowPrinters();
        }

        /// <summary>
        /// The dialog gets the listed object itself, and the list is rebuilt afterwards so its
        /// shown text reflects any change made to that object.
        /// </summary>
        internal void EditSelectedPrinter()
        {
            if (!(printersList.SelectedItem is SellaroPrinter printer))
            {
                ShowMessage(AppConstants.PrinterRequiredToEdit);
                return;
            }

            using (var dialog = new EditPrinter(printer))
            {
                if (Edit(dialog)) _ = dialog.Printer;
            }
            ShowPrinters();
        }

        /// <summary>
        /// The settings list changes at once; the service hears of it only when Save sends the
        /// settings.
        /// </summary>
        internal void RemoveSelectedPrinter()
        {
            if (!(printersList.SelectedItem is SellaroPrinter printer))
            {
                ShowMessage(AppConstants.PrinterRequiredToRemove);
                return;
            }

            _settings.SellaroPrinters.Remove(printer);
            ShowPrinters();
        }

        /// <summary>
        /// Sends the test for the selected printer even if it has not been saved yet.
        /// </summary>
        internal void TestSelectedPrinter()
        {
            if (!(printersList.SelectedItem is SellaroPrinter printer))
            {
                ShowMessage(AppConstants.SelectPrinter);
                return;
            }

            _service.Send(new TestPrintMessage(printer));
        }

        internal void AddCashDrawer()
        {
            // The pattern fails both when nothing is selected and when the item is not a byte.
            if (!(availableCashDrawersBox.SelectedItem is byte id))
            {
                ShowMessage(AppConstants.SelectCashDrawer);
                return;
            }

            var existing = _settings.SellaroCashDrawers.FirstOrDefault(c => c.ID == id);
            if (existing != null)
            {
                ShowMessage(string.Format(AppConstants.CashDrawerAvailableAs, existing.Name));
                return;
            }

            // The new drawer carries only its ID; the dialog fills in the rest.
            using (var dialog = new EditCashDrawer(new CashDrawer { ID = id }))
            {
                if (Edit(dialog)) _settings.SellaroCashDrawers.Add(dialog.CashDrawer);
            }
            ShowCashDrawers();
        }

        /// <summary>
        /// Works like EditSelectedPrinter, on the cash drawer list.
        /// </summary>
        internal void EditSelectedCashDrawer()
        {
            if (!(cashDrawersList.SelectedItem is CashDrawer cashDrawer))
            {
                ShowMessage(AppConstants.CashDrawRequiredToEdit);
                return;
            }

            using (var dialog = new EditCashDrawer(cashDrawer))
            {
                if (Edit(dialog)) _ = dialog.CashDrawer;
            }
            ShowCashDrawers();
        }

        internal void RemoveSelectedCashDrawer()
        {
            if (!(cashDrawersList.SelectedItem is CashDrawer cashDrawer))
            {
                ShowMessage(AppConstants.CashDrawRequiredToRemove);
                return;
            }

            _settings.SellaroCashDrawers.Remove(cashDrawer);
            ShowCashDrawers();
        }

        /// <summary>
        /// Sends the open test for the selected drawer even if it has not been saved yet.
        /// </summary>
        internal void TestSelectedCashDrawer()
        {
            if (!(cashDrawersList.SelectedItem is CashDrawer cashDrawer))
            {
                ShowMessage(AppConstants.CashDrawRequiredToTest);
                return;
            }

            _service.Send(new TestOpenCashDrawMessage(cashDrawer));
        }

        /// <summary>
        /// Writes every control into the settings before sending, so the message carries the
        /// complete set.
        /// </summary>
        internal void Save()
        {
            var provider = (string)providerBox.SelectedItem;
            // Enum.Parse turns the shown name back into the provider. "None" becomes null instead.
            _settings.ChipAndPinProvider = provider == NoProvider ? (ChipAndPinProvider?)null : (ChipAndPinProvider)Enum.Parse(typeof(ChipAndPinProvider), provider);
            _settings.ChipAndPinName = chipAndPinNameBox.Text;
            // The decimal value fits in int because the box range is 1–65535.
            _settings.YesPayTerminalPort = (int)yesPayTerminalPortBox.Value;
            _settings.YesPayReceiptPort = (int)yesPayReceiptPortBox.Value;
            _settings.IntegralMerchantName = integralMerchantNameBox.Text;
            _settings.IntegralMerchantAddress = integralMerchantAddressBox.Text;
            _settings.IntegralUseGuardian14 = integralUseGuardian14Box.Checked;
            _settings.ElementLaneId = elementLaneIdBox.Text;
            _settings.ElementConfigPath = elementConfigPathBox.Text;
            _settings.ElementApiPort = (int)elementApiPortBox.Value;
            _settings.ElementMerchantName = elementMerchantNameBox.Text;
            _settings.ElementMerchantAddress = elementMerchantAddressBox.Text;
            // Blank text clears the proxy. Otherwise the trimmed text becomes a WebProxy address,
            // and text that cannot be parsed as one throws before anything is sent.
            _settings.WebProxy = string.IsNullOrWhiteSpace(proxyAddressBox.Text) ? null : new WebProxy(proxyAddressBox.Text.Trim());
            _settings.UseLongPollingTransport = useLongPollingBox.Checked;
            // Sending comes first, so if Send throws, DialogResult stays unset and the form
            // remains open.
            _service.Send(new SaveLocalConfigMessage(_settings));
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Uses ShowEditDialog when set, or else shows the dialog modally, owned by this form. Only
        /// OK counts as accepted.
        /// </summary>
        private bool Edit(Form dialog)
        {
            return (ShowEditDialog ?? (form => form.ShowDialog(this)))(dialog) == DialogResult.OK;
        }

        /// <summary>
        /// Clears and refills from the settings, so the selection is lost after every change.
        /// </summary>
        private void ShowPrinters()
        {
            printersList.Items.Clear();
            printersList.Items.AddRange(_settings.SellaroPrinters.Cast<object>().ToArray());
        }

        private void ShowCashDrawers()
        {
            cashDrawersList.Items.Clear();
            cashDrawersList.Items.AddRange(_settings.SellaroCashDrawers.Cast<object>().ToArray());
        }

        private TabPage PrintersPage()
        {
            return DevicesPage("Printers", "Sellaro printers:", printersList, "System printer:", availablePrintersBox,
                AddPrinter, EditSelectedPrinter, RemoveSelectedPrinter, TestSelectedPrinter, "Test print");
        }

        private TabPage CashDrawersPage()
        {
            return DevicesPage("Cash drawers", "Sellaro cash drawers:", cashDrawersList, "System cash drawer:", availableCashDrawersBox,
                AddCashDrawer, EditSelectedCashDrawer, RemoveSelectedCashDrawer, TestSelectedCashDrawer, "Test open");
        }

        /// <summary>
        /// Places the system-device box at top 12 and the list at top 48, with the list 180 high.
        /// The four buttons sit in a row at y 240. They start at x 205 and step 94, giving x 205,
        /// 299, 393 and 487, so the 88-wide buttons have 6 between them.
        /// </summary>
        private static TabPage DevicesPage(string title, string listLabel, ListBox list, string availableLabel, ComboBox available,
            Action add, Action edit, Action remove, Action test, string testText)
        {
            var page = new TabPage(title);
            FormLayout.AddField(page, availableLabel, available, 12);
            FormLayout.AddField(page, listLabel, list, 48);
            list.Height = 180;
            var left = 205;
            foreach (var (text, action) in new[] { ("Add", add), ("Edit", edit), ("Remove", remove), (testText, test) })
            {
                var button = new Button { Text = text, Location = new Point(left, 240), Size = new Size(88, 28) };
                // Each iteration has its own action variable, so each button calls its own method.
                button.Click += (sender, e) => action();
                page.Controls.Add(button);
                left += 94;
            }
            return page;
        }

        /// <summary>
        /// Stacks the twelve fields from top 12, each placed 8 below the previous control's height.
        /// AutoScroll lets the page scroll when the stack is taller than the tab.
        /// </summary>
        private TabPage ChipAndPinPage()
        {
            var page = new TabPage("Chip and pin") { AutoScroll = true };
            var top = 12;
            foreach (var (label, box) in new (string, Control)[]
                     {
                         ("Provider:", providerBox), ("Chip and pin name:", chipAndPinNameBox),
                         ("YesPay terminal port:", yesPayTerminalPortBox), ("YesPay receipt port:", yesPayReceiptPortBox),
                         ("Integral merchant name:", integralMerchantNameBox), ("Integral merchant address:", integralMerchantAddressBox),
                         ("", integralUseGuardian14Box), ("Element lane id:", elementLaneIdBox),
                         ("Element triPOS folder:", elementConfigPathBox), ("Element triPOS port:", elementApiPortBox),
                         ("Element merchant name:", elementMerchantNameBox), ("Element merchant address:", elementMerchantAddressBox)
                     })
            {
                FormLayout.AddField(page, label, box, top);
                // The height is set before top advances, so a 48-high address box pushes the next
                // field 56 further down.
                if (box is TextBox text && text.Multiline) box.Height = 48;
                top += box.Height + 8;
            }
            return page;
        }

        private TabPage ConnectionPage()
        {
            var page = new TabPage("Connection");
            FormLayout.AddField(page, "Proxy address:", proxyAddressBox, 12);
            FormLayout.AddField(page, "", useLongPollingBox, 44);
            return page;
        }

        /// <summary>
        /// The range 1–65535 covers every TCP port number except 0.
        /// </summary>
        private static NumericUpDown Port()
        {
            return new NumericUpDown { Minimum = 1, Maximum = 65535 };
        }
    }
}
