/*
 * A grid cell that takes numbers only: its editing text box lets through digits, one decimal
 * separator while DecimalLength allows decimals (at most DecimalLength of them) and a leading minus
 * sign while AllowNegative is set. Clone carries both settings, so a column's template hands them
 * to every row's cell.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Plugin.Common
{
    public class DataGridViewNumericBoxCell : DataGridViewTextBoxCell
    {
        public int DecimalLength { get; set; }

        public bool AllowNegative { get; set; }

        public DataGridViewNumericBoxCell()
        {
            AllowNegative = true;
        }

        public override object Clone()
        {
            var cell = (DataGridViewNumericBoxCell)base.Clone();
            cell.DecimalLength = DecimalLength;
            cell.AllowNegative = AllowNegative;
            return cell;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            var textBox = DataGridView.EditingControl as TextBox;
            if (textBox != null)
            {
                textBox.KeyPress -= EditingControl_KeyPress;
                textBox.KeyPress += EditingControl_KeyPress;
            }
        }

        public override void DetachEditingControl()
        {
            var textBox = DataGridView.EditingControl as TextBox;
            if (textBox != null)
            {
                textBox.KeyPress -= EditingControl_KeyPress;
            }
            base.DetachEditingControl();
        }

        private void EditingControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            var textBox = (TextBox)sender;
            string text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength)
                                      .Insert(textBox.SelectionStart, e.KeyChar.ToString());
            e.Handled = !char.IsControl(e.KeyChar) && !IsNumericText(text);
        }

        /// <summary>
        /// Whether the text, as far as it is typed, is a number this cell allows.
        /// </summary>
        public bool IsNumericText(string text)
        {
            var format = CultureInfo.CurrentCulture.NumberFormat;
            if (text.StartsWith(format.NegativeSign))
            {
                if (!AllowNegative)
                {
                    return false;
                }
                text = text.Substring(format.NegativeSign.Length);
            }
            string[] parts = text.Split(new[] { format.NumberDecimalSeparator }, StringSplitOptions.None);
            if (parts.Length > 2 || (parts.Length == 2 && (DecimalLength == 0 || parts[1].Length > DecimalLength)))
            {
                return false;
            }
            foreach (string part in parts)
            {
                foreach (char c in part)
                {
                    if (!char.IsDigit(c))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
