/*
 * Shows a modal grid for editing the filter conditions of a DeviceTable, with one row per field
 * holding its name, a comparison operator, a value editor and, for weights, a unit.
 * SetTableCondition must run before the dialog is shown: it stores the table and builds each row,
 * choosing the operator list and the kind of editor cell from the field's IEC data type.
 * GetTableCondition, called after the dialog closes, reads the rows back into the same DeviceField
 * objects and returns the table. The clear button resets the conditions on those fields and
 * rebuilds the grid. Rows are matched to fields by identifier, and operators and units travel as
 * the Description text of their enum values.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Plugin.Common;
using Plugin.Common.Localization;
using System.ComponentModel;

namespace Plugin.GenericEditor
{

    public class DataFilterDialog : Form
    {
        /// <summary>
        /// Table given to SetTableCondition. The dialog keeps this reference and writes to its
        /// field objects directly, so the caller's table sees every change made by
        /// GetTableCondition and by the clear button.
        /// </summary>
        private DeviceTable deviceTable;
        private Button ButtonOk;
        private DataGridView dataGridViewFilter;
        private Button buttonClear;
        private Button ButtonCancel;
        private DataGridViewTextBoxColumn DataGridViewTextBoxName;
        private DataGridViewTextBoxColumn DataGridViewTextBoxCondition;
        private DataGridViewTextBoxColumn DataGridViewTextBoxData;
        private DataGridViewTextBoxColumn Unit;

        /// <summary>
        /// Key source for localization: Localize is called on this value to look up each caption by
        /// key.
        /// </summary>
        private string Plugin = GenericEditorCommandFacade.Plugin;

        /// <summary>
        /// Designer component container; stays null unless the designer adds components, which
        /// Dispose checks for.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public DataFilterDialog()
        {
            //
            // For the Windows Forms designer
            //
            InitializeComponent();

            // Opens centered over the owner form when shown with ShowDialog(owner).
            StartPosition = FormStartPosition.CenterParent;

            // These run after InitializeComponent, so the localized texts replace the designer
            // literals. The Unit column header is left as the designer's empty string.
            ButtonOk.Text = Plugin.Localize("BTN_OK");
            ButtonCancel.Text = Plugin.Localize("BTN_CANCEL");
            DataGridViewTextBoxName.HeaderText = Plugin.Localize("LAB_FIELD");
            DataGridViewTextBoxCondition.HeaderText = Plugin.Localize("LAB_CONDITION");
            DataGridViewTextBoxData.HeaderText = Plugin.Localize("LAB_VALUE");
            buttonClear.Text = Plugin.Localize("BTN_RESET");
            Text = Plugin.Localize("CAP_RECORD_FILTER");
            // Gives each direct child (the three buttons and the grid) the system default font.
            foreach (Control control in Controls)
            {
                control.Font = SystemFonts.DefaultFont;
            }
        }

        /// <summary>
        /// Standard dispose pattern: owned components are released only on an explicit Dispose,
        /// never from the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            this.ButtonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFilter)).BeginInit();
            this.SuspendLayout();
            // 
            // ButtonOk
            // 
            this.ButtonOk.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonOk.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOk.Location = new System.Drawing.Point(388, 507);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(115, 26);
            this.ButtonOk.TabIndex = 1;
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
            this.dataGridViewFilter.Columns.AddRange(new DataGridViewColumn[] { this.DataGridViewTextBoxName, this.DataGridViewTextBoxCondition, this.DataGridViewTextBoxData, this.Unit });
            this.dataGridViewFilter.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewFilter.Location = new System.Drawing.Point(12, 12);
            this.dataGridViewFilter.MultiSelect = false;
            this.dataGridViewFilter.Name = "dataGridViewFilter";
            this.dataGridViewFilter.RowHeadersVisible = false;
            this.dataGridViewFilter.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewFilter.RowTemplate.Height = 24;
            this.dataGridViewFilter.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridViewFilter.Size = new System.Drawing.Size(491, 471);
            this.dataGridViewFilter.TabIndex = 0;
            this.dataGridViewFilter.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewFilter_EditingControlShowing);
            this.dataGridViewFilter.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewFilter_KeyDown);
            this.dataGridViewFilter.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dataGridViewFilter_MouseClick);
            // 
            // DataGridViewTextBoxName
            // 
            this.DataGridViewTextBoxName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.DataGridViewTextBoxName.Frozen = true;
            this.DataGridViewTextBoxName.HeaderText = "Name";
            this.DataGridViewTextBoxName.MinimumWidth = 70;
            this.DataGridViewTextBoxName.Name = "DataGridViewTextBoxName";
            this.DataGridViewTextBoxName.ReadOnly = true;
            this.DataGridViewTextBoxName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.DataGridViewTextBoxName.Width = 70;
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
            this.Unit.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Unit.Width = 70;
            // 
            // buttonClear
            // 
            this.buttonClear.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.buttonClear.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonClear.Location = new System.Drawing.Point(12, 507);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(115, 26);
            this.buttonClear.TabIndex = 2;
            this.buttonClear.Text = "Clear";
            this.buttonClear.UseVisualStyleBackColor = false;
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(254, 507);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(115, 26);
            this.ButtonCancel.TabIndex = 3;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = false;
            // 
            // DataFilterDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(515, 553);
            this.ControlBox = false;
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.dataGridViewFilter);
            this.Controls.Add(this.ButtonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataFilterDialog";
            this.ShowInTaskbar = false;
            this.Text = "Data Filter";
            this.Load += new System.EventHandler(this.DataFilterForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFilter)).EndInit();
            this.ResumeLayout(false);

        }

        private void DataFilterForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds one row per field in list order, so row i always belongs to field i. Expects an
        /// empty grid: on a grid that already has rows, the index i would overwrite earlier rows,
        /// so the clear handler empties the grid first. Column 0 gets the identifier, column 1 a
        /// combo of operators, column 2 an editor suited to the type, and column 3 stays read-only
        /// except for weights. A data type not listed in the switch gets an operator combo with no
        /// items and keeps the column's plain text cell with no value.
        /// </summary>
        public void SetTableCondition(DeviceTable deviceTable)
        {
            this.deviceTable = deviceTable;
            int i = 0;
            foreach (DeviceField field in deviceTable.fields)
            {
                string name = field.Ident;
                dataGridViewFilter.Rows.Add();

                // The identifier is the only link back to the field: GetTableCondition finds each
                // field by this text, so with duplicate identifiers every such row resolves to the
                // first matching field.
                dataGridViewFilter[0, i].Value = name;

                DataGridViewComboBoxCell conditionCell = new DataGridViewComboBoxCell();
                dataGridViewFilter[1, i] = conditionCell;

                DataGridViewCellStyle rightAlignment = null;
                DataGridViewNumericBoxCell numCell = null;
                DataGridViewTimePickerBoxCell timeCell = null;

                // Null means the field has no stored condition, so each case below puts in a
                // default value instead.
                object condVal = field.ConditionValue;

                switch (field.DataTypeIEC)
                {
                    // Booleans can only be compared for equality. An unset condition starts with
                    // the checkbox ticked.
                    case DataTypeIEC.BOOL:
                        conditionCell.Items.AddRange(new object[] { "---", "=", "!=" });

                        DataGridViewCheckBoxCell boolCell = new DataGridViewCheckBoxCell();
                        boolCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                        dataGridViewFilter[2, i] = boolCell;
                        if (condVal == null)
                        {
                            boolCell.Value = true;
                        }
                        else
                        {
                            boolCell.Value = condVal;
                        }

                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        boolCell.Style = rightAlignment;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    // LINT and TOD values are edited as free text. "?" marks an unset value, and
                    // that string is stored back as is if the user leaves it unchanged.
                    case DataTypeIEC.LINT:
                    case DataTypeIEC.TOD:
                        conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
                        DataGridViewTextBoxCell textCell = new DataGridViewTextBoxCell();
                        dataGridViewFilter[2, i] = textCell;
                        if (condVal == null)
                        {
                            textCell.Value = "?";
                        }
                        else
                        {
                            textCell.Value = condVal;
                        }
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    // Unsigned integer with no decimals and no minus sign, and only equality
                    // operators are offered.
                    case DataTypeIEC.INT_BCD_UNSIGNED:
                        conditionCell.Items.AddRange(new object[] { "---", "=", "!=" });
                        numCell = new DataGridViewNumericBoxCell();
                        numCell.DecimalLength = 0;
                        if (condVal == null)
                        {
                            numCell.Value = 0;
                        }
                        else
                        {
                            numCell.Value = condVal;
                        }
                        numCell.AllowNegative = false;
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        numCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = numCell;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    // Signed integers, where only equality operators are offered, unlike the SINT
                    // and torque group below, which also offer ordering operators.
                    case DataTypeIEC.INT:
                    case DataTypeIEC.DINT:
                        conditionCell.Items.AddRange(new object[] { "---", "=", "!=" });
                        numCell = new DataGridViewNumericBoxCell();
                        numCell.DecimalLength = 0;
                        if (condVal == null)
                        {
                            numCell.Value = 0;
                        }
                        else
                        {
                            numCell.Value = condVal;
                        }
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        numCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = numCell;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    case DataTypeIEC.SINT:
                    case DataTypeIEC.LINT_TORQUE:
                    case DataTypeIEC.INT_TORQUE:
                    case DataTypeIEC.DINT_TORQUE:
                    case DataTypeIEC.SINT_TORQUE:
                        conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
                        numCell = new DataGridViewNumericBoxCell();
                        numCell.DecimalLength = 0;
                        if (condVal == null)
                        {
                            numCell.Value = 0;
                        }
                        else
                        {
                            numCell.Value = condVal;
                        }
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        numCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = numCell;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    // Unsigned types: same as the signed group but the cell refuses a minus sign.
                    case DataTypeIEC.USINT:
                    case DataTypeIEC.UINT:
                    case DataTypeIEC.UDINT:
                        conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
                        numCell = new DataGridViewNumericBoxCell();
                        numCell.DecimalLength = 0;
                        if (condVal == null)
                        {
                            numCell.Value = 0;
                        }
                        else
                        {
                            numCell.Value = condVal;
                        }
                        numCell.AllowNegative = false;
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        numCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = numCell;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    // Byte values are capped at three typed digits, enough for 255, but the cell
                    // has no further range check.
                    case DataTypeIEC.BYTE:
                        conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
                        numCell = new DataGridViewNumericBoxCell();
                        numCell.DecimalLength = 0;
                        if (condVal == null)
                        {
                            numCell.Value = 0;
                        }
                        else
                        {
                            numCell.Value = condVal;
                        }
                        numCell.MaxInputLength = 3;
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        numCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = numCell;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    // The Weight value is split across two cells: the number (six decimals) in
                    // column 2 and its unit in column 3. A new condition defaults to 0.0 kg.
                    case DataTypeIEC.WEIGHT:
                        conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
                        numCell = new DataGridViewNumericBoxCell();
                        numCell.DecimalLength = 6;
                        if (condVal == null)
                        {
                            numCell.Value = 0.0;
                        }
                        else
                        {
                            numCell.Value = ((Weight)condVal).Value;
                        }
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        numCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = numCell;

                        DataGridViewComboBoxCell unitCell = new DataGridViewComboBoxCell();
                        // Each entry must equal the Description of a WeightUnit member, because
                        // GetTableCondition maps the chosen text back with
                        // EnumEx.GetValueFromDescription.
                        unitCell.Items.AddRange(new object[] { "mg", "g", "kg", "t", "lb", "oz", "s", "l", "ml", "%", "pcs", "ct", "u5", "u6", "" });
                        if (condVal == null)
                        {
                            unitCell.Value = "kg";
                        }
                        else
                        {
                            // Shows the stored unit by its Description text, which has to match
                            // one of the list items above for the combo to show it.
                            unitCell.Value = ((Weight)condVal).Unit.GetAttributeOfType<DescriptionAttribute>().Description;
                        }
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleLeft;
                        unitCell.Style = rightAlignment;
                        dataGridViewFilter[3, i] = unitCell;
                        break;
                    // REAL allows six decimals and LREAL allows three.
                    case DataTypeIEC.REAL:
                        conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
                        numCell = new DataGridViewNumericBoxCell();
                        numCell.DecimalLength = 6;
                        if (condVal == null)
                        {
                            numCell.Value = 0.0;
                        }
                        else
                        {
                            numCell.Value = condVal;
                        }
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        numCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = numCell;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    case DataTypeIEC.LREAL:
                        conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
                        numCell = new DataGridViewNumericBoxCell();
                        numCell.DecimalLength = 3;
                        if (condVal == null)
                        {
                            numCell.Value = 0.0;
                        }
                        else
                        {
                            numCell.Value = condVal;
                        }
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        numCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = numCell;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    // The three time types share one picker cell and differ only in display
                    // format: "d" short date for DT, "T" long time for TIME, "G" date plus long
                    // time for TIME_LONG. An unset value starts at the current moment.
                    case DataTypeIEC.DT:
                        conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
                        timeCell = new DataGridViewTimePickerBoxCell();
                        if (condVal == null)
                        {
                            timeCell.Value = DateTime.Now;
                        }
                        else
                        {
                            timeCell.Value = condVal;
                        }
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Format = "d";
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        timeCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = timeCell;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    case DataTypeIEC.UINT_HOURS:
                        conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
                        numCell = new DataGridViewNumericBoxCell();
                        numCell.DecimalLength = 0;
                        if (condVal == null)
                        {
                            numCell.Value = 0;
                        }
                        else
                        {
                            numCell.Value = condVal;
                        }
                        numCell.AllowNegative = false;
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        numCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = numCell;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    case DataTypeIEC.TIME:
                        conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
                        timeCell = new DataGridViewTimePickerBoxCell();
                        if (condVal == null)
                        {
                            timeCell.Value = DateTime.Now;
                        }
                        else
                        {
                            timeCell.Value = condVal;
                        }
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Format = "T";
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        timeCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = timeCell;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                    case DataTypeIEC.TIME_LONG:
                        conditionCell.Items.AddRange(new object[] { "---", "<", "<=", ">", ">=", "=", "!=" });
                        timeCell = new DataGridViewTimePickerBoxCell();
                        if (condVal == null)
                        {
                            timeCell.Value = DateTime.Now;
                        }
                        else
                        {
                            timeCell.Value = condVal;
                        }
                        rightAlignment = new DataGridViewCellStyle();
                        rightAlignment.Format = "G";
                        rightAlignment.Alignment = DataGridViewContentAlignment.MiddleRight;
                        timeCell.Style = rightAlignment;
                        dataGridViewFilter[2, i] = timeCell;
                        dataGridViewFilter[3, i].ReadOnly = true;
                        break;
                }

                // Selects the stored operator by its enum Description, which must be one of the
                // strings added above ("---", "<", "=", and so on) for the combo to display it.
                conditionCell.Value = field.ConditionType.GetAttributeOfType<DescriptionAttribute>().Description;
                i++;
            }
        }

        /// <summary>
        /// Reads the rows back into the stored table's fields and returns that same table. It needs
        /// a prior SetTableCondition so the table and rows exist. Operators are parsed from their
        /// text into ConditionType. Weights are rebuilt into a new Weight from columns 2 and 3, and
        /// every other type stores the cell's raw Value: a bool, number, DateTime or string
        /// depending on the cell.
        /// </summary>
        public DeviceTable GetTableCondition()
        {
            // Commits any cell still in edit mode; otherwise the value being typed when OK was
            // pressed would not yet be in Value and would be lost.
            dataGridViewFilter.EndEdit();
            for (int row = 0; row < dataGridViewFilter.Rows.Count; row++)
            {
                DeviceField field = deviceTable.fields.Find(p => p.Ident == Convert.ToString(dataGridViewFilter[0, row].Value));
                field.ConditionType = EnumEx.GetValueFromDescription<ConditionType>(Convert.ToString(dataGridViewFilter[1, row].Value));
                if (field.DataTypeIEC == DataTypeIEC.WEIGHT)
                {
                    Weight weight = new Weight();
                    // For example, value 2.5 with unit text "kg" becomes a Weight of 2.5 in the
                    // unit whose Description is "kg".
                    weight.Value = Convert.ToDouble(dataGridViewFilter[2, row].Value);
                    weight.Unit = EnumEx.GetValueFromDescription<WeightUnit>(Convert.ToString(dataGridViewFilter[3, row].Value));
                    // Called once Value and Unit are both set, so it works on the finished weight.
                    weight.Update(false, false);
                    field.ConditionValue = weight;
                }
                else
                {
                    field.ConditionValue = dataGridViewFilter[2, row].Value;
                }
            }
            return deviceTable;
        }

        /// <summary>
        /// DialogResult is already OK through the button's DialogResult property, so Close ends
        /// ShowDialog with OK.
        /// </summary>
        private void ButtonOk_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Resets every field to ConditionType.NONE with a null value, then rebuilds the rows so
        /// each type shows its default. The fields of the shared table change at once, so a later
        /// Cancel does not bring back the old conditions.
        /// </summary>
        private void buttonClear_Click(object sender, EventArgs e)
        {
            foreach (DeviceField field in deviceTable.fields)
            {
                field.ConditionType = ConditionType.NONE;
                field.ConditionValue = null;
            }
            // Rows must be removed before rebuilding because SetTableCondition writes to rows by
            // index from 0.
            this.dataGridViewFilter.Rows.Clear();
            SetTableCondition(deviceTable);
        }

        /// <summary>
        /// Replaces the context menu of each editing control with an empty one, so right-clicking
        /// inside an editor shows no items. Together with the disabled clipboard copy mode, this
        /// keeps cell text from being copied out that way.
        /// </summary>
        private void dataGridViewFilter_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            e.Control.ContextMenu = new ContextMenu();
        }

        /// <summary>
        /// With the grid set to EditProgrammatically, Return is one of the two ways to start
        /// editing. Marking it handled stops the grid's own handling of Return, so focus stays on
        /// the current cell, and BeginEdit(true) opens the editor with its text selected.
        /// </summary>
        private void dataGridViewFilter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                dataGridViewFilter.BeginEdit(true);
            }
        }

        private void dataGridViewFilter_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Left clicks open the clicked cell's editor straight away, since programmatic edit mode
        /// stops the grid from doing so by itself. Cells in read-only columns are not opened by
        /// BeginEdit.
        /// </summary>
        private void dataGridViewFilter_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                dataGridViewFilter.BeginEdit(true);
            }
        }
    }
}
