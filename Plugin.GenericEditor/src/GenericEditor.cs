/*
 * A dockable editor that loads one device table from the database into a DataTable, builds a typed
 * grid column for each data column, and lets the user add, delete, copy, paste, filter, print and
 * save rows. Edits travel from the grid through bindingSourceGeneric into currentTable.
 * SaveEditorChanges hands the table to DatabaseFactory.UpdateTableData and accepts the changes
 * only when the call returns 0. Most handlers read currentTable and deviceTable, which only
 * OpenTable sets, so OpenTable has to run before them. RowChanged keeps each weight column's _raw
 * and _kg companions in step with its value and _unit columns. On Load the form joins the Win32
 * clipboard viewer chain, and it leaves the chain while closing, so clipboard changes refresh the
 * paste button.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using ZALNOMEX.ClipMon.Win32;
using Plugin.Common;
using System.Collections.Generic;


namespace Plugin.GenericEditor
{
    /// <summary>
    /// Document window holding a BindingNavigator toolbar and a DataGridView, both bound to
    /// bindingSourceGeneric; grid columns are built per table in OpenTable rather than in the
    /// designer.
    /// </summary>
    public class GenericEditor : DockContent
    {
        /// <summary>
        /// Handle of the next window in the clipboard viewer chain, as returned by
        /// SetClipboardViewer; WndProc forwards clipboard messages to it and
        /// UnregisterClipboardViewer hands it back to ChangeClipboardChain.
        /// </summary>
        private IntPtr _ClipboardViewerNext;
        /// <summary>
        /// Table being edited: its device, name, ReadOnly flag and the fields list that supplies
        /// each column's type, size, saved width and visibility; widths and visibility are written
        /// back into these fields.
        /// </summary>
        private DeviceTable deviceTable;
        /// <summary>
        /// Rows loaded by OpenTable and the data source behind bindingSourceGeneric; it is replaced
        /// on every OpenTable call and is the table checked by HasChanges and sent by
        /// SaveEditorChanges.
        /// </summary>
        private DataTable currentTable;
        /// <summary>
        /// Kept in a field so the same delegate can be detached and reattached around AcceptChanges
        /// and around RowChanged's own writes to the row.
        /// </summary>
        private DataRowChangeEventHandler dataRowChangeEventHandler;
        private ToolTip toolTip;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DataGridViewTimePickerColumn dataGridViewTimePickerColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private DataGridViewNumericBoxColumn dataGridViewNumericBoxColumn1;
        private BindingNavigator bindingNavigatorGeneric;
        private ToolStripButton bindingNavigatorAddNew;
        private ToolStripLabel bindingNavigatorCount;
        private ToolStripButton bindingNavigatorMoveFirst;
        private ToolStripButton bindingNavigatorMovePrevious;
        private ToolStripSeparator bindingNavigatorSeparator;
        private ToolStripTextBox bindingNavigatorPosition;
        private ToolStripSeparator bindingNavigatorSeparator1;
        private ToolStripButton bindingNavigatorMoveNext;
        private ToolStripButton bindingNavigatorMoveLast;
        private ToolStripSeparator bindingNavigatorSeparator2;
        private ToolStripSeparator toolStripSeparator20;
        private ToolStripButton bindingNavigatorDelete;
        private ToolStripSeparator toolStripSeparator19;
        private ToolStripSeparator toolStripSeparator18;
        private ToolStripSeparator toolStripSeparator16;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton bindingNavigatorDataFilter;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton bindingNavigatorSave;
        private DataGridView dataGridViewGeneric;
        private ToolStripButton bindingNavigatorColFilter;
        /// <summary>
        /// Sits between currentTable and the grid; the navigator moves, counts and adds rows
        /// through it, and deletes and commits in this class also go through it.
        /// </summary>
        private BindingSource bindingSourceGeneric;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton bindingNavigatorCopy;
        private ToolStripButton bindingNavigatorPaste;
        private ToolStripButton bindingNavigatorPrint;
        private PrintDocument printDocument1;
        /// <summary>
        /// Plugin key passed to every Localize call in this class.
        /// </summary>
        private string Plugin = GenericEditorCommandFacade.Plugin;
        /// <summary>
        /// Becomes true only at the very end of GenericEditor_FormClosing, after a close that was
        /// not cancelled; IsClosing reports it.
        /// </summary>
        private bool EditorClosing = false;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the designer controls first, because the tooltips set below are written onto
        /// those controls.
        /// </summary>
        public GenericEditor()
        {
            InitializeComponent();

            bindingNavigatorCopy.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_COPY");
            bindingNavigatorPaste.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_PASTE");
            bindingNavigatorDelete.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_DELETE");
            bindingNavigatorPrint.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_PRINT");
            bindingNavigatorColFilter.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_COLFILTER");
            bindingNavigatorDataFilter.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_RECFILTER");
            bindingNavigatorSave.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_SAVE");
            bindingNavigatorMoveLast.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_MOVELAST");
            bindingNavigatorMoveNext.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_MOVENEXT");
            bindingNavigatorMovePrevious.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_MOVEPREV");
            bindingNavigatorMoveFirst.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_MOVEFIRST");
            bindingNavigatorAddNew.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "BTN_ADD");
            bindingNavigatorCount.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "LAB_COUNT");
            // Initial count text, formatted with 0, shown until a table is bound.
            bindingNavigatorCount.Text = string.Format(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "LAB_COUNT_OF"), 0);
            bindingNavigatorPosition.ToolTipText = global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "LAB_POSITION");

            // Only the direct child controls, the grid and the navigator, are visited here.
            foreach (Control c in Controls)
                c.Font = SystemFonts.DefaultFont;
        }

        /// <summary>
        /// The same menu serves both the grid and the document tab.
        /// </summary>
        public void SetContextMenu(ContextMenuStrip contextMenuStrip)
        {
            dataGridViewGeneric.ContextMenuStrip = contextMenuStrip;
            TabPageContextMenuStrip = contextMenuStrip;
        }

        public bool IsClosing()
        {
            return EditorClosing;
        }

        /// <summary>
        /// Commits any pending edit, then reports true if the table holds added, deleted or
        /// modified rows; GetChanges returns null for a state with no rows. Because of the commit,
        /// calling this also ends an open cell edit.
        /// </summary>
        public bool HasChanges()
        {
            /* Make the last modifications permament */
            if (dataGridViewGeneric.CurrentRow != null)
                dataGridViewGeneric.CurrentRow.DataGridView.EndEdit();
            dataGridViewGeneric.EndEdit();
            // The grid edit is ended before the binding source's, so a typed cell value reaches
            // the DataRowView before the row edit is committed into the DataTable.
            bindingSourceGeneric.EndEdit();

            DataTable newValues = currentTable.GetChanges(DataRowState.Added);
            DataTable deletedValues = currentTable.GetChanges(DataRowState.Deleted);
            DataTable changedValues = currentTable.GetChanges(DataRowState.Modified);

            if (newValues != null || deletedValues != null || changedValues != null)
                return true;
            return false;
        }

        /// <summary>
        /// Returns true only when UpdateTableData returns 0; any other code shows a message and
        /// leaves the table's pending changes in place, so the user can correct them and save
        /// again.
        /// </summary>
        public bool SaveEditorChanges()
        {
            bool changed = false;
            Cursor.Current = Cursors.WaitCursor;

            /* Make the last modifications permament */
            if (dataGridViewGeneric.CurrentRow != null)
                dataGridViewGeneric.CurrentRow.DataGridView.EndEdit();
            dataGridViewGeneric.EndEdit();
            bindingSourceGeneric.EndEdit();

            // The whole table goes to the database layer, which reads its pending changes; the
            // integer result selects the branch below.
            int errorCode = Common.DatabaseFactory.UpdateTableData(deviceTable.Device, currentTable, false);
            switch (errorCode) {
                // Code 3022 gets the duplicate-key message, formatted with host name, table name
                // and a line break.
                case 3022:
                    Cursor.Current = Cursors.Default;
                    MessageBoxManager.Register();
                    MessageBox.Show(String.Format(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_DUPLICATE_KEY"), deviceTable.Device.HostName, deviceTable.Name, Environment.NewLine), global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_UPDATE_TABLE"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    MessageBoxManager.Unregister();
                    break;
                // Any other non-zero code shows the error number, with the host and table in the
                // title.
                default:
                    Cursor.Current = Cursors.Default;
                    MessageBoxManager.Register();
                    MessageBox.Show(String.Format(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_ERROR_NUMBER"), errorCode.ToString()), String.Format(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_UPDATE_TABLE"), deviceTable.Device.HostName, deviceTable.Name, Environment.NewLine), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    MessageBoxManager.Unregister();
                    break;
                // Success path: the handler is detached while the table is accepted, so RowChanged
                // does not run for the commit events of every row.
                case 0:
                    currentTable.RowChanged -= dataRowChangeEventHandler;
                    // Updated is stamped only if something was actually pending; a save with no
                    // changes leaves it as it was.
                    if (currentTable.GetChanges() != null)
                        deviceTable.Updated = DateTime.Now;
                    // AcceptChanges marks every row Unchanged and drops deleted rows, so a later
                    // HasChanges returns false until the next edit.
                    currentTable.AcceptChanges();
                    currentTable.RowChanged += dataRowChangeEventHandler;
                    changed = true;
                    break;
            }
            // Resets the cursor once more, because the success branch does not reset it.
            Cursor.Current = Cursors.Default;
            return changed;
        }

        /// <summary>
        /// Optionally lets the user narrow the table with the filter dialog, loads the rows,
        /// rebuilds every grid column from the field types, binds the grid and sets the toolbar
        /// state. Returns false if the dialog is cancelled or no table comes back.
        /// </summary>
        public bool OpenTable(DeviceTable deviceTable, bool filterDialog)
        {
            string primaryKey = Common.DatabaseFactory.GetPrimaryKey();

            // The field receives the object passed in, even when the dialog below is then
            // cancelled; from here on the method reads the parameter, which the dialog may
            // replace.
            this.deviceTable = deviceTable;
            if (filterDialog)
            {
                DataFilterDialog dlg = new DataFilterDialog();
                dlg.SetTableCondition(deviceTable);
                // Cancel leaves the current grid and data untouched.
                if (dlg.ShowDialog() == DialogResult.Cancel)
                    return false;
                deviceTable = dlg.GetTableCondition();
            }


            Cursor.Current = Cursors.WaitCursor;
            // The filtered table description decides which rows come back.
            currentTable = Common.DatabaseFactory.SelectTableData(deviceTable);
            if (currentTable == null)
                return false;

            // A fresh delegate is made for each newly loaded table and stored so SaveEditorChanges
            // and RowChanged can detach this same one.
            dataRowChangeEventHandler = new DataRowChangeEventHandler(RowChanged);
            currentTable.RowChanged += dataRowChangeEventHandler;
            // The data source is dropped before the columns are cleared, so the grid is empty
            // while it is rebuilt.
            dataGridViewGeneric.DataSource = null;
            dataGridViewGeneric.Columns.Clear();
            DataTypeIEC dataTypeIEC = DataTypeIEC.Error;
            foreach (DataColumn col in currentTable.Columns)
            {
                // Fallback length used only by the string case; it is replaced by the field's Size
                // when a matching field is found.
                int dataSize = 255;
                // The column kind is chosen by caption: the primary key, then the _raw and _kg
                // companions, all hidden, then _unit as a unit picker, and any other column by its
                // field's IEC type.
                if (col.Caption == primaryKey)
                {
                    DataGridViewColumn dgvcol = new DataGridViewTextBoxColumn();
                    dgvcol.DataPropertyName = col.Caption;
                    dgvcol.HeaderText = col.Caption;
                    dgvcol.Visible = false;
                    dgvcol.Name = col.ColumnName;
                    dataGridViewGeneric.Columns.Add(dgvcol);
                }
                else if (col.Caption.EndsWith("_raw"))
                {
                    DataGridViewTextBoxColumn dgvcol = new DataGridViewTextBoxColumn();
                    dgvcol.DataPropertyName = col.Caption;
                    dgvcol.HeaderText = col.Caption;
                    dgvcol.Visible = false;
                    dgvcol.Name = col.ColumnName;
                    dataGridViewGeneric.Columns.Add(dgvcol);
                    // New rows start with an empty Weight serialized to XML, so RowChanged can
                    // always deserialize this column.
                    col.DefaultValue = Common.Serialize.XmlSerializeToString<Weight>(new Weight());
                }
                else if (col.Caption.EndsWith("_kg"))
                {
                    DataGridViewNumericBoxColumn dgvcol = new DataGridViewNumericBoxColumn();
                    dgvcol.DataPropertyName = col.Caption;
                    dgvcol.HeaderText = col.Caption;
                    dgvcol.Name = col.ColumnName;
                    dataGridViewGeneric.Columns.Add(dgvcol);
                    dgvcol.Visible = false;
                    // New rows start with a kilogram value of "0".
                    col.DefaultValue = "0";
                }
                else
                {
                    // A _unit column has no field of its own and is always given the unit picker.
                    if (col.Caption.EndsWith("_unit"))
                    {
                        dataTypeIEC = DataTypeIEC.WEIGHT_UNIT;
                    }
                    else
                    {
                        // The field is matched case-insensitively. A column with no field of the
                        // same name makes Find return null and throws here, so every plain column
                        // needs a field.
                        dataTypeIEC = deviceTable.fields.Find(delegate(DeviceField p) { return p.Ident.ToLower() == col.Caption.ToLower(); }).DataTypeIEC;
                        dataSize = deviceTable.fields.Find(delegate(DeviceField p) { return p.Ident.ToLower() == col.Caption.ToLower(); }).Size;
                    }

                    // Chooses the editor control and default value for each type. For example, a
                    // field with Size 20 and type STRING gives a text column limited to 20
                    // characters.
                    switch (dataTypeIEC)
                    {
                        case DataTypeIEC.WEIGHT_UNIT:
                            DataGridViewComboBoxColumn comboColumn = new DataGridViewComboBoxColumn();
                            comboColumn.DataPropertyName = col.Caption;
                            // The unit column gets a blank header.
                            comboColumn.HeaderText = "";
                            comboColumn.Name = col.ColumnName;
                            comboColumn.SortMode = DataGridViewColumnSortMode.Automatic;
                            // The picker offers only these strings. A stored unit outside the list
                            // raises the grid's DataError, which dataGridViewGeneric_DataError
                            // ignores.
                            string[] weightUnits = { "mg", "g", "kg", "t", "lb", "oz", "s", "l", "ml", "%", "pcs", "ct", "u5", "u6", "" };
                            comboColumn.Items.AddRange(weightUnits);
                            comboColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
                            dataGridViewGeneric.Columns.Add(comboColumn);
                            // New rows default to kilograms.
                            col.DefaultValue = "kg";
                            break;
                        case DataTypeIEC.BOOL:
                            DataGridViewCheckBoxColumn checkBoxColumn = new DataGridViewCheckBoxColumn();
                            checkBoxColumn.DataPropertyName = col.Caption;
                            checkBoxColumn.HeaderText = col.Caption;
                            checkBoxColumn.Name = col.ColumnName;
                            checkBoxColumn.SortMode = DataGridViewColumnSortMode.Automatic;
                            dataGridViewGeneric.Columns.Add(checkBoxColumn);
                            col.DefaultValue = false;
                            break;
                        case DataTypeIEC.STRING:
                        case DataTypeIEC.WSTRING:
                            DataGridViewTextBoxColumn stringColumn = new DataGridViewTextBoxColumn();
                            stringColumn.DataPropertyName = col.Caption;
                            stringColumn.HeaderText = col.Caption;
                            stringColumn.Name = col.ColumnName;
                            stringColumn.MaxInputLength = dataSize;
                            dataGridViewGeneric.Columns.Add(stringColumn);
                            // New text cells start as "?".
                            col.DefaultValue = "?";
                            break;
                        case DataTypeIEC.SINT:
                        case DataTypeIEC.INT:
                            DataGridViewNumericBoxColumn intColumn = new DataGridViewNumericBoxColumn();
                            intColumn.DataPropertyName = col.Caption;
                            intColumn.DecimalLength = 0;
                            intColumn.HeaderText = col.Caption;
                            intColumn.Name = col.ColumnName;
                            dataGridViewGeneric.Columns.Add(intColumn);
                            col.DefaultValue = 0;
                            // SINT, INT and UINT columns are not sortable; the other numeric types
                            // keep the grid's default sort mode.
                            intColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                            break;
                        case DataTypeIEC.UINT:
                            DataGridViewNumericBoxColumn uintColumn = new DataGridViewNumericBoxColumn();
                            uintColumn.DataPropertyName = col.Caption;
                            uintColumn.DecimalLength = 0;
                            uintColumn.HeaderText = col.Caption;
                            uintColumn.Name = col.ColumnName;
                            uintColumn.AllowNegative = false;
                            dataGridViewGeneric.Columns.Add(uintColumn);
                            col.DefaultValue = 0;
                            uintColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                            break;
                        case DataTypeIEC.DINT:
                        case DataTypeIEC.UDINT:
                        case DataTypeIEC.ULINT:
                            DataGridViewNumericBoxColumn dintColumn = new DataGridViewNumericBoxColumn();
                            dintColumn.DataPropertyName = col.Caption;
                            dintColumn.DecimalLength = 0;
                            dintColumn.HeaderText = col.Caption;
                            dintColumn.Name = col.ColumnName;
                            dintColumn.AllowNegative = false;
                            dataGridViewGeneric.Columns.Add(dintColumn);
                            col.DefaultValue = 0;
                            break;
                        case DataTypeIEC.LINT:
                        case DataTypeIEC.TIME:
                        case DataTypeIEC.LTIME:
                            DataGridViewNumericBoxColumn lintColumn = new DataGridViewNumericBoxColumn();
                            lintColumn.DataPropertyName = col.Caption;
                            lintColumn.DecimalLength = 0;
                            lintColumn.HeaderText = col.Caption; lintColumn.Name = col.ColumnName;
                            dataGridViewGeneric.Columns.Add(lintColumn);
                            col.DefaultValue = 0;
                            break;
                        case DataTypeIEC.BYTE:
                            DataGridViewNumericBoxColumn byteColumn = new DataGridViewNumericBoxColumn();
                            byteColumn.DataPropertyName = col.Caption;
                            byteColumn.DecimalLength = 0;
                            byteColumn.AllowNegative = false;
                            // Input is limited to three characters and no sign.
                            byteColumn.MaxInputLength = 3;
                            byteColumn.HeaderText = col.Caption;
                            byteColumn.Name = col.ColumnName;
                            dataGridViewGeneric.Columns.Add(byteColumn);
                            col.DefaultValue = 0;
                            break;
                        case DataTypeIEC.REAL:
                        case DataTypeIEC.LREAL:
                        case DataTypeIEC.WEIGHT:
                            DataGridViewNumericBoxColumn realColumn = new DataGridViewNumericBoxColumn();
                            realColumn.DataPropertyName = col.Caption;
                            // REAL, LREAL and WEIGHT columns allow six decimal places.
                            realColumn.DecimalLength = 6;
                            realColumn.HeaderText = col.Caption;
                            realColumn.Name = col.ColumnName;
                            dataGridViewGeneric.Columns.Add(realColumn);
                            col.DefaultValue = 0;
                            break;
                        case DataTypeIEC.WORD:
                            DataGridViewNumericBoxColumn wordColumn = new DataGridViewNumericBoxColumn();
                            wordColumn.DataPropertyName = col.Caption;
                            wordColumn.DecimalLength = 3;
                            wordColumn.HeaderText = col.Caption;
                            wordColumn.Name = col.ColumnName;
                            dataGridViewGeneric.Columns.Add(wordColumn);
                            col.DefaultValue = 0;
                            break;
                        case DataTypeIEC.DWORD:
                            DataGridViewNumericBoxColumn dwordColumn = new DataGridViewNumericBoxColumn();
                            dwordColumn.DataPropertyName = col.Caption;
                            dwordColumn.DecimalLength = 0;
                            dwordColumn.HeaderText = col.Caption;
                            dwordColumn.AllowNegative = false;
                            dwordColumn.Name = col.ColumnName;
                            dataGridViewGeneric.Columns.Add(dwordColumn);
                            col.DefaultValue = 0;
                            break;
                        case DataTypeIEC.DATE:
                            DataGridViewTimePickerColumn dateColumn = new DataGridViewTimePickerColumn();
                            dateColumn.DataPropertyName = col.Caption;
                            dateColumn.HeaderText = col.Caption;
                            dateColumn.Name = col.ColumnName;
                            dateColumn.SortMode = DataGridViewColumnSortMode.Automatic;
                            dataGridViewGeneric.Columns.Add(dateColumn);
                            // DefaultValue is evaluated once, here, so every row added later gets
                            // the time at which the table was opened, not the time of adding.
                            col.DefaultValue = DateTime.Now;
                            DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
                            // Standard .NET format strings: "d" is the short date, "T" below the
                            // long time and "G" the general date with long time.
                            dataGridViewCellStyle.Format = "d";
                            dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                            dateColumn.DefaultCellStyle = dataGridViewCellStyle;
                            break;
                        case DataTypeIEC.TOD:
                            DataGridViewTimePickerColumn timeOfDayColumn = new DataGridViewTimePickerColumn();
                            timeOfDayColumn.DataPropertyName = col.Caption;
                            timeOfDayColumn.HeaderText = col.Caption;
                            timeOfDayColumn.Name = col.ColumnName;
                            timeOfDayColumn.SortMode = DataGridViewColumnSortMode.Automatic;
                            dataGridViewGeneric.Columns.Add(timeOfDayColumn);
                            col.DefaultValue = DateTime.Now;
                            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
                            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleRight;
                            dataGridViewCellStyle1.Format = "T";
                            timeOfDayColumn.DefaultCellStyle = dataGridViewCellStyle1;
                            break;
                        case DataTypeIEC.DT:
                            DataGridViewTimePickerColumn dateTimeColumn = new DataGridViewTimePickerColumn();
                            dateTimeColumn.DataPropertyName = col.Caption;
                            dateTimeColumn.HeaderText = col.Caption;
                            dateTimeColumn.Name = col.ColumnName;
                            dateTimeColumn.SortMode = DataGridViewColumnSortMode.Automatic;
                            dataGridViewGeneric.Columns.Add(dateTimeColumn);
                            col.DefaultValue = DateTime.Now;
                            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
                            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleRight;
                            dataGridViewCellStyle2.Format = "G";
                            dateTimeColumn.DefaultCellStyle = dataGridViewCellStyle2;
                            break;
                        // NULL and unknown types get no grid column; their values stay in
                        // currentTable but are not shown.
                        case DataTypeIEC.NULL:
                            break;
                        default:
                            break;
                    }
                }
            }
            // Switched off before binding, so the grid shows only the columns built above and does
            // not add its own for the skipped NULL columns.
            dataGridViewGeneric.AutoGenerateColumns = false;

            bindingSourceGeneric.DataSource = currentTable;
            dataGridViewGeneric.DataSource = bindingSourceGeneric;

            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // Second pass: applies each field's saved width and visibility, and stores its IEC
            // type in the column's Tag.
            foreach (DataGridViewColumn column in dataGridViewGeneric.Columns)
            {
                if (column.DataPropertyName == primaryKey)
                {
                    column.Visible = false;
                }
                else
                {
                    // Unlike the lookup above, this match is case-sensitive and uses the column
                    // name; columns with no matching field, such as the weight companions, keep
                    // the visibility set above.
                    DeviceField deviceCol = deviceTable.fields.Find(delegate(DeviceField p) { return p.Ident == column.Name; });
                    if (deviceCol != null)
                    {
                        // A width of 0 or less means none was saved, and the grid's own width is
                        // kept.
                        if (deviceCol.ColumnWidth > 0)
                            column.Width = deviceCol.ColumnWidth;
                        column.Visible = deviceCol.ColumnVisible;
                        column.Tag = deviceCol.DataTypeIEC;
                    }
                }
            }

            // A read-only table locks the grid and turns off add, delete and paste; otherwise
            // paste depends on the clipboard and delete on there being any rows.
            if (deviceTable.ReadOnly)
            {
                dataGridViewGeneric.ReadOnly = true;
                bindingNavigatorAddNew.Enabled = false;
                bindingNavigatorDelete.Enabled = false;
                bindingNavigatorPaste.Enabled = false;
            }
            else
            {
                UpdatePasteButton();
                if (dataGridViewGeneric.Rows.Count == 0)
                    bindingNavigatorDelete.Enabled = false;
                else
                    bindingNavigatorDelete.Enabled = true;
            }
            Cursor.Current = Cursors.Default;
            return true;
        }

        /// <summary>
        /// Turns paste on only when the clipboard holds a GenericTable with the same name whose
        /// columns match currentTable's columns from index 1 on, by name and in order. It runs from
        /// OpenTable and on every WM_DRAWCLIPBOARD.
        /// </summary>
        public void UpdatePasteButton()
        {
            DataObject dataObject = (DataObject)Clipboard.GetDataObject();
            if (dataObject == null)
            {
                bindingNavigatorPaste.Enabled = false;
                return;
            }

            // The clipboard format key is the full type name, the same key that
            // bindingNavigatorCopy_Click writes.
            if (dataObject.GetDataPresent(typeof(GenericTable).ToString()))
            {
                GenericTable clipboardTable = dataObject.GetData(typeof(GenericTable).ToString()) as GenericTable;
                if (clipboardTable == null)
                {
                    bindingNavigatorPaste.Enabled = false;
                    return;
                }

                // Side effect: every check that finds a GenericTable clears the grid's selection,
                // including checks triggered by clipboard changes from other windows.
                dataGridViewGeneric.ClearSelection();

                if (clipboardTable.Name != currentTable.TableName)
                {
                    bindingNavigatorPaste.Enabled = false;
                    return;
                }

                // Table column 0 is never compared; clipboard column k is checked against table
                // column k+1.
                int i = 1;
                DataColumn col;
                foreach (GenericColumn clipboardColumn in clipboardTable.Columns)
                {
                    // Example: table columns [c0, a, b]. Clipboard [a, b] enables paste; clipboard
                    // [a, b, x] reaches i = 3, finds no column and disables it. A clipboard with
                    // fewer columns, such as [a], still passes.
                    col = i < currentTable.Columns.Count ? currentTable.Columns[i++] : null;
                    if (col == null)
                    {
                        bindingNavigatorPaste.Enabled = false;
                        return;
                    }
                    if (clipboardColumn.Name != col.ColumnName)
                    {
                        bindingNavigatorPaste.Enabled = false;
                        return;
                    }
                }
                bindingNavigatorPaste.Enabled = true;
            }
            else
            {
                bindingNavigatorPaste.Enabled = false;
            }
        }

        /// <summary>
        /// Lets the user show or hide columns, then applies the choice both to the grid and to the
        /// fields' ColumnVisible, so the choice is kept in deviceTable.
        /// </summary>
        private void bindingNavigatorColFilter_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            string primaryKey = Common.DatabaseFactory.GetPrimaryKey();

            ColumnFilterDialog cfd = new ColumnFilterDialog();
            List<string> tableColumns = new List<string>();
            foreach (DataColumn col in currentTable.Columns)
            {
                // The primary key and the weight companion columns are not offered; a column is
                // listed only if it has a field, matched case-sensitively by name.
                if (col.ColumnName == primaryKey || col.ColumnName.EndsWith("_raw") || col.ColumnName.EndsWith("_kg") || col.ColumnName.EndsWith("_unit"))
                    continue;

                tableColumns.Add(col.ColumnName);
                DeviceField deviceCol = deviceTable.fields.Find(delegate(DeviceField p) { return p.Ident == col.ColumnName; });
                if (deviceCol != null)
                {
                    cfd.AddColumn(col.ColumnName, deviceCol.ColumnVisible);
                }

            }
            // Any column the dialog did not offer is never checked, so on OK the loop below hides
            // it, including the primary key, _raw and _kg columns and any column without a field.
            if (cfd.ShowDialog() == DialogResult.OK)
            {
                CheckedListBox columnSelection = cfd.GetSelectedColumns();
                foreach (DataColumn col in currentTable.Columns)
                {
                    // _unit columns are skipped here and follow their value column below; columns
                    // that have no grid column, such as NULL types, are skipped too.
                    if (col.ColumnName.EndsWith("_unit") || dataGridViewGeneric.Columns[col.ColumnName] == null)
                        continue;

                    if (columnSelection.CheckedItems.Contains(col.ColumnName))
                    {
                        dataGridViewGeneric.Columns[col.ColumnName].Visible = true;
                        DeviceField deviceCol = deviceTable.fields.Find(delegate(DeviceField p) { return p.Ident == col.ColumnName; });
                        if (deviceCol != null)
                        {
                            deviceCol.ColumnVisible = true;
                        }
                        // Showing or hiding column "w" applies the same to "w_unit" when that
                        // column exists.
                        if (dataGridViewGeneric.Columns[col.ColumnName + "_unit"] != null)
                        {
                            dataGridViewGeneric.Columns[col.ColumnName + "_unit"].Visible = true;
                        }
                    }
                    else
                    {
                        dataGridViewGeneric.Columns[col.ColumnName].Visible = false;
                        DeviceField deviceCol = deviceTable.fields.Find(delegate(DeviceField p) { return p.Ident == col.ColumnName; });
                        if (deviceCol != null)
                        {
                            deviceCol.ColumnVisible = false;
                        }
                        if (dataGridViewGeneric.Columns[col.ColumnName + "_unit"] != null)
                        {
                            dataGridViewGeneric.Columns[col.ColumnName + "_unit"].Visible = false;
                        }
                    }
                }
            }
            Cursor.Current = Cursors.Default;
            return;
        }

        /// <summary>
        /// The navigator's own AddNewItem wiring is attached earlier in InitializeComponent, so its
        /// AddNew has already added the row when this handler runs.
        /// </summary>
        private void bindingNavigatorAddNewItem_Click(object sender, EventArgs e)
        {
            if (deviceTable.ReadOnly)
            {
                MessageBoxManager.Register();
                MessageBox.Show(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_NOT_CHANGED"), bindingNavigatorAddNew.ToolTipText, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                MessageBoxManager.Unregister();
                return;
            }

            // Mono's BindingSource.AddNew leaves the position where it was, and Mono's grid shows the
            // committed new row twice: the edit is ended at the new row and the grid's rows rebuilt.
            bindingSourceGeneric.MoveLast();
            bindingSourceGeneric.EndEdit();
            bindingSourceGeneric.ResetBindings(false);
            // The delete button follows the row count after the new row is committed.
            if (dataGridViewGeneric.Rows.Count == 0 || deviceTable.ReadOnly)
                bindingNavigatorDelete.Enabled = false;
            else
                bindingNavigatorDelete.Enabled = true;
        }

        /// <summary>
        /// If there are unsaved changes, the user is asked to save. Yes with a failed save cancels
        /// the close; No discards the changes. Afterwards column widths are kept in the fields, the
        /// editor is removed from the facade and the clipboard chain is left.
        /// </summary>
        private void GenericEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (HasChanges())
            {
                MessageBoxManager.Register();
                // GetChanges is non-null here because HasChanges just returned true.
                if (MessageBox.Show(String.Format(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_CHANGED"), currentTable.GetChanges().TableName), bindingNavigatorSave.ToolTipText, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    MessageBoxManager.Unregister();
                    if (!SaveEditorChanges())
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                MessageBoxManager.Unregister();
            }

            // Current column widths go back into the matching fields, so the next OpenTable
            // restores them.
            foreach (DataGridViewColumn column in dataGridViewGeneric.Columns)
            {
                DeviceField deviceCol = deviceTable.fields.Find(delegate(DeviceField p) { return p.Ident == column.Name; });
                if (deviceCol != null)
                {
                    deviceCol.ColumnWidth = column.Width;
                }
            }
            // Tag must be a string or null; it is the key under which the facade holds this
            // editor.
            GenericEditorCommandFacade.RemoveEditor((string)Tag);
            UnregisterClipboardViewer();
            // Set last, so IsClosing reports true only once the close is going ahead.
            EditorClosing = true;
        }

        /// <summary>
        /// Read-only tables get a message; otherwise the result of SaveEditorChanges is not used
        /// here.
        /// </summary>
        private void bindingNavigatorSave_Click(object sender, EventArgs e)
        {
            if (deviceTable.ReadOnly)
            {
                MessageBoxManager.Register();
                MessageBox.Show(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_NOT_CHANGED"), bindingNavigatorSave.ToolTipText, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                MessageBoxManager.Unregister();
                return;
            }

            SaveEditorChanges();
            return;
        }

        /// <summary>
        /// Offers to save pending changes, then reopens the table through the filter dialog.
        /// Answering No discards the edits, because OpenTable reloads the rows from the database.
        /// </summary>
        private void bindingNavigatorDataFilter_Click(object sender, EventArgs e)
        {
            if (HasChanges())
            {
                MessageBoxManager.Register();
                if (MessageBox.Show(String.Format(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_CHANGED"), currentTable.GetChanges().TableName), bindingNavigatorSave.ToolTipText, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    MessageBoxManager.Unregister();
                    // A failed save stops the refilter, so unsaved edits are not lost to the
                    // reload.
                    if (!SaveEditorChanges())
                    {
                        return;
                    }
                }
                MessageBoxManager.Unregister();
            }

            // Widths are kept before the grid columns are rebuilt by OpenTable.
            foreach (DataGridViewColumn column in dataGridViewGeneric.Columns)
            {
                DeviceField deviceCol = deviceTable.fields.Find(delegate(DeviceField p) { return p.Ident == column.Name; });
                if (deviceCol != null)
                {
                    deviceCol.ColumnWidth = column.Width;
                }
            }
            // If the dialog is cancelled, OpenTable returns before reloading and the current grid
            // stays.
            OpenTable(deviceTable, true);
        }

        /// <summary>
        /// Copies the fully selected rows into a GenericTable that records the table name, the
        /// device's application, its version, its host name and each column's type, and puts it on
        /// the clipboard. Table column 0 is left out, matching the checks in UpdatePasteButton and
        /// the paste handler.
        /// </summary>
        private void bindingNavigatorCopy_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            
            try
            {
                /* Make the last modifications permament */
                if (dataGridViewGeneric.CurrentRow != null)
                    dataGridViewGeneric.CurrentRow.DataGridView.EndEdit();
                dataGridViewGeneric.EndEdit();
                bindingSourceGeneric.EndEdit();
                
                DataGridViewSelectedRowCollection dataGridViewRowCollection = dataGridViewGeneric.SelectedRows;
                GenericTable clipboardTable = new GenericTable();
                clipboardTable.Name = currentTable.TableName;
                clipboardTable.Application = deviceTable.Device.Application;
                clipboardTable.ApplicationVersion = deviceTable.Device.ApplicationVersion;
                clipboardTable.DeviceName = deviceTable.Device.HostName;
                // Column types come from the name suffix for weight companions, or from the field
                // with exactly the same name; a column with no such field makes Find return null
                // and throws.
                for (int i = 1; i < currentTable.Columns.Count; i++)
                {
                    GenericColumn clipboardColumn = new GenericColumn();
                    clipboardTable.Columns.Add(clipboardColumn);
                    clipboardColumn.Name = currentTable.Columns[i].ColumnName;
                    if (clipboardColumn.Name.EndsWith("_raw"))
                    {
                        clipboardColumn.DataTypeIEC = DataTypeIEC.WEIGHT_RAW;
                    }
                    else if (clipboardColumn.Name.EndsWith("_kg"))
                    {
                        clipboardColumn.DataTypeIEC = DataTypeIEC.WEIGHT_KG;
                    }
                    else if (clipboardColumn.Name.EndsWith("_unit"))
                    {
                        clipboardColumn.DataTypeIEC = DataTypeIEC.WEIGHT_UNIT;
                    }
                    else
                    {
                        clipboardColumn.DataTypeIEC = deviceTable.fields.Find(delegate(DeviceField p) { return p.Ident == clipboardColumn.Name; }).DataTypeIEC;
                    }
                }
                // copy values
                for (int i = 0; i < dataGridViewRowCollection.Count; i++)
                {
                    GenericRow clipboardRow = new GenericRow();
                    clipboardTable.Rows.Add(clipboardRow);
                    for (int j = 1; j < currentTable.Columns.Count; j++)
                    {
                        GenericCell clipboardCell = new GenericCell();
                        // The DataRowView is indexed by table column j, and the matching clipboard
                        // column sits one lower: j = 1 pairs with Columns[0].
                        clipboardCell.Value = ((DataRowView)dataGridViewRowCollection[i].DataBoundItem)[j];
                        clipboardCell.Row = clipboardRow;
                        clipboardRow.Cells.Add(clipboardCell);
                        clipboardCell.Column = clipboardTable.Columns[j - 1];
                    }
                }
                DataObject dataObject = new DataObject();
                // Stored under the full type name, the key that UpdatePasteButton and the paste
                // handler look for.
                dataObject.SetData(typeof(GenericTable).ToString(), clipboardTable);
                Clipboard.SetDataObject(dataObject);
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
               // Ignore
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Appends one new row for each clipboard row after checking, as UpdatePasteButton does,
        /// that the clipboard holds a GenericTable with the same name and matching columns; each
        /// failure shows its own message.
        /// </summary>
        private void bindingNavigatorPaste_Click(object sender, EventArgs e)
        {
            if (deviceTable.ReadOnly)
            {
                MessageBoxManager.Register();
                MessageBox.Show(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_NOT_CHANGED"), bindingNavigatorAddNew.ToolTipText, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                MessageBoxManager.Unregister();
                return;
            }

            // Cast to DataObject because GetData here is called with a format string.
            DataObject dataObject = (DataObject)Clipboard.GetDataObject();
            if (dataObject == null)
            {
                MessageBoxManager.Register();
                MessageBox.Show(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_SCHEMA_MISMATCH"), bindingNavigatorPaste.ToolTipText, MessageBoxButtons.OK, MessageBoxIcon.Error);
                MessageBoxManager.Unregister();
                return;
            }
            
            Cursor.Current = Cursors.WaitCursor;
            if (dataObject.GetDataPresent(typeof(GenericTable).ToString()))
            {
                GenericTable clipboardTable = dataObject.GetData(typeof(GenericTable).ToString()) as GenericTable;
                if (clipboardTable == null)
                {
                    Cursor.Current = Cursors.Default;
                    MessageBoxManager.Register();
                    MessageBox.Show(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_SCHEMA_MISMATCH"), bindingNavigatorPaste.ToolTipText, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                    return;
                }

                dataGridViewGeneric.ClearSelection();

                if (clipboardTable.Name != currentTable.TableName)
                {
                    Cursor.Current = Cursors.Default;
                    MessageBoxManager.Register();
                    MessageBox.Show(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_NAME_MISMATCH"), bindingNavigatorPaste.ToolTipText, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                    return;
                }
 
                // Same rule as in UpdatePasteButton: clipboard column i must have the same name as
                // table column i+1.
                for (int i = 0; i < clipboardTable.Columns.Count; i++)
                {
                    DataColumn col = i + 1 < currentTable.Columns.Count ? currentTable.Columns[i + 1] : null;
                    if (col == null)
                    {
                        Cursor.Current = Cursors.Default;
                        MessageBoxManager.Register();
                        MessageBox.Show(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_COLUMN_MISMATCH"), bindingNavigatorPaste.ToolTipText, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        MessageBoxManager.Unregister();
                        return;
                    }
                    if (clipboardTable.Columns[i].Name != col.ColumnName)
                    {
                        Cursor.Current = Cursors.Default;
                        MessageBoxManager.Register();
                        MessageBox.Show(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_COLUMN_MISMATCH"), bindingNavigatorPaste.ToolTipText, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        MessageBoxManager.Unregister();
                        return;
                    }
                }

                // One slot longer than the clipboard columns, so slot j lines up with table column
                // j; slot 0 is never written and stays null.
                object[] colValues = new object[clipboardTable.Columns.Count + 1];

                for (int i = 0; i < clipboardTable.Rows.Count; i++)
                {
                    DataRow dataRow = currentTable.NewRow();
                    GenericRow clipboardRow = clipboardTable.Rows[i];
                    // Example: two clipboard columns give an array of length 3, and cells 0 and 1
                    // go into slots 1 and 2.
                    for (int j = 1; j <= clipboardRow.Cells.Count && j < colValues.Length; j++)
                    {
                        colValues[j] = clipboardRow.Cells[j - 1].Value;
                    }
                    dataRow.ItemArray = colValues;
                    // Adding the row raises RowChanged with Add, so the weight companions of the
                    // pasted row are recomputed.
                    currentTable.Rows.Add(dataRow);
                }
            }
            else
            {
                Cursor.Current = Cursors.Default;
                MessageBoxManager.Register();
                MessageBox.Show(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_SCHEMA_MISMATCH"), bindingNavigatorPaste.ToolTipText, MessageBoxButtons.OK, MessageBoxIcon.Error);
                MessageBoxManager.Unregister();
            }
            // Runs on the paths that reach the end, including the format mismatch.
            if (dataGridViewGeneric.Rows.Count == 0 || deviceTable.ReadOnly)
                bindingNavigatorDelete.Enabled = false;
            else
                bindingNavigatorDelete.Enabled = true;
            Cursor.Current = Cursors.Default;
            return;
        }

        /// <summary>
        /// SelectedRows only holds rows selected as a whole, so copy stays off while only cells are
        /// selected.
        /// </summary>
        private void dataGridViewGeneric_SelectionChanged(object sender, EventArgs e)
        {
            DataGridViewSelectedRowCollection dataGridViewRowCollection = dataGridViewGeneric.SelectedRows;
            if (dataGridViewRowCollection.Count > 0)
                bindingNavigatorCopy.Enabled = true;
            else
                bindingNavigatorCopy.Enabled = false;
        }

        /// <summary>
        /// Deletes the selected rows, or the current row when none is selected, then updates the
        /// delete button. Rows removed through the binding source are marked Deleted in
        /// currentTable, so the next save sends them.
        /// </summary>
        private void bindingNavigatorDelete_Click(object sender, EventArgs e)
        {
            if (deviceTable.ReadOnly)
            {
                MessageBoxManager.Register();
                MessageBox.Show(global::Plugin.Common.Localization.Extensions.Localize(this.Plugin, "MSG_TABLE_NOT_CHANGED"), bindingNavigatorDelete.ToolTipText, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                MessageBoxManager.Unregister();
                return;
            }

            DataGridViewSelectedRowCollection dataGridViewRowCollection = dataGridViewGeneric.SelectedRows;
            if (dataGridViewRowCollection.Count > 0)
            {
                // When every row is selected, the grid is unbound while the first item is removed
                // once per selected row and then rebound; for example, 5 selected rows mean 5
                // calls to RemoveAt(0).
                if (dataGridViewGeneric.RowCount == dataGridViewRowCollection.Count)
                {
                    dataGridViewGeneric.DataSource = null;
                    for (int i = 0; i < dataGridViewRowCollection.Count; i++)
                        bindingSourceGeneric.RemoveAt(0);
                    dataGridViewGeneric.DataSource = bindingSourceGeneric;
                }
                else
                {
                    dataGridViewGeneric.SuspendLayout();
                    foreach (DataGridViewRow dataGridViewRow in dataGridViewRowCollection)
                    {
                        // Through the binding source: Mono's grid removes a bound row from the grid only.
                        bindingSourceGeneric.Remove(dataGridViewRow.DataBoundItem);
                    }
                    dataGridViewGeneric.ResumeLayout();
                }
                // Commits the removal through the binding source.
                bindingSourceGeneric.EndEdit();
            }
            else
            {
                // With no selection, only the row at the binding source's current position goes.
                bindingSourceGeneric.RemoveCurrent();
                bindingSourceGeneric.EndEdit();
            }
            if (dataGridViewGeneric.Rows.Count == 0 || deviceTable.ReadOnly)
                bindingNavigatorDelete.Enabled = false;
            else
                bindingNavigatorDelete.Enabled = true;
        }

        /// <summary>
        /// The window handle exists by Load, so the form can register as a clipboard viewer here.
        /// </summary>
        private void GenericEditor_Load(object sender, EventArgs e)
        {
            RegisterClipboardViewer();
        }

        private void RegisterClipboardViewer()
        {
            // SetClipboardViewer returns the previous first viewer, which becomes this window's
            // next; Windows then sends this window WM_DRAWCLIPBOARD.
            _ClipboardViewerNext = User32.SetClipboardViewer(Handle);
        }

        private void UnregisterClipboardViewer()
        {
            // Removes this window from the chain and links its predecessor to
            // _ClipboardViewerNext.
            User32.ChangeClipboardChain(Handle, _ClipboardViewerNext);
        }

        /// <summary>
        /// Draws the 1-based row number, centered within the row header's width, after each row is
        /// painted; for example row index 0 shows "1".
        /// </summary>
        private void dataGridViewGeneric_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            DataGridView dgv = sender as DataGridView;

            // Draw row number
            string rowNumber = (e.RowIndex + 1).ToString();
            StringFormat format = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            Rectangle rowRect = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, dgv.RowHeadersWidth, e.RowBounds.Height);
            e.Graphics.DrawString(rowNumber, this.Font, SystemBrushes.ControlText, rowRect, format);
            format.Dispose();
        }

        /// <summary>
        /// Handles the two clipboard chain messages itself and passes all others to the base class.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch ((Msgs)m.Msg)
            {
                // Refreshes the paste button for the new clipboard content, then passes the
                // message on so later viewers in the chain are notified too.
                case Msgs.WM_DRAWCLIPBOARD:
                    UpdatePasteButton();
                    User32.SendMessage(_ClipboardViewerNext, m.Msg, m.WParam, m.LParam);
                    break;
                case Msgs.WM_CHANGECBCHAIN:
                    // WPARAM is the HWND that is being removed
                    // LPARAM is the next HWND in the chain
                    if (m.WParam == _ClipboardViewerNext)
                    {
                        // _ClipboardViewerNext is being removed so update to the next one in the chain
                        _ClipboardViewerNext = m.LParam;
                    }
                    else
                    {
                        User32.SendMessage(_ClipboardViewerNext, m.Msg, m.WParam, m.LParam);
                    }
                    break;
                // Only messages other than the two clipboard chain messages reach the base class.
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// On an added or changed row, rebuilds each WEIGHT field's _raw XML and _kg value from its
        /// value and _unit columns when they no longer agree with the stored raw weight.
        /// </summary>
        private void RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Action is a flags enum; only Add and Change are handled, and Delete and Commit
            // events pass through untouched.
            if ((e.Action & DataRowAction.Add) != 0 || (e.Action & DataRowAction.Change) != 0)
            {
                    // Detached while writing the companion columns, because each write to e.Row
                    // raises RowChanged again.
                    currentTable.RowChanged -= dataRowChangeEventHandler;
                    foreach (DeviceField deviceColumn in deviceTable.fields)
                    {
                        if (deviceColumn.DataTypeIEC == DataTypeIEC.WEIGHT)
                        {
                            // Every WEIGHT field needs "_unit" and "_raw" columns in the table; a
                            // missing column makes the row indexer throw. The unit is found by
                            // matching the column's text against the WeightUnit descriptions.
                            WeightUnit unit = EnumEx.GetValueFromDescription<WeightUnit>(Convert.ToString(e.Row[deviceColumn.Ident + "_unit"]));
                            double value = Convert.ToDouble(e.Row[deviceColumn.Ident]);
                            string xmlRaw = Convert.ToString(e.Row[deviceColumn.Ident + "_raw"]);
                            Weight rawWeight = Serialize.XmlDeserializeFromString<Weight>(xmlRaw);
                            // Exact comparison: the row is rewritten only when the unit or the
                            // value differs from the stored raw weight; otherwise nothing is
                            // written.
                            if (rawWeight.Unit != unit || rawWeight.Value != value)
                            {
                                rawWeight.Value = Convert.ToDouble(e.Row[deviceColumn.Ident]);
                                rawWeight.Unit = unit;
                                rawWeight.Update(true, true);
                                e.Row[deviceColumn.Ident + "_raw"] = Serialize.XmlSerializeToString<Weight>(rawWeight);
                                // The _kg column takes the ValueKg that Update produced from the
                                // new value and unit.
                                e.Row[deviceColumn.Ident + "_kg"] = rawWeight.ValueKg;
                            }
                        }
                    }
                    // Reattached on every path through this branch, so later edits are tracked
                    // again.
                    currentTable.RowChanged += dataRowChangeEventHandler;
            }
        }

        /// <summary>
        /// Printing of the grid as currently shown is left to the facade, together with the table
        /// description.
        /// </summary>
        private void bindingNavigatorPrint_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            GenericEditorCommandFacade.PrintDataGridView(dataGridViewGeneric, deviceTable);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Handling the event with an empty body stops the grid from showing its own error dialog,
        /// for example for a unit not in the picker list.
        /// </summary>
        private void dataGridViewGeneric_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            /* Data errors of the grid are ignored. */
        }

        /// <summary>
        /// An empty menu replaces the editing control's built-in one, so right-clicking while
        /// editing offers no items.
        /// </summary>
        private void dataGridViewGeneric_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            e.Control.ContextMenu = new ContextMenu();
        }

        /// <summary>
        /// With EditMode set to EditProgrammatically, Enter and a left click are how editing
        /// starts; Handled stops the grid's usual move to the next row.
        /// </summary>
        private void dataGridViewGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                dataGridViewGeneric.BeginEdit(true);
            }
        }

        /// <summary>
        /// A left click opens the current cell for editing, with its content selected.
        /// </summary>
        private void dataGridViewGeneric_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (dataGridViewGeneric.CurrentCell != null)
                    dataGridViewGeneric.BeginEdit(true);
            }
        }

        /// <summary>
        /// Disposes the designer's component container, which owns the tooltip, navigator and
        /// binding source.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer controls. The navigator gets no DeleteItem, so deletion runs only
        /// through bindingNavigatorDelete_Click, but AddNewItem is wired to the binding source. The
        /// grid does not let the user add, delete or resize rows, has its own clipboard copy turned
        /// off, and is edited only programmatically.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericEditor));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            this.toolTip = new ToolTip(this.components);
            this.bindingNavigatorGeneric = new BindingNavigator(this.components);
            this.bindingNavigatorAddNew = new ToolStripButton();
            this.bindingSourceGeneric = new BindingSource(this.components);
            this.bindingNavigatorCount = new ToolStripLabel();
            this.bindingNavigatorMoveFirst = new ToolStripButton();
            this.bindingNavigatorMovePrevious = new ToolStripButton();
            this.bindingNavigatorSeparator = new ToolStripSeparator();
            this.bindingNavigatorPosition = new ToolStripTextBox();
            this.bindingNavigatorSeparator1 = new ToolStripSeparator();
            this.bindingNavigatorMoveNext = new ToolStripButton();
            this.bindingNavigatorMoveLast = new ToolStripButton();
            this.bindingNavigatorSeparator2 = new ToolStripSeparator();
            this.toolStripSeparator20 = new ToolStripSeparator();
            this.bindingNavigatorDelete = new ToolStripButton();
            this.toolStripSeparator19 = new ToolStripSeparator();
            this.bindingNavigatorCopy = new ToolStripButton();
            this.bindingNavigatorPaste = new ToolStripButton();
            this.toolStripSeparator18 = new ToolStripSeparator();
            this.bindingNavigatorPrint = new ToolStripButton();
            this.toolStripSeparator16 = new ToolStripSeparator();
            this.bindingNavigatorColFilter = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.bindingNavigatorDataFilter = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.bindingNavigatorSave = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.dataGridViewGeneric = new DataGridView();
            this.printDocument1 = new PrintDocument();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new DataGridViewTextBoxColumn();
            this.dataGridViewTimePickerColumn1 = new DataGridViewTimePickerColumn();
            this.dataGridViewTextBoxColumn5 = new DataGridViewTextBoxColumn();
            this.dataGridViewNumericBoxColumn1 = new DataGridViewNumericBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.bindingNavigatorGeneric)).BeginInit();
            this.bindingNavigatorGeneric.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceGeneric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewGeneric)).BeginInit();
            this.SuspendLayout();
            // 
            // bindingNavigatorGeneric
            // 
            this.bindingNavigatorGeneric.AddNewItem = this.bindingNavigatorAddNew;
            this.bindingNavigatorGeneric.BindingSource = this.bindingSourceGeneric;
            this.bindingNavigatorGeneric.CountItem = this.bindingNavigatorCount;
            this.bindingNavigatorGeneric.DeleteItem = null;
            this.bindingNavigatorGeneric.Items.AddRange(new ToolStripItem[] {
            this.bindingNavigatorMoveFirst,
            this.bindingNavigatorMovePrevious,
            this.bindingNavigatorSeparator,
            this.bindingNavigatorPosition,
            this.bindingNavigatorCount,
            this.bindingNavigatorSeparator1,
            this.bindingNavigatorMoveNext,
            this.bindingNavigatorMoveLast,
            this.bindingNavigatorSeparator2,
            this.bindingNavigatorAddNew,
            this.toolStripSeparator20,
            this.bindingNavigatorDelete,
            this.toolStripSeparator19,
            this.bindingNavigatorCopy,
            this.bindingNavigatorPaste,
            this.toolStripSeparator18,
            this.bindingNavigatorPrint,
            this.toolStripSeparator16,
            this.bindingNavigatorColFilter,
            this.toolStripSeparator1,
            this.bindingNavigatorDataFilter,
            this.toolStripSeparator2,
            this.bindingNavigatorSave,
            this.toolStripSeparator3});
            resources.ApplyResources(this.bindingNavigatorGeneric, "bindingNavigatorGeneric");
            this.bindingNavigatorGeneric.MoveFirstItem = this.bindingNavigatorMoveFirst;
            this.bindingNavigatorGeneric.MoveLastItem = this.bindingNavigatorMoveLast;
            this.bindingNavigatorGeneric.MoveNextItem = this.bindingNavigatorMoveNext;
            this.bindingNavigatorGeneric.MovePreviousItem = this.bindingNavigatorMovePrevious;
            this.bindingNavigatorGeneric.Name = "bindingNavigatorGeneric";
            this.bindingNavigatorGeneric.PositionItem = this.bindingNavigatorPosition;
            // 
            // bindingNavigatorAddNew
            // 
            this.bindingNavigatorAddNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorAddNew, "bindingNavigatorAddNew");
            this.bindingNavigatorAddNew.Name = "bindingNavigatorAddNew";
            this.bindingNavigatorAddNew.Click += new System.EventHandler(this.bindingNavigatorAddNewItem_Click);
            // 
            // bindingSourceGeneric
            // 
            this.bindingSourceGeneric.AllowNew = true;
            // 
            // bindingNavigatorCount
            // 
            this.bindingNavigatorCount.Name = "bindingNavigatorCount";
            resources.ApplyResources(this.bindingNavigatorCount, "bindingNavigatorCount");
            // 
            // bindingNavigatorMoveFirst
            // 
            this.bindingNavigatorMoveFirst.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorMoveFirst, "bindingNavigatorMoveFirst");
            this.bindingNavigatorMoveFirst.Name = "bindingNavigatorMoveFirst";
            // 
            // bindingNavigatorMovePrevious
            // 
            this.bindingNavigatorMovePrevious.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorMovePrevious, "bindingNavigatorMovePrevious");
            this.bindingNavigatorMovePrevious.Name = "bindingNavigatorMovePrevious";
            // 
            // bindingNavigatorSeparator
            // 
            this.bindingNavigatorSeparator.Name = "bindingNavigatorSeparator";
            resources.ApplyResources(this.bindingNavigatorSeparator, "bindingNavigatorSeparator");
            // 
            // bindingNavigatorPosition
            // 
            resources.ApplyResources(this.bindingNavigatorPosition, "bindingNavigatorPosition");
            this.bindingNavigatorPosition.Name = "bindingNavigatorPosition";
            // 
            // bindingNavigatorSeparator1
            // 
            this.bindingNavigatorSeparator1.Name = "bindingNavigatorSeparator1";
            resources.ApplyResources(this.bindingNavigatorSeparator1, "bindingNavigatorSeparator1");
            // 
            // bindingNavigatorMoveNext
            // 
            this.bindingNavigatorMoveNext.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorMoveNext, "bindingNavigatorMoveNext");
            this.bindingNavigatorMoveNext.Name = "bindingNavigatorMoveNext";
            // 
            // bindingNavigatorMoveLast
            // 
            this.bindingNavigatorMoveLast.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorMoveLast, "bindingNavigatorMoveLast");
            this.bindingNavigatorMoveLast.Name = "bindingNavigatorMoveLast";
            // 
            // bindingNavigatorSeparator2
            // 
            this.bindingNavigatorSeparator2.Name = "bindingNavigatorSeparator2";
            resources.ApplyResources(this.bindingNavigatorSeparator2, "bindingNavigatorSeparator2");
            // 
            // toolStripSeparator20
            // 
            this.toolStripSeparator20.Name = "toolStripSeparator20";
            resources.ApplyResources(this.toolStripSeparator20, "toolStripSeparator20");
            // 
            // bindingNavigatorDelete
            // 
            this.bindingNavigatorDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorDelete, "bindingNavigatorDelete");
            this.bindingNavigatorDelete.MergeAction = MergeAction.Remove;
            this.bindingNavigatorDelete.Name = "bindingNavigatorDelete";
            this.bindingNavigatorDelete.Click += new System.EventHandler(this.bindingNavigatorDelete_Click);
            // 
            // toolStripSeparator19
            // 
            this.toolStripSeparator19.Name = "toolStripSeparator19";
            resources.ApplyResources(this.toolStripSeparator19, "toolStripSeparator19");
            // 
            // bindingNavigatorCopy
            // 
            this.bindingNavigatorCopy.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorCopy, "bindingNavigatorCopy");
            this.bindingNavigatorCopy.Name = "bindingNavigatorCopy";
            this.bindingNavigatorCopy.Click += new System.EventHandler(this.bindingNavigatorCopy_Click);
            // 
            // bindingNavigatorPaste
            // 
            this.bindingNavigatorPaste.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorPaste, "bindingNavigatorPaste");
            this.bindingNavigatorPaste.Name = "bindingNavigatorPaste";
            this.bindingNavigatorPaste.Click += new System.EventHandler(this.bindingNavigatorPaste_Click);
            // 
            // toolStripSeparator18
            // 
            this.toolStripSeparator18.Name = "toolStripSeparator18";
            resources.ApplyResources(this.toolStripSeparator18, "toolStripSeparator18");
            // 
            // bindingNavigatorPrint
            // 
            this.bindingNavigatorPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorPrint, "bindingNavigatorPrint");
            this.bindingNavigatorPrint.Name = "bindingNavigatorPrint";
            this.bindingNavigatorPrint.Click += new System.EventHandler(this.bindingNavigatorPrint_Click);
            // 
            // toolStripSeparator16
            // 
            this.toolStripSeparator16.Name = "toolStripSeparator16";
            resources.ApplyResources(this.toolStripSeparator16, "toolStripSeparator16");
            // 
            // bindingNavigatorColFilter
            // 
            this.bindingNavigatorColFilter.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorColFilter, "bindingNavigatorColFilter");
            this.bindingNavigatorColFilter.Name = "bindingNavigatorColFilter";
            this.bindingNavigatorColFilter.Click += new System.EventHandler(this.bindingNavigatorColFilter_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // bindingNavigatorDataFilter
            // 
            this.bindingNavigatorDataFilter.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorDataFilter, "bindingNavigatorDataFilter");
            this.bindingNavigatorDataFilter.Name = "bindingNavigatorDataFilter";
            this.bindingNavigatorDataFilter.Click += new System.EventHandler(this.bindingNavigatorDataFilter_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // bindingNavigatorSave
            // 
            this.bindingNavigatorSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorSave, "bindingNavigatorSave");
            this.bindingNavigatorSave.Name = "bindingNavigatorSave";
            this.bindingNavigatorSave.Click += new System.EventHandler(this.bindingNavigatorSave_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // dataGridViewGeneric
            // 
            this.dataGridViewGeneric.AllowUserToAddRows = false;
            this.dataGridViewGeneric.AllowUserToDeleteRows = false;
            this.dataGridViewGeneric.AllowUserToResizeRows = false;
            this.dataGridViewGeneric.BorderStyle = BorderStyle.Fixed3D;
            this.dataGridViewGeneric.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            this.dataGridViewGeneric.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridViewGeneric, "dataGridViewGeneric");
            this.dataGridViewGeneric.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewGeneric.Name = "dataGridViewGeneric";
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.dataGridViewGeneric.RowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewGeneric.RowTemplate.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridViewGeneric.RowTemplate.Height = 25;
            this.dataGridViewGeneric.RowTemplate.Resizable = DataGridViewTriState.False;
            this.dataGridViewGeneric.DataError += new DataGridViewDataErrorEventHandler(this.dataGridViewGeneric_DataError);
            this.dataGridViewGeneric.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.dataGridViewGeneric_EditingControlShowing);
            this.dataGridViewGeneric.RowPostPaint += new DataGridViewRowPostPaintEventHandler(this.dataGridViewGeneric_RowPostPaint);
            this.dataGridViewGeneric.SelectionChanged += new System.EventHandler(this.dataGridViewGeneric_SelectionChanged);
            this.dataGridViewGeneric.KeyDown += new KeyEventHandler(this.dataGridViewGeneric_KeyDown);
            this.dataGridViewGeneric.MouseClick += new MouseEventHandler(this.dataGridViewGeneric_MouseClick);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Resizable = DataGridViewTriState.True;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.Resizable = DataGridViewTriState.True;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            // 
            // dataGridViewTextBoxColumn3
            // 
            dataGridViewCellStyle2.BackColor = SystemColors.ControlLightLight;
            this.dataGridViewTextBoxColumn3.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.Resizable = DataGridViewTriState.True;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            resources.ApplyResources(this.dataGridViewTextBoxColumn4, "dataGridViewTextBoxColumn4");
            // 
            // dataGridViewTimePickerColumn1
            // 
            this.dataGridViewTimePickerColumn1.Name = "dataGridViewTimePickerColumn1";
            this.dataGridViewTimePickerColumn1.Resizable = DataGridViewTriState.True;
            this.dataGridViewTimePickerColumn1.SortMode = DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewTextBoxColumn5
            // 
            this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            // 
            // dataGridViewNumericBoxColumn1
            // 
            this.dataGridViewNumericBoxColumn1.DecimalLength = 2;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle3.Format = "F2";
            this.dataGridViewNumericBoxColumn1.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.dataGridViewNumericBoxColumn1, "dataGridViewNumericBoxColumn1");
            this.dataGridViewNumericBoxColumn1.Name = "dataGridViewNumericBoxColumn1";
            this.dataGridViewNumericBoxColumn1.Resizable = DataGridViewTriState.True;
            // 
            // GenericEditor
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.dataGridViewGeneric);
            this.Controls.Add(this.bindingNavigatorGeneric);
            this.DockAreas = ((DockAreas)((DockAreas.Float | DockAreas.Document)));
            this.Name = "GenericEditor";
            this.ShowHint = DockState.Document;
            this.FormClosing += new FormClosingEventHandler(this.GenericEditor_FormClosing);
            this.Load += new System.EventHandler(this.GenericEditor_Load);
            ((System.ComponentModel.ISupportInitialize)(this.bindingNavigatorGeneric)).EndInit();
            this.bindingNavigatorGeneric.ResumeLayout(false);
            this.bindingNavigatorGeneric.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceGeneric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewGeneric)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
