/*
 * A text box column whose cells take numbers only: its cell template is a
 * DataGridViewNumericBoxCell, and DecimalLength and AllowNegative are the template's settings,
 * which the grid hands to every row's cell when it clones the template.
 */
using System.Windows.Forms;
using Plugin.Common;

namespace Plugin.GenericEditor
{
    public class DataGridViewNumericBoxColumn : DataGridViewTextBoxColumn
    {
        public DataGridViewNumericBoxColumn()
        {
            CellTemplate = new DataGridViewNumericBoxCell();
        }

        public int DecimalLength
        {
            get { return ((DataGridViewNumericBoxCell)CellTemplate).DecimalLength; }
            set { ((DataGridViewNumericBoxCell)CellTemplate).DecimalLength = value; }
        }

        public bool AllowNegative
        {
            get { return ((DataGridViewNumericBoxCell)CellTemplate).AllowNegative; }
            set { ((DataGridViewNumericBoxCell)CellTemplate).AllowNegative = value; }
        }
    }
}
