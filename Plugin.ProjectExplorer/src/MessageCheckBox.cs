/*
 * A message box with a check box: Cancel closes with Cancel, OK closes with Ignore while the box
 * is ticked and with OK otherwise.
 */
using System;
using System.Windows.Forms;
using Plugin.Common.Localization;

namespace Plugin.ProjectExplorer
{
    public class MessageCheckBox : Form
    {
        private Label labelMessage;
        private CheckBox checkBox;
        private Button okButton;
        private Button cancelButton;

        private readonly string Plugin = ProjectExplorerCommandFacade.Plugin;

        /// <summary>
        /// Message, caption and check text are shown exactly as passed; only the two button
        /// captions are localized here.
        /// </summary>
        public MessageCheckBox(string message, string caption, string checkText)
        {
            InitializeComponent();

            this.StartPosition = FormStartPosition.CenterParent;

            this.labelMessage.Text = message;
            this.checkBox.Text = checkText;
            this.Text = caption;
            this.okButton.Text = this.Plugin.Localize("BTN_OK");
            this.cancelButton.Text = this.Plugin.Localize("BTN_CANCEL");

            foreach (Control control in this.Controls)
            {
                control.Font = System.Drawing.SystemFonts.DefaultFont;
            }
        }

        /// <summary>
        /// OK has no DialogResult of its own, so this handler chooses one, and setting DialogResult
        /// closes the modal form. Pressing Enter also lands here, since okButton is the
        /// AcceptButton.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = this.checkBox.Checked ? DialogResult.Ignore : DialogResult.OK;
        }

        private void InitializeComponent()
        {
            labelMessage = new Label();
            checkBox = new CheckBox();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            labelMessage.Location = new System.Drawing.Point(12, 12);
            labelMessage.Name = "labelMessage";
            labelMessage.Size = new System.Drawing.Size(420, 80);
            checkBox.AutoSize = true;
            checkBox.Location = new System.Drawing.Point(12, 100);
            checkBox.Name = "checkBox";
            checkBox.TabIndex = 2;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(186, 136);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(111, 30);
            cancelButton.TabIndex = 1;
            okButton.Location = new System.Drawing.Point(321, 136);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(111, 30);
            okButton.TabIndex = 0;
            okButton.Click += okButton_Click;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(444, 210);
            ControlBox = false;
            Controls.AddRange(new Control[] { labelMessage, checkBox, okButton, cancelButton });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "MessageCheckBox";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
