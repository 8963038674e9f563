/*
 * Asks for a whole number, the automatic upload interval in minutes: SetInteger fills the field,
 * GetInteger returns it after OK.
 */
using System;
using System.Windows.Forms;
using Plugin.Common.Localization;

namespace Plugin.ProjectExplorer
{
    public class InputIntegerDialog : Form
    {
        private Label labelValue;
        private NumericUpDown numericUpDownValue;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// The string Localize is called on for the label, the buttons and the caption.
        /// </summary>
        private readonly string Plugin = ProjectExplorerCommandFacade.Plugin;

        public InputIntegerDialog()
        {
            InitializeComponent();

            this.StartPosition = FormStartPosition.CenterParent;

            this.labelValue.Text = this.Plugin.Localize("LAB_MINUTES");
            this.okButton.Text = this.Plugin.Localize("BTN_OK");
            this.cancelButton.Text = this.Plugin.Localize("BTN_CANCEL");
            this.Text = this.Plugin.Localize("CAP_TABLE_AUTOMATICUPLOAD_INTERVAL");

            foreach (Control control in this.Controls)
            {
                control.Font = System.Drawing.SystemFonts.DefaultFont;
            }
        }

        /// <summary>
        /// NumericUpDown throws ArgumentOutOfRangeException for a value outside Minimum..Maximum,
        /// so callers must pass 1 to 1440.
        /// </summary>
        public void SetInteger(int value)
        {
            this.numericUpDownValue.Value = value;
        }

        /// <summary>
        /// Read after OK. Value is a decimal within 1..1440, so the cast to int always fits.
        /// </summary>
        public int GetInteger()
        {
            return (int)this.numericUpDownValue.Value;
        }

        private void InitializeComponent()
        {
            labelValue = new Label();
            numericUpDownValue = new NumericUpDown();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            labelValue.AutoSize = true;
            labelValue.Location = new System.Drawing.Point(12, 17);
            labelValue.Name = "labelValue";
            // One minute to one day.
            numericUpDownValue.Minimum = 1;
            numericUpDownValue.Maximum = 1440;
            numericUpDownValue.Location = new System.Drawing.Point(162, 14);
            numericUpDownValue.Name = "numericUpDownValue";
            numericUpDownValue.Size = new System.Drawing.Size(111, 22);
            numericUpDownValue.TabIndex = 0;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(12, 56);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(111, 30);
            cancelButton.TabIndex = 2;
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new System.Drawing.Point(162, 56);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(111, 30);
            okButton.TabIndex = 1;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(285, 130);
            ControlBox = false;
            Controls.AddRange(new Control[] { labelValue, numericUpDownValue, okButton, cancelButton });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "InputIntegerDialog";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
