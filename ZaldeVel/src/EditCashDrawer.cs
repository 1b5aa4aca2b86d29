/*
 * Dialog for naming a cash drawer: it shows the drawer's ID read-only and its Sellaro name for
 * editing. OK and Cancel close the dialog through their DialogResult values, and the window has no
 * title-bar buttons. The CashDrawer property returns the drawer with the edited name.
 */
using System;
using System.Windows.Forms;
using Sellaro.Common;

namespace ZaldeVel
{
    public class EditCashDrawer : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label SystemCashDrawer;
        private System.Windows.Forms.TextBox systemCashDrawerIDBox;
        private System.Windows.Forms.TextBox sellaroCashDrawerNameBox;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless the designer adds components, so the check is needed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CancelButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.SystemCashDrawer = new System.Windows.Forms.Label();
            this.systemCashDrawerIDBox = new System.Windows.Forms.TextBox();
            this.sellaroCashDrawerNameBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // CancelButton
            // 
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(515, 102);
            this.CancelButton.Margin = new System.Windows.Forms.Padding(4);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(100, 28);
            this.CancelButton.TabIndex = 8;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(407, 102);
            this.OKButton.Margin = new System.Windows.Forms.Padding(4);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(100, 28);
            this.OKButton.TabIndex = 7;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(21, 55);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(182, 17);
            this.label2.TabIndex = 12;
            this.label2.Text = "Sellaro cash drawer name:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // SystemCashDrawer
            // 
            this.SystemCashDrawer.AutoSize = true;
            this.SystemCashDrawer.Location = new System.Drawing.Point(60, 24);
            this.SystemCashDrawer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.SystemCashDrawer.Name = "SystemCashDrawer";
            this.SystemCashDrawer.Size = new System.Drawing.Size(143, 17);
            this.SystemCashDrawer.TabIndex = 11;
            this.SystemCashDrawer.Text = "System cash draw ID:";
            this.SystemCashDrawer.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            // systemCashDrawerIDBox
            //
            this.systemCashDrawerIDBox.Location = new System.Drawing.Point(211, 19);
            this.systemCashDrawerIDBox.Margin = new System.Windows.Forms.Padding(4);
            this.systemCashDrawerIDBox.Name = "systemCashDrawerIDBox";
            this.systemCashDrawerIDBox.ReadOnly = true;
            this.systemCashDrawerIDBox.Size = new System.Drawing.Size(403, 22);
            this.systemCashDrawerIDBox.TabIndex = 9;
            this.systemCashDrawerIDBox.TabStop = false;
            // 
            // sellaroCashDrawerNameBox
            // 
            this.sellaroCashDrawerNameBox.Location = new System.Drawing.Point(211, 51);
            this.sellaroCashDrawerNameBox.Margin = new System.Windows.Forms.Padding(4);
            this.sellaroCashDrawerNameBox.Name = "sellaroCashDrawerNameBox";
            this.sellaroCashDrawerNameBox.Size = new System.Drawing.Size(403, 22);
            this.sellaroCashDrawerNameBox.TabIndex = 10;
            // 
            // EditCashDrawer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(628, 144);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.SystemCashDrawer);
            this.Controls.Add(this.systemCashDrawerIDBox);
            this.Controls.Add(this.sellaroCashDrawerNameBox);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditCashDrawer";
            this.Padding = new System.Windows.Forms.Padding(12, 15, 12, 11);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add/Edit Cash Drawer";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private readonly CashDrawer _cashDrawer;

        public EditCashDrawer(CashDrawer cashDrawer)
        {
            InitializeComponent();

            _cashDrawer = cashDrawer;
            // A null drawer fails here, and a null or empty name shows as an empty box.
            systemCashDrawerIDBox.Text = _cashDrawer.ID.ToString();
            sellaroCashDrawerNameBox.Text = string.IsNullOrEmpty(_cashDrawer.Name) ? string.Empty : _cashDrawer.Name;
        }

        public CashDrawer CashDrawer
        {
            get
            {
                // Each read writes the box's text into the same drawer object passed to the
                // constructor, so the caller's instance changes even if the caller only reads it
                // after Cancel.
                _cashDrawer.Name = sellaroCashDrawerNameBox.Text;
                return _cashDrawer;
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
        }
    }
}
