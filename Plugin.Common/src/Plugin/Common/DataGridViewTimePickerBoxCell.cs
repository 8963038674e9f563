/*
 * Lets a DataGridView column edit DateTime values with a date picker. The cell tells the grid to
 * host TimePickerEditingControl and seeds it from the cell's formatted text. The control turns the
 * cell style's standard format letter into the current culture's pattern and marks the cell dirty
 * on every change, so the grid commits the picked value.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;


namespace Plugin.Common {
  public class DataGridViewTimePickerBoxCell : DataGridViewTextBoxCell {
    public DataGridViewTimePickerBoxCell() {
    }

    /// <summary>
    /// Assumes the grid's editing control is the TimePickerEditingControl named by EditType and
    /// that the formatted value is a string DateTime.Parse accepts in the current culture, or
    /// empty for an empty cell, which starts at DefaultNewRowValue; otherwise the cast or the
    /// parse throws.
    /// </summary>
    public override void InitializeEditingControl(int rowIndex, object
        initialFormattedValue, DataGridViewCellStyle cellStyle) {
      base.InitializeEditingControl(rowIndex, initialFormattedValue, cellStyle);
      TimePickerEditingControl ctl = DataGridView.EditingControl as
          TimePickerEditingControl;

      // Under Mono the text box cell's base call puts its own text box in the grid instead of the
      // picker; the date is then edited as text.
      if (ctl != null)
        ctl.Value = string.IsNullOrEmpty((string)initialFormattedValue) ? (DateTime)DefaultNewRowValue : DateTime.Parse((string)initialFormattedValue);
    }

    public override Type EditType {
      get { return typeof(TimePickerEditingControl); }
    }

    public override Type ValueType {
      get { return typeof(DateTime); }
    }

    /// <summary>
    /// Evaluated on each read, so each new row starts at the time it is created.
    /// </summary>
    public override object DefaultNewRowValue {
      get { return DateTime.Now; }
    }
  }

  public class TimePickerEditingControl : DateTimePicker, IDataGridViewEditingControl {
    private DataGridView dataGridView;
    private int rowIndex;
    bool valueChanged = false;
    
    /// <summary>
    /// Maps standard format letters to full patterns, because a Custom-format picker accepts only
    /// pattern strings; built once from the culture current when the class loads.
    /// </summary>
    private static Dictionary<string, string> _Patterns;
    
    static TimePickerEditingControl() {
      _Patterns = new Dictionary<string, string>();

      System.Globalization.DateTimeFormatInfo fmtInfo = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
      _Patterns.Add("d", fmtInfo.ShortDatePattern);
      _Patterns.Add("D", fmtInfo.LongDatePattern);
      _Patterns.Add("t", fmtInfo.ShortTimePattern);
      _Patterns.Add("T", fmtInfo.LongTimePattern);
      _Patterns.Add("g", fmtInfo.ShortDatePattern + " " + fmtInfo.ShortTimePattern);
      _Patterns.Add("G", fmtInfo.LongDatePattern + " " + fmtInfo.LongTimePattern);
      // An empty cell format falls back to the general pattern, e.g. en-US gives M/d/yyyy h:mm tt.
      _Patterns.Add("", _Patterns["g"]);
    }

    public TimePickerEditingControl() {
      // Custom is required for the CustomFormat set in ApplyCellStyleToEditingControl to be used.
      this.Format = DateTimePickerFormat.Custom;
    }

    public void ApplyCellStyleToEditingControl(
        DataGridViewCellStyle dataGridViewCellStyle) {
      this.Font = dataGridViewCellStyle.Font;
      this.CalendarForeColor = dataGridViewCellStyle.ForeColor;
      this.CalendarMonthBackground = dataGridViewCellStyle.BackColor;

      string cellFormat = dataGridViewCellStyle.Format;
      // Formats that are not listed, such as yyyy-MM-dd, pass through unchanged as the pattern.
      this.CustomFormat = _Patterns.ContainsKey(cellFormat) ? _Patterns[cellFormat] : cellFormat;

      // Formats that include a time get spin buttons instead of the calendar; an empty format uses
      // the g pattern but keeps the calendar.
      if (cellFormat == "T" || cellFormat == "t" || cellFormat == "G" || cellFormat == "g") {
        this.ShowUpDown = true;
      } else {
        this.ShowUpDown = false;
      }

    }

    public System.Windows.Forms.DataGridView EditingControlDataGridView {
      get {
        return dataGridView;
      }
      set {
        dataGridView = value;
      }
    }

    public int EditingControlRowIndex {
      get {
        return rowIndex;
      }
      set {
        rowIndex = value;
      }
    }

    public bool EditingControlValueChanged {
      get {
        return valueChanged;
      }
      set {
        valueChanged = value;
      }
    }

    public Cursor EditingPanelCursor {
      get { return base.Cursor; }
    }

    public bool RepositionEditingControlOnValueChange {
      get { return false; }
    }

    public object EditingControlFormattedValue {
      // Returns the text in the same pattern the control displays.
      get { return this.Value.ToString(this.CustomFormat); }
      // Non-string values are ignored.
      set { if (value is String) this.Value = DateTime.Parse((String)value); }
    }

    /// <summary>
    /// Keeps the paging and arrow keys so they step through the picker's date parts instead of
    /// moving the grid's current cell; any other key is left to the grid.
    /// </summary>
    public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey) {
      switch (keyData) {
        case Keys.Prior:
        case Keys.Next:
        case Keys.End:
        case Keys.Home:
        case Keys.Left:
        case Keys.Up:
        case Keys.Right:
        case Keys.Down:
          return true;
        default:
          return false;
      }
    }

    public object GetEditingControlFormattedValue(
        DataGridViewDataErrorContexts context) {
      return EditingControlFormattedValue;
    }

    public void PrepareEditingControlForEdit(bool selectAll) {
    }
    /// <summary>
    /// Depends on EditingControlDataGridView having been set by the hosting grid; the flag is
    /// raised before NotifyCurrentCellDirty so the grid sees a changed edit.
    /// </summary>
    protected override void OnValueChanged(EventArgs eventargs) {
      EditingControlValueChanged = true;
      EditingControlDataGridView.NotifyCurrentCellDirty(true);
      base.OnValueChanged(eventargs);
    }
  }
}
