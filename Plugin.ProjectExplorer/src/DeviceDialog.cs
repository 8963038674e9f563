/*
 * Edits a device's host name, IP address and description on a copy of the device handed to
 * SetDevice, so the copy keeps the device's GUID and the caller compares and takes over the values
 * from Device after OK. Search opens SearchDeviceDialog; the device picked there becomes the copy
 * (still under the GUID of the device handed in) and fills the fields.
 */
using System;
using System.Windows.Forms;
using Plugin.Common;
using Plugin.Common.Localization;

namespace Plugin.ProjectExplorer
{
    public class DeviceDialog : Form
    {
        private Label labelName;
        private Label labelIpAddress;
        private Label labelDescription;
        private TextBox textBoxName;
        private TextBox textBoxIpAddress;
        private TextBox textBoxDescription;
        private Button searchButton;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// The string Localize is called on for every caption key below; it is read once for each
        /// dialog.
        /// </summary>
        private readonly string Plugin = ProjectExplorerCommandFacade.Plugin;

        public DeviceDialog()
        {
            InitializeComponent();

            this.StartPosition = FormStartPosition.CenterParent;

            this.labelName.Text = this.Plugin.Localize("LAB_NAME");
            this.labelIpAddress.Text = this.Plugin.Localize("LAB_IPADR");
            this.labelDescription.Text = this.Plugin.Localize("LAB_DESCRIPTION");
            this.searchButton.Text = this.Plugin.Localize("BTN_SEARCH");
            this.okButton.Text = this.Plugin.Localize("BTN_OK");
            this.cancelButton.Text = this.Plugin.Localize("BTN_CANCEL");

            // Controls holds the nine controls added in InitializeComponent, and each gets the
            // system default font.
            foreach (Control control in this.Controls)
            {
                control.Font = System.Drawing.SystemFonts.DefaultFont;
            }
        }

        /// <summary>
        /// The edited copy; its host name, IP address and description are those of the fields.
        /// </summary>
        public Device Device { get; private set; }

        /// <summary>
        /// Must be called before the dialog is shown, because Search and OK both dereference
        /// Device. Only the copy is written to later, so Cancel leaves the device passed in as it
        /// was.
        /// </summary>
        public void SetDevice(Device device)
        {
            this.Device = new Device(device);
            this.textBoxName.Text = device.HostName;
            this.textBoxIpAddress.Text = device.IpAddress;
            this.textBoxDescription.Text = device.Description;
        }

        /// <summary>
        /// Any type other than Add gets the edit caption.
        /// </summary>
        public void SetDialogType(DeviceDialogType dialogType)
        {
            this.Text = this.Plugin.Localize(dialogType == DeviceDialogType.Add ? "CAP_DEVICE_ADD" : "CAP_DEVICE_EDIT");
        }

        /// <summary>
        /// Cancel, or OK with no device picked, leaves the copy and the fields as they were.
        /// </summary>
        private void searchButton_Click(object sender, EventArgs e)
        {
            SearchDeviceDialog dialog = new SearchDeviceDialog();
            if (dialog.ShowDialog(this) != DialogResult.OK || dialog.UPnPDevice == null)
            {
                return;
            }

            // The found device takes over the current GUID before SetDevice copies it. It also
            // takes the typed description, so that field keeps its text while the host name and IP
            // address come from the search.
            dialog.UPnPDevice.GUID = this.Device.GUID;
            dialog.UPnPDevice.Description = this.textBoxDescription.Text;
            SetDevice(dialog.UPnPDevice);
        }

        /// <summary>
        /// Runs on OK's click, before the button's DialogResult closes the dialog. Cancel has no
        /// handler, so Device then keeps the values from SetDevice or the last search.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            this.Device.HostName = this.textBoxName.Text;
            this.Device.IpAddress = this.textBoxIpAddress.Text;
            this.Device.Description = this.textBoxDescription.Text;
        }

        private void InitializeComponent()
        {
            labelName = new Label();
            labelIpAddress = new Label();
            labelDescription = new Label();
            textBoxName = new TextBox();
            textBoxIpAddress = new TextBox();
            textBoxDescription = new TextBox();
            searchButton = new Button();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            labelName.AutoSize = true;
            labelName.Location = new System.Drawing.Point(25, 22);
            labelName.Name = "labelName";
            labelIpAddress.AutoSize = true;
            labelIpAddress.Location = new System.Drawing.Point(25, 60);
            labelIpAddress.Name = "labelIpAddress";
            labelDescription.AutoSize = true;
            labelDescription.Location = new System.Drawing.Point(25, 98);
            labelDescription.Name = "labelDescription";
            textBoxName.Location = new System.Drawing.Point(184, 19);
            textBoxName.Name = "textBoxName";
            textBoxName.Size = new System.Drawing.Size(362, 22);
            textBoxName.TabIndex = 0;
            textBoxIpAddress.Location = new System.Drawing.Point(184, 57);
            textBoxIpAddress.Name = "textBoxIpAddress";
            textBoxIpAddress.Size = new System.Drawing.Size(362, 22);
            textBoxIpAddress.TabIndex = 1;
            textBoxDescription.Location = new System.Drawing.Point(184, 95);
            textBoxDescription.MaxLength = 250;
            textBoxDescription.Multiline = true;
            textBoxDescription.Name = "textBoxDescription";
            textBoxDescription.Size = new System.Drawing.Size(362, 113);
            textBoxDescription.TabIndex = 2;
            searchButton.Location = new System.Drawing.Point(25, 242);
            searchButton.Name = "searchButton";
            searchButton.Size = new System.Drawing.Size(111, 30);
            searchButton.TabIndex = 3;
            searchButton.Click += searchButton_Click;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(300, 242);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(111, 30);
            cancelButton.TabIndex = 5;
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new System.Drawing.Point(435, 242);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(111, 30);
            okButton.TabIndex = 4;
            okButton.Click += okButton_Click;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(569, 320);
            ControlBox = false;
            Controls.AddRange(new Control[] { labelName, labelIpAddress, labelDescription, textBoxName, textBoxIpAddress, textBoxDescription, searchButton, okButton, cancelButton });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "DeviceDialog";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
