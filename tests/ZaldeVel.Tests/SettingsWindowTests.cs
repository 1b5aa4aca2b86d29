/*
 * Drives the settings window through its public commands without showing it: a recording sender
 * replaces the service, ShowMessage collects each message in order and every edit dialog answers
 * OK. Each test selects items in private controls found by field name, then checks the collected
 * messages, the lists in the shared settings object and the IPC messages sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelvoTia.Common.Data;
using Sellaro.BelvoTia.Library;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.Common;
using Sellaro.Common.ChipAndPin;
using Sellaro.IPC;
using Sellaro.IPC.Messages;
using Xunit;

namespace ZaldeVel.Tests
{
    public class SettingsWindowTests
    {
        private readonly RecordingService _service = new RecordingService();
        private readonly List<string> _messages = new List<string>();
        private readonly LocalAppUserSettings _settings = new LocalAppUserSettings
        {
            AvailablePrinters = new[] { "PDF", "BoxOfficePDF" },
            AvailableCashDrawers = new byte[] { 1, 3 }
        };

        private AppGuiMainForm Open()
        {
            // The form starts with one printer named Box office on BoxOfficePDF, so adding
            // BoxOfficePDF again gives PrinterAvailableAs with that name.
            _settings.SellaroPrinters.Add(new SellaroPrinter { PrinterId = Guid.NewGuid(), SellaroPrinterName = "Box office", OsPrinterName = "BoxOfficePDF" });
            return new AppGuiMainForm(_settings, _service)
            {
                ShowMessage = _messages.Add,
                ShowEditDialog = dialog => DialogResult.OK
            };
        }

        /// <summary>
        /// Reads a private form field by name; a misspelt name makes GetField return null and
        /// GetValue throw NullReferenceException.
        /// </summary>
        private static T Control<T>(AppGuiMainForm form, string name) =>
            (T)typeof(AppGuiMainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// IndexOf gives -1 for an absent item, which clears the selection; a list that is not a
        /// ComboBox must be a ListBox or the cast throws.
        /// </summary>
        private static void Select(ListControl list, object item) => list.SelectedIndex = list is ComboBox box ? box.Items.IndexOf(item) : ((ListBox)list).Items.IndexOf(item);

        [Fact]
        public void PrintersAreAddedTestedAndRemovedWithTheirChecks()
        {
            using (var form = Open())
            {
                var available = Control<ComboBox>(form, "availablePrintersBox");
                var printers = Control<ListBox>(form, "printersList");

                // With nothing picked, this add gives PrinterRequired; of the two adds after it
                // only the PDF one succeeds, and test, edit and remove with no printer selected
                // each add just a message.
                form.AddPrinter();
                Select(available, "BoxOfficePDF");
                form.AddPrinter();
                Select(available, "PDF");
                form.AddPrinter();
                form.TestSelectedPrinter();
                form.EditSelectedPrinter();
                form.RemoveSelectedPrinter();
                Assert.Equal(new[] { "BoxOfficePDF", "PDF" }, _settings.SellaroPrinters.Select(p => p.OsPrinterName));

                // Index 1 is the PDF printer just added, so the one TestPrintMessage carries it
                // and the remove leaves only the starting printer.
                Select(printers, _settings.SellaroPrinters[1]);
                form.TestSelectedPrinter();
                form.RemoveSelectedPrinter();

                Assert.Equal(new[]
                {
                    AppConstants.PrinterRequired, string.Format(AppConstants.PrinterAvailableAs, "Box office"),
                    AppConstants.SelectPrinter, AppConstants.PrinterRequiredToEdit, AppConstants.PrinterRequiredToRemove
                }, _messages);
                Assert.Equal("PDF", ((TestPrintMessage)_service.Sent.ToArray().Single()).Printer.OsPrinterName);
                Assert.Equal(new[] { "BoxOfficePDF" }, _settings.SellaroPrinters.Select(p => p.OsPrinterName));
            }
        }

        [Fact]
        public void CashDrawersAreAddedAndTestedWithTheirChecksAndSaveSendsTheSettings()
        {
            using (var form = Open())
            {
                var available = Control<ComboBox>(form, "availableCashDrawersBox");

                // Cash drawers start empty: the add with nothing picked gives SelectCashDrawer,
                // the first add of drawer 3 succeeds and the second gives CashDrawerAvailableAs
                // with an empty name.
                form.AddCashDrawer();
                Select(available, (byte)3);
                form.AddCashDrawer();
                form.AddCashDrawer();
                form.EditSelectedCashDrawer();
                form.TestSelectedCashDrawer();
                // Drawer 3 is the only entry, at index 0, so its TestOpenCashDrawMessage is the
                // first message sent.
                Select(Control<ListBox>(form, "cashDrawersList"), _settings.SellaroCashDrawers[0]);
                form.TestSelectedCashDrawer();
                Select(Control<ComboBox>(form, "providerBox"), "Element");
                Control<TextBox>(form, "proxyAddressBox").Text = "http://proxy.local:3128";
                // Save sends the settings as the second message, with the Element provider, only
                // drawer 3 and the proxy text as a Uri, and sets DialogResult to OK.
                form.Save();

                Assert.Equal(new[]
                {
                    AppConstants.SelectCashDrawer, string.Format(AppConstants.CashDrawerAvailableAs, ""),
                    AppConstants.CashDrawRequiredToEdit, AppConstants.CashDrawRequiredToTest
                }, _messages);
                Assert.Equal(3, ((TestOpenCashDrawMessage)_service.Sent.ToArray()[0]).SellaroCashDrawer.ID);
                var saved = ((SaveLocalConfigMessage)_service.Sent.ToArray()[1]).UserSettings;
                Assert.Equal(ChipAndPinProvider.Element, saved.ChipAndPinProvider);
                Assert.Equal(new byte[] { 3 }, saved.SellaroCashDrawers.Select(c => c.ID));
                Assert.Equal(new Uri("http://proxy.local:3128"), saved.WebProxy.Address);
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
        }
    }
}
