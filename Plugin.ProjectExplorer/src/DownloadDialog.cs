/*
 * Shows a fixed-size filter dialog for a device table: one grid row per field, holding a read-only
 * name, a condition drop-down, a value editor chosen by the field's IEC data type, and a unit
 * column that only weight fields use. SetTableCondition stores the table and builds the rows.
 * GetTableCondition commits any open edit and writes each row's condition and value back onto the
 * matching field, so it must be called after SetTableCondition. The Clear button resets every
 * field's condition and value, then rebuilds the rows from the same table. The grid edits only
 * programmatically, so a left click or Return opens the editor of the current cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Plugin.Common.Localization;

namespace Plugin.ProjectExplorer
{
	public class DownloadDialog : Form
	{
		/// <summary>
		/// Table passed to SetTableCondition; GetTableCondition and the Clear button both read and
		/// modify its fields, so it must be set before either runs.
		/// </summary>
		private Common.DeviceTable deviceTable;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.DataGridView dataGridViewFilter;
		private System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxName;
		private System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxCondition;
		private System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxData;
		private System.Windows.Forms.DataGridViewTextBoxColumn Unit;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Localization key source: Localize is called on this string to fetch every caption the
		/// constructor sets.
		/// </summary>
		private string Plugin = ProjectExplorerCommandFacade.Plugin;
		private System.ComponentModel.Container components = null;

		public DownloadDialog()
		{
			InitializeComponent();
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

			// These assignments run after InitializeComponent, so they replace the designer's
			// fixed English texts with localized ones.
			ButtonOk.Text = Plugin.Localize("BTN_OK");
			buttonClear.Text = Plugin.Localize("BTN_RESET");
			DataGridViewTextBoxName.HeaderText = Plugin.Localize("LAB_FIELD");
			DataGridViewTextBoxCondition.HeaderText = Plugin.Localize("LAB_CONDITION");
			DataGridViewTextBoxData.HeaderText = Plugin.Localize("LAB_VALUE");
			Text = Plugin.Localize("CAP_DOWNLOAD");

			// Only the form's direct child controls are reached here; cells and controls nested
			// deeper keep their own font.
			foreach (Control control in Controls)
				control.Font = System.Drawing.SystemFonts.DefaultFont;
		}

		protected override void Dispose(bool disposing)
		{
			// components is only disposed when it was created, and only on an explicit Dispose,
			// not from a finalizer.
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code

		/// <summary>
		/// Designer layout. OK and Cancel carry DialogResult values, so clicking either sets the
		/// form's result. The grid uses EditProgrammatically, which is why the key and mouse
		/// handlers below must start editing themselves. Row adding, deleting and clipboard copy
		/// are turned off.
		/// </summary>
		private void InitializeComponent()
		{
			this.ButtonOk = new System.Windows.Forms.Button();
			this.dataGridViewFilter = new System.Windows.Forms.DataGridView();
			this.DataGridViewTextBoxName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.DataGridViewTextBoxCondition = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.DataGridViewTextBoxData = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Unit = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonClear = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewFilter)).BeginInit();
			this.SuspendLayout();
			this.ButtonOk.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ButtonOk.Location = new System.Drawing.Point(388, 504);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.Size = new System.Drawing.Size(115, 26);
			this.ButtonOk.TabIndex = 25;
			this.ButtonOk.Text = "Ok";
			this.ButtonOk.UseVisualStyleBackColor = false;
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// dataGridViewFilter
			// 
			this.dataGridViewFilter.AllowUserToAddRows = false;
			this.dataGridViewFilter.AllowUserToDeleteRows = false;
			this.dataGridViewFilter.AllowUserToResizeRows = false;
			this.dataGridViewFilter.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.ColumnHeader;
			this.dataGridViewFilter.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dataGridViewFilter.CausesValidation = false;
			this.dataGridViewFilter.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.dataGridViewFilter.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewFilter.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DataGridViewTextBoxName,
            this.DataGridViewTextBoxCondition,
            this.DataGridViewTextBoxData,
            this.Unit});
			this.dataGridViewFilter.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGridViewFilter.Location = new System.Drawing.Point(12, 12);
			this.dataGridViewFilter.MultiSelect = false;
			this.dataGridViewFilter.Name = "dataGridViewFilter";
			this.dataGridViewFilter.RowHeadersVisible = false;
			this.dataGridViewFilter.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridViewFilter.RowTemplate.Height = 24;
			this.dataGridViewFilter.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataGridViewFilter.Size = new System.Drawing.Size(491, 471);
			this.dataGridViewFilter.TabIndex = 26;
			this.dataGridViewFilter.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewFilter_EditingControlShowing);
			this.dataGridViewFilter.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewFilter_KeyDown);
			this.dataGridViewFilter.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dataGridViewFilter_MouseClick);
			// 
			// DataGridViewTextBoxName
			// 
			this.DataGridViewTextBoxName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.DataGridViewTextBoxName.Frozen = true;
			this.DataGridViewTextBoxName.HeaderText = "Name";
			this.DataGridViewTextBoxName.Name = "DataGridViewTextBoxName";
			this.DataGridViewTextBoxName.ReadOnly = true;
			this.DataGridViewTextBoxName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.DataGridViewTextBoxName.Width = 51;
			// 
			// DataGridViewTextBoxCondition
			// 
			this.DataGridViewTextBoxCondition.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.DataGridViewTextBoxCondition.HeaderText = "Condition";
			this.DataGridViewTextBoxCondition.Name = "DataGridViewTextBoxCondition";
			this.DataGridViewTextBoxCondition.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.DataGridViewTextBoxCondition.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.DataGridViewTextBoxCondition.Width = 73;
			// 
			// DataGridViewTextBoxData
			// 
			this.DataGridViewTextBoxData.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.DataGridViewTextBoxData.HeaderText = "Data";
			this.DataGridViewTextBoxData.Name = "DataGridViewTextBoxData";
			this.DataGridViewTextBoxData.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.DataGridViewTextBoxData.Width = 200;
			// 
			// Unit
			// 
			this.Unit.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.Unit.HeaderText = "";
			this.Unit.MinimumWidth = 70;
			this.Unit.Name = "Unit";
			this.Unit.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Unit.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.Unit.Width = 70;
			// 
			// buttonClear
			// 
			this.buttonClear.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.buttonClear.Location = new System.Drawing.Point(12, 504);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(115, 26);
			this.buttonClear.TabIndex = 28;
			this.buttonClear.Text = "Clear";
			this.buttonClear.UseVisualStyleBackColor = false;
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(238, 504);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(115, 26);
			this.buttonCancel.TabIndex = 29;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// DownloadDialog
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(515, 552);
			this.ControlBox = false;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonClear);
			this.Controls.Add(this.dataGridViewFilter);
			this.Controls.Add(this.ButtonOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DownloadDialog";
			this.ShowInTaskbar = false;
			this.Text = "Data Filter";
			this.Load += new System.EventHandler(this.DataFilterForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewFilter)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void DataFilterForm_Load(object sender, EventArgs e)
		{
		}

		public void SetTableCondition(Common.DeviceTable deviceTable)
		{
			this.deviceTable = deviceTable;
			// Row index that advances together with the fields, so row N always describes the Nth
			// field in deviceTable.fields.
			int index = 0;
			foreach (Common.DeviceField field in deviceTable.fields)
			{
				// The row is added first so that the indexer below can address and replace its
				// cells.
				dataGridViewFilter.Rows.Add();
				dataGridViewFilter[0,index].Value = field.Ident;

				DataGridViewComboBoxCell conditionCell = new DataGridViewComboBoxCell();
				dataGridViewFilter[1,index] = conditionCell;
				DataGridViewCellStyle cellStyle = null;
				Common.DataGridViewNumericBoxCell cbNum = null;
				Common.DataGridViewTimePickerBoxCell tpCell = null;

				// Each case swaps in a value editor for column 2 and fills the condition list.
				// Integer-like types get DecimalLength 0 and non-weight rows lock column 3. A type
				// with no case keeps the default text cell and leaves the condition list empty.
				switch (field.DataTypeIEC)
				{
					// Booleans only allow equality tests, with a check box that starts checked.
					case Common.DataTypeIEC.BOOL:
						conditionCell.Items.AddRange(new object[] { "---", "=", "!=" });
						DataGridViewCheckBoxCell cbCell = new DataGridViewCheckBoxCell();
						cbCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
						dataGridViewFilter[2,index] = cbCell;
						cbCell.Value = true;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						cbCell.Style = cellStyle;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					// Text fields get all six comparison operators and a plain text cell that
					// starts at "?".
					case Common.DataTypeIEC.STRING:
					case Common.DataTypeIEC.WSTRING:
						conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
						DataGridViewTextBoxCell tbCell = new DataGridViewTextBoxCell();
						dataGridViewFilter[2,index] = tbCell;
						tbCell.Value = "?";
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					// WORD and DWORD, like BOOL and USINT, only offer equality tests; ordering
					// comparisons are not listed.
					case Common.DataTypeIEC.WORD:
					case Common.DataTypeIEC.DWORD:
						conditionCell.Items.AddRange(new object[] { "---", "=", "!=" });
						cbNum = new Common.DataGridViewNumericBoxCell();
						cbNum.DecimalLength = 0;
						cbNum.Value = 0;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						cbNum.Style = cellStyle;
						dataGridViewFilter[2,index] = cbNum;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					// Same as WORD but also blocks negative input.
					case Common.DataTypeIEC.USINT:
						conditionCell.Items.AddRange(new object[] { "---", "=", "!=" });
						cbNum = new Common.DataGridViewNumericBoxCell();
						cbNum.DecimalLength = 0;
						cbNum.Value = 0;
						cbNum.AllowNegative = false;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						cbNum.Style = cellStyle;
						dataGridViewFilter[2,index] = cbNum;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					case Common.DataTypeIEC.SINT:
					case Common.DataTypeIEC.INT:
					case Common.DataTypeIEC.DINT:
					case Common.DataTypeIEC.LINT:
					case Common.DataTypeIEC.BYTE:
						conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
						cbNum = new Common.DataGridViewNumericBoxCell();
						cbNum.DecimalLength = 0;
						cbNum.Value = 0;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						cbNum.Style = cellStyle;
						dataGridViewFilter[2,index] = cbNum;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					case Common.DataTypeIEC.UINT:
					case Common.DataTypeIEC.UDINT:
					case Common.DataTypeIEC.ULINT:
						conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
						cbNum = new Common.DataGridViewNumericBoxCell();
						cbNum.DecimalLength = 0;
						cbNum.Value = 0;
						cbNum.AllowNegative = false;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						cbNum.Style = cellStyle;
						dataGridViewFilter[2,index] = cbNum;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					// Input is limited to three characters, for example 255 fits but 1000 does
					// not.
					case Common.DataTypeIEC.LULINT:
						conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
						cbNum = new Common.DataGridViewNumericBoxCell();
						cbNum.DecimalLength = 0;
						cbNum.Value = 0;
						cbNum.MaxInputLength = 3;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						cbNum.Style = cellStyle;
						dataGridViewFilter[2,index] = cbNum;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					// The only type with an editable unit: six decimal places in column 2 and a
					// unit drop-down in column 3 that starts at "kg".
					case Common.DataTypeIEC.WEIGHT:
						conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
						cbNum = new Common.DataGridViewNumericBoxCell();
						cbNum.DecimalLength = 6;
						cbNum.Value = 0.0;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						cbNum.Style = cellStyle;
						dataGridViewFilter[2,index] = cbNum;

						DataGridViewComboBoxCell unitCell = new DataGridViewComboBoxCell();
						unitCell.Items.AddRange(new object[] { "mg", "g", "kg", "t", "lb", "oz", "s", "l", "ml", "%", "pcs", "ct", "u5", "u6", "" });
						unitCell.Value = "kg";
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
						unitCell.Style = cellStyle;
						dataGridViewFilter[3,index] = unitCell;
						break;

					case Common.DataTypeIEC.LREAL:
						conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
						cbNum = new Common.DataGridViewNumericBoxCell();
						cbNum.DecimalLength = 6;
						cbNum.Value = 0.0;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						cbNum.Style = cellStyle;
						dataGridViewFilter[2,index] = cbNum;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					case Common.DataTypeIEC.REAL:
						conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
						cbNum = new Common.DataGridViewNumericBoxCell();
						cbNum.DecimalLength = 3;
						cbNum.Value = 0.0;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						cbNum.Style = cellStyle;
						dataGridViewFilter[2,index] = cbNum;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					// Date cells start at the current time and show it with the short date format
					// "d"; TOD below uses the long time "T" and DT the general "G" format.
					case Common.DataTypeIEC.DATE:
						conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
						Common.DataGridViewTimePickerBoxCell tpBox = new Common.DataGridViewTimePickerBoxCell();
						tpBox.Value = DateTime.Now;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Format = "d";
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						tpBox.Style = cellStyle;

						dataGridViewFilter[2,index] = tpBox;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					case Common.DataTypeIEC.TIME:
						conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
						cbNum = new Common.DataGridViewNumericBoxCell();
						cbNum.DecimalLength = 0;
						cbNum.Value = 0;
						cbNum.AllowNegative = false;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						cbNum.Style = cellStyle;
						dataGridViewFilter[2,index] = cbNum;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					case Common.DataTypeIEC.TOD:
						conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
						tpCell = new Common.DataGridViewTimePickerBoxCell();
						tpCell.Value = DateTime.Now;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Format = "T";
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						tpCell.Style = cellStyle;
						dataGridViewFilter[2,index] = tpCell;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

					case Common.DataTypeIEC.DT:
						conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
						tpCell = new Common.DataGridViewTimePickerBoxCell();
						tpCell.Value = DateTime.Now;
						cellStyle = new DataGridViewCellStyle();
						cellStyle.Format = "G";
						cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
						tpCell.Style = cellStyle;
						dataGridViewFilter[2,index] = tpCell;
						dataGridViewFilter[3,index].ReadOnly = true;
						break;

				}

				// Each row starts with the description text of ConditionType.NONE, the same text
				// form GetTableCondition parses back.
				conditionCell.Value = Common.EnumHelper.GetAttributeOfType<DescriptionAttribute>(Common.ConditionType.NONE).Description;
				index++;
			}
		}

		/// <summary>
		/// Rows are matched to fields by Ident, the text in column 0. List.Find returns the first
		/// match, so duplicate idents all write to the first such field.
		/// </summary>
		public Common.DeviceTable GetTableCondition()
		{
			// Commits the cell still being edited; without this its typed value would not yet be
			// in Value.
			dataGridViewFilter.EndEdit();

			for (int row = 0; row < dataGridViewFilter.Rows.Count; row++)
			{
				Common.DeviceField field = deviceTable.fields.Find(p => p.Ident == Convert.ToString(dataGridViewFilter[0,row].Value));

				// The condition is stored as displayed text and converted back to the enum by its
				// description.
				field.UploadConditionType = Common.EnumEx.GetValueFromDescription<Common.ConditionType>(Convert.ToString(dataGridViewFilter[1,row].Value));

				// For weights, column 2's number and column 3's unit text are combined into one
				// Weight object. For example, 1.5 with "kg" gives Value 1.5 and the WeightUnit
				// whose description is "kg".
				if (field.DataTypeIEC == Common.DataTypeIEC.WEIGHT)
				{
					Common.Weight weight = new Common.Weight();
					weight.Value = Convert.ToDouble(dataGridViewFilter[2,row].Value);
					weight.Unit = Common.EnumEx.GetValueFromDescription<Common.WeightUnit>(Convert.ToString(dataGridViewFilter[3,row].Value));
					weight.Update(true);
					field.UploadConditionValue = weight;
				}
				else
				{
					// Other types store the cell value as is: bool, number, string or DateTime,
					// depending on the editor built in SetTableCondition.
					field.UploadConditionValue = dataGridViewFilter[2,row].Value;
				}
			}

			return deviceTable;
		}

		/// <summary>
		/// The button's DialogResult is already OK, so closing here ends the dialog with that
		/// result.
		/// </summary>
		private void ButtonOk_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Clearing changes the stored fields at once, not only the grid, so these resets stay even
		/// if the dialog is then cancelled.
		/// </summary>
		private void buttonClear_Click(object sender, EventArgs e)
		{
			foreach (Common.DeviceField field in deviceTable.fields)
			{
				field.UploadConditionType = Common.ConditionType.NONE;
				field.UploadConditionValue = null;
			}

			// Rows must be removed before SetTableCondition runs; otherwise its index-based writes
			// would hit the old rows and the new ones would be appended after them.
			dataGridViewFilter.Rows.Clear();
			SetTableCondition(deviceTable);
		}

		/// <summary>
		/// Gives each editing control an empty context menu, replacing the default text box menu.
		/// Together with the disabled clipboard copy, this keeps cut, copy and paste menus out of
		/// the grid.
		/// </summary>
		private void dataGridViewFilter_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			e.Control.ContextMenu = new System.Windows.Forms.ContextMenu();
		}

		/// <summary>
		/// Return would normally move to the next row. Marking it handled stops that move and opens
		/// the current cell's editor instead.
		/// </summary>
		private void dataGridViewFilter_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				dataGridViewFilter.BeginEdit(true);
			}
		}

		/// <summary>
		/// Needed because EditProgrammatically never starts editing on a click; BeginEdit(true)
		/// also selects the cell's existing content.
		/// </summary>
		private void dataGridViewFilter_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				dataGridViewFilter.BeginEdit(true);
			}
		}
	}
}
