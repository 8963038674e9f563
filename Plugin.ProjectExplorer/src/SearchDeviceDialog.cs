/*
 * Shows a modal, read-only list of the devices returned by the "UPnP" module's
 * "UPnP.GetUPnPDevices" command and exposes the row the user confirms as UPnPDevice. The
 * constructor fills a DataTable with ten string fields per device and binds it through
 * bindingSourcedDevice to the grid, which shows only the seven columns added by hand, two of them
 * hidden. Clicking OK or double-clicking a row copies the binding source's current row into a new
 * Device. Ctrl+Alt+O hands the current row's address to Process.Start. Callers read UPnPDevice
 * after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Plugin.Common;
using Plugin.Common.Localization;

using Plugin.Common.Interfaces;

namespace Plugin.ProjectExplorer
{
    /// <summary>
    /// Search Device Dialog
    /// </summary>
    public partial class SearchDeviceDialog : Form
    {
        /// <summary>
        /// Receiver for every Localize call in this form, so captions and headers are looked up for
        /// this plugin's identifier; Localize is an extension method on String.
        /// </summary>
        String Plugin = ProjectExplorerCommandFacade.Plugin;

        /// <summary>
        /// Holds all ten device fields, including the manufacturer name, manufacturer URL and
        /// serial number, which have no grid column but are still copied back into the selected
        /// Device.
        /// </summary>
        private DataTable tableDevice;

        public SearchDeviceDialog()
        {
            InitializeComponent();
            // These column names are the keys used by the row writes and reads further down;
            // renaming one here without the others makes the DataRow indexer throw.
            this.tableDevice = new DataTable();
            this.tableDevice.Columns.Add(new DataColumn("Name", typeof(System.String)));
            this.tableDevice.Columns.Add(new DataColumn("ModelName", typeof(System.String)));
            this.tableDevice.Columns.Add(new DataColumn("IpAddress", typeof(System.String)));
            this.tableDevice.Columns.Add(new DataColumn("Application", typeof(System.String)));
            this.tableDevice.Columns.Add(new DataColumn("ApplicationVersion", typeof(System.String)));
            this.tableDevice.Columns.Add(new DataColumn("UniqueDeviceName", typeof(System.String)));
            this.tableDevice.Columns.Add(new DataColumn("Type", typeof(System.String)));
            this.tableDevice.Columns.Add(new DataColumn("ManuafacturerName", typeof(System.String)));
            this.tableDevice.Columns.Add(new DataColumn("ManuafacturerURL", typeof(System.String)));
            this.tableDevice.Columns.Add(new DataColumn("SerialNumber", typeof(System.String)));

            // Set before binding so the grid does not create one column per table column; only the
            // columns added below appear.
            this.dataGridViewDevice.AutoGenerateColumns = false;
            this.bindingSourcedDevice.DataSource = this.tableDevice;
            this.dataGridViewDevice.DataSource = this.bindingSourcedDevice;
            this.dataGridViewDevice.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader);
            
            DataGridViewColumn nameColumn = new DataGridViewTextBoxColumn();
            nameColumn.ReadOnly = true;
            nameColumn.DataPropertyName = "Name";
            nameColumn.HeaderText = this.Plugin.Localize("LAB_NAME");
            this.dataGridViewDevice.Columns.Add(nameColumn);

            DataGridViewColumn modelNameColumn = new DataGridViewTextBoxColumn();
            modelNameColumn.ReadOnly = true;
            modelNameColumn.DataPropertyName = "ModelName";
            modelNameColumn.HeaderText = this.Plugin.Localize("LAB_MODEL_NAME");
            this.dataGridViewDevice.Columns.Add(modelNameColumn);

            DataGridViewColumn ipAddressColumn = new DataGridViewTextBoxColumn();
            ipAddressColumn.ReadOnly = true;
            ipAddressColumn.DataPropertyName = "IpAddress";
            ipAddressColumn.HeaderText = this.Plugin.Localize("LAB_IPADR");
            this.dataGridViewDevice.Columns.Add(ipAddressColumn);

            DataGridViewColumn applicationColumn = new DataGridViewTextBoxColumn();
            applicationColumn.ReadOnly = true;
            applicationColumn.DataPropertyName = "Application";
            applicationColumn.HeaderText = this.Plugin.Localize("LAB_APPLICATION");
            this.dataGridViewDevice.Columns.Add(applicationColumn);

            DataGridViewColumn versionColumn = new DataGridViewTextBoxColumn();
            versionColumn.ReadOnly = true;
            versionColumn.DataPropertyName = "ApplicationVersion";
            versionColumn.HeaderText = this.Plugin.Localize("LAB_VERSION");
            this.dataGridViewDevice.Columns.Add(versionColumn);

            // Hidden columns stay bound to the table, so the grid can be changed to show them
            // without touching the data.
            DataGridViewColumn uniqueDeviceNameColumn = new DataGridViewTextBoxColumn();
            uniqueDeviceNameColumn.ReadOnly = true;
            uniqueDeviceNameColumn.Visible = false;
            uniqueDeviceNameColumn.DataPropertyName = "UniqueDeviceName";
            uniqueDeviceNameColumn.HeaderText = this.Plugin.Localize("LAB_UNIQUE_DEVICE_NAME");
            this.dataGridViewDevice.Columns.Add(uniqueDeviceNameColumn);

            DataGridViewColumn typeColumn = new DataGridViewTextBoxColumn();
            typeColumn.ReadOnly = true;
            typeColumn.Visible = false;
            typeColumn.DataPropertyName = "Type";
            typeColumn.HeaderText = this.Plugin.Localize("LAB_TYPE");
            this.dataGridViewDevice.Columns.Add(typeColumn);

            // If the module is not loaded, no device is added and the grid stays empty.
            IModule module = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("UPnP");
            if (module != null)
            {
                List<Device> devices = module.Commands.Execute<List<Device>>("UPnP.GetUPnPDevices");
                if (devices.Count == 0)
                {
                    // With no devices there is nothing to confirm; Cancel still closes the dialog.
                    this.okButton.Enabled = false;
                }

                DataRow dataRow;
                foreach (Device d in devices)
                {
                    dataRow = this.tableDevice.NewRow();
                    dataRow["Name"] = d.HostName;
                    dataRow["ModelName"] = d.ModelName;
                    dataRow["IpAddress"] = d.IpAddress;
                    dataRow["Application"] = d.Application;
                    dataRow["ApplicationVersion"] = d.ApplicationVersion;
                    dataRow["UniqueDeviceName"] = d.UniqueDeviceName;
                    dataRow["Type"] = d.Type;
                    dataRow["ManuafacturerName"] = d.ManuafacturerName;
                    dataRow["ManuafacturerURL"] = d.ManuafacturerURL;
                    dataRow["SerialNumber"] = d.SerialNumber;
                    this.tableDevice.Rows.Add(dataRow);
                }
            }

            this.okButton.Text = this.Plugin.Localize("BTN_OK");
            this.cancelButton.Text = this.Plugin.Localize("BTN_CANCEL");
            this.Text = this.Plugin.Localize("CAP_SEARCH_DEVICE");

            this.StartPosition = FormStartPosition.CenterParent;
            // panel1 is the form's only direct child, so the buttons and grid, which set no font
            // of their own, take this font through WinForms font inheritance.
            foreach (Control c in this.Controls) { c.Font = SystemFonts.DefaultFont; }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The binding source sits over the DataTable's view, so Current is a DataRowView, or
            // null when no row is current; in that case UPnPDevice keeps its earlier value, null
            // on a new dialog, while the designer's DialogResult.OK still applies.
            DataRowView view = (DataRowView)this.bindingSourcedDevice.Current;
            if (view != null)
            {
                UPnPDevice = new Device();
                // The as-string casts turn DBNull from unset cells into null rather than throwing.
                UPnPDevice.HostName = view.Row["Name"] as string;
                UPnPDevice.ModelName = view.Row["ModelName"] as string;
                UPnPDevice.IpAddress = view.Row["IpAddress"] as string;
                UPnPDevice.Application = view.Row["Application"] as string;
                UPnPDevice.ApplicationVersion = view.Row["ApplicationVersion"] as string;
                UPnPDevice.UniqueDeviceName = view.Row["UniqueDeviceName"] as string;
                UPnPDevice.Type = view.Row["Type"] as string;
                UPnPDevice.ManuafacturerName = view.Row["ManuafacturerName"] as string;
                UPnPDevice.ManuafacturerURL = view.Row["ManuafacturerURL"] as string;
                UPnPDevice.SerialNumber = view.Row["SerialNumber"] as string;
            }
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Empty, but subscribed in InitializeComponent; deleting it also needs that subscription
        /// removed, as does the handler below.
        /// </summary>
        private void bindingSourcedGeneric_CurrentChanged(object sender, EventArgs e)
        {
        }

        private void bindingSourcedDevice_PositionChanged(object sender, EventArgs e)
        {
        }

        private void dataGridViewDevice_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Guards run in order: an empty list, then no current row, then a right-button
            // double-click all leave the dialog open with nothing selected.
            if (this.bindingSourcedDevice.Count == 0)
                return;

            DataRowView view = (DataRowView)this.bindingSourcedDevice.Current;
            if (view == null)
                return;

            if (e.Button == MouseButtons.Right)
                return;

            // Same field copy as okButton_Click; a column added to tableDevice has to be copied in
            // both places.
            UPnPDevice = new Device();
            UPnPDevice.HostName = view.Row["Name"] as string;
            UPnPDevice.ModelName = view.Row["ModelName"] as string;
            UPnPDevice.IpAddress = view.Row["IpAddress"] as string;
            UPnPDevice.Application = view.Row["Application"] as string;
            UPnPDevice.ApplicationVersion = view.Row["ApplicationVersion"] as string;
            UPnPDevice.UniqueDeviceName = view.Row["UniqueDeviceName"] as string;
            UPnPDevice.Type = view.Row["Type"] as string;
            UPnPDevice.ManuafacturerName = view.Row["ManuafacturerName"] as string;
            UPnPDevice.ManuafacturerURL = view.Row["ManuafacturerURL"] as string;
            UPnPDevice.SerialNumber = view.Row["SerialNumber"] as string;
            // Unlike okButton, the grid carries no DialogResult, so it is set here; closing a
            // modal form with none set reports Cancel to the caller.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void dataGridViewDevice_KeyDown(object sender, KeyEventArgs e)
        {          
            // Acts only on Ctrl+Alt+O; Shift is not checked, so Ctrl+Alt+Shift+O also triggers.
            if (e.Alt)
            {
                if (e.Control)
                {
                    if (e.KeyCode == Keys.O)
                    {
                        if (this.bindingSourcedDevice.Count == 0)
                            return;

                        DataRowView view = (DataRowView)this.bindingSourcedDevice.Current;
                        if (view == null)
                            return;

                        Process.Start("http://" + (string)view.Row["IpAddress"]);
                    }
                }
            }
        }

        /// <summary>
        /// Null until a row is confirmed; the private setter means only the OK and double-click
        /// handlers assign it.
        /// </summary>
        public Plugin.Common.Device UPnPDevice { get; private set; }
    }
}
