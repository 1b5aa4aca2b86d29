/*
 * A dialog that loads a SellaroPrinter into its controls in the constructor and writes the edited
 * values back into that same object when Printer is read. The layout comes from FormLayout, and OK
 * and Cancel close it with the matching DialogResult. Nothing is written back until Printer is
 * read, but reading it after Cancel still overwrites the object with whatever the fields hold.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelvoTia.Common.Data;

namespace ZaldeVel
{
    /// <summary>
    /// Edits one Sellaro printer: its name in Sellaro, how it prints and its offsets.
    /// </summary>
    public class EditPrinter : Form
    {
        /// <summary>
        /// Shows the Windows printer name only; the Printer getter never writes it back.
        /// </summary>
        private readonly TextBox systemPrinterBox = new TextBox { ReadOnly = true, TabStop = false };
        private readonly TextBox sellaroPrinterNameBox = new TextBox();
        private readonly CheckBox printUsingFglBox = new CheckBox { Text = "Print using FGL (ticket printer)" };
        private readonly ComboBox fglDpiBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox printReversedBox = new CheckBox { Text = "Print reversed" };
        /// <summary>
        /// The ±1000 range limits what the dialog can hold: a stored offset outside it throws when
        /// the constructor assigns it to Value.
        /// </summary>
        private readonly NumericUpDown translateXBox = new NumericUpDown { Minimum = -1000, Maximum = 1000, DecimalPlaces = 1 };
        private readonly NumericUpDown translateYBox = new NumericUpDown { Minimum = -1000, Maximum = 1000, DecimalPlaces = 1 };
        private readonly SellaroPrinter _printer;
        /// <summary>
        /// The resolutions that FGL printers print at, each under one name (SellaroPrinterDpi also
        /// has older names for two of them).
        /// </summary>
        private static readonly string[] FglResolutions =
            { nameof(SellaroPrinterDpi.x203), nameof(SellaroPrinterDpi.x304), nameof(SellaroPrinterDpi.x600) };

        public EditPrinter(SellaroPrinter printer)
        {
            _printer = printer;
            fglDpiBox.Items.AddRange(FglResolutions);
            // Each field sits 32 pixels below the one before, and MakeDialog puts the buttons at
            // 250, just under the last box at 211.
            FormLayout.AddField(this, "System printer:", systemPrinterBox, 19);
            FormLayout.AddField(this, "Sellaro printer name:", sellaroPrinterNameBox, 51);
            FormLayout.AddField(this, "", printUsingFglBox, 83);
            FormLayout.AddField(this, "FGL resolution:", fglDpiBox, 115);
            FormLayout.AddField(this, "", printReversedBox, 147);
            FormLayout.AddField(this, "Offset across (1/100 in):", translateXBox, 179);
            FormLayout.AddField(this, "Offset down (1/100 in):", translateYBox, 211);
            FormLayout.MakeDialog(this, "Add/Edit Printer", 250);

            systemPrinterBox.Text = printer.OsPrinterName;
            sellaroPrinterNameBox.Text = printer.SellaroPrinterName ?? string.Empty;
            printUsingFglBox.Checked = printer.PrintUsingFgl;
            // Picks the entry whose parsed value equals the stored DPI, so an older alias with the
            // same number still selects its current name; if nothing matches, SelectedItem stays
            // null.
            fglDpiBox.SelectedItem = Array.Find(FglResolutions, name => Enum.Parse(typeof(SellaroPrinterDpi), name).Equals(printer.FglDpi));
            printReversedBox.Checked = printer.PrintReversed;
            translateXBox.Value = (decimal)printer.TranslateX;
            translateYBox.Value = (decimal)printer.TranslateY;
        }

        public SellaroPrinter Printer
        {
            get
            {
                _printer.SellaroPrinterName = sellaroPrinterNameBox.Text;
                _printer.PrintUsingFgl = printUsingFglBox.Checked;
                // With no resolution selected, the cast gives null and Enum.Parse throws, so
                // reading Printer then fails even when FGL printing is off.
                _printer.FglDpi = (SellaroPrinterDpi)Enum.Parse(typeof(SellaroPrinterDpi), (string)fglDpiBox.SelectedItem);
                _printer.PrintReversed = printReversedBox.Checked;
                _printer.TranslateX = (float)translateXBox.Value;
                _printer.TranslateY = (float)translateYBox.Value;
                return _printer;
            }
        }
    }
}
